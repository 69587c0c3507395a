// The start: it does the host's part. It builds in code the objects that the demo scene file would hold,
// wired as the inspector would, then turns typed commands into clicks and prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the demo's objects in code and keeps the ones that Print and the tests read. After Build
/// returns, nothing else is created, so every command acts on these same objects until a scene load
/// destroys them.
/// </summary>
public class DemoScene
{
    public UIManager ui;
    public PistonManager piston;
    public ConfigurationManager configurationManager;
    public Configuration[] configurations;
    public Transform models;
    public ObjectUI label;
    public GameObject girderModel;

    // Each command and the control that the scene wires to its handler.
    private readonly Dictionary<string, Selectable> _controls = new Dictionary<string, Selectable>();

    /// <summary>
    /// Reads commands until standard input ends, where ReadLine gives null, or until
    /// Application.quitting fires. Each command is followed by one second of frames, so whatever a
    /// click starts has run before the screen is printed.
    /// </summary>
    public static void Main()
    {
        bool quit = false;
        Application.quitting += () => quit = true;
        DemoScene scene = Build();
        // One second is 60 frames of 1/60 s, enough for every behaviour built above to get Awake
        // and Start before the first print.
        PlayerLoop.Run(1f);
        scene.Print();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            scene.Command(line);
            // A command that fired quitting gets no further frames and no print.
            if (!quit)
            {
                PlayerLoop.Run(1f);
                scene.Print();
            }
        }
    }

    /// <summary>
    /// Objects made here get Awake and Start only when the player loop next steps. Every field
    /// those behaviours read must therefore be set before Build returns and before the first Run.
    /// </summary>
    public static DemoScene Build()
    {
        // Loads first because a scene load destroys every non-persistent root object. Loading
        // after the objects are made would destroy the demo, and loading first means a second
        // Build in the same process starts from an empty scene.
        SceneManager.LoadScene("S_Demo");
        // Resets the screen to 1920x1080, so header positions do not depend on an earlier resize
        // command.
        Screen.SetResolution(1920, 1080, false);
        DemoScene scene = new DemoScene();

        GameObject camera = Make("Main Camera");
        camera.AddComponent<Camera>();
        // The label faces this camera, so its forward direction follows from this position.
        camera.transform.position = new Vector3(0f, 1f, -10f);
        Make("Audio Source").AddComponent<AudioSource>();
        UIButtonQuitApp app = Make("App").AddComponent<UIButtonQuitApp>();

        // Header, anchored at the top centre of the screen
        GameObject canvas = Make("Canvas");
        UIManager ui = scene.ui = canvas.AddComponent<UIManager>();
        GameObject header = Make("Header", canvas, true);
        ui.header = (RectTransform)header.transform;
        // With the anchor at (0.5, 1), the header rests at (0.5 × 1920, 1080 − 60) = (960, 1020)
        // on the default screen.
        ui.header.anchorMin = new Vector2(0.5f, 1f);
        ui.header.anchoredPosition = new Vector2(0f, -60f);
        header.AddComponent<CanvasGroup>();
        ui.title = Make("Title", header, true).AddComponent<TMP_Text>();
        ui.subtitle = Make("Subtitle", header, true).AddComponent<TMP_Text>();
        ui.rightTxt = Make("Right Text", header, true).AddComponent<TMP_Text>();
        ui.fullscreenImage = Make("Image", Make("Fullscreen Panel", canvas, true), true).AddComponent<Image>();

        // Models, their label and the configurations
        GameObject models = Make("Models");
        scene.models = models.transform;
        ModelManager modelManager = models.AddComponent<ModelManager>();
        modelManager.damageSound = new AudioClip { name = "Girder damage" };
        modelManager.breakSound = new AudioClip { name = "Girder break" };
        // The label is a canvas child that tracks the models object from 2 units above it.
        scene.label = Make("Label", canvas, true).AddComponent<ObjectUI>();
        scene.label.target = models.transform;
        scene.label.offset = new Vector3(0f, 2f, 0f);
        GameObject configurations = Make("Configurations");
        scene.configurationManager = configurations.AddComponent<ConfigurationManager>();
        // The models animator sits on the same object as ModelManager. The animation events that
        // its SetFloat sends with SendMessage therefore reach ModelManager's OnGirderDamaged and
        // OnGirderBreak.
        scene.configurationManager.modelsAnimator = models.AddComponent<Animator>();
        // Only the first two configurations carry a controller; the third and fourth have none.
        scene.configurations = new[]
        {
            AddConfiguration(configurations, "Plain girder", Controller("Girder A", 4f, 7f)),
            AddConfiguration(configurations, "Reinforced girder", Controller("Girder B", 6f, 10f)),
            AddConfiguration(configurations, "Girder without animation", null),
            AddConfiguration(configurations, "Girder without piston", null),
        };
        scene.configurations[1].overrideTitle = "Reinforced girder";
        scene.configurations[1].overrideSubtitle = "Override";
        scene.configurations[3].showControls = false;

        // Choices: a toggle for each configuration, and the Test button
        GameObject choices = Make("Choices", canvas, true);
        ui.choicesToggles = choices.AddComponent<ToggleGroup>();
        ui.toggles = new Toggle[scene.configurations.Length];
        for (int i = 0; i < ui.toggles.Length; i++)
        {
            Configuration c = scene.configurations[i];
            Toggle toggle = ui.toggles[i] = Make("Choice " + (i + 1), choices, true).AddComponent<Toggle>();
            toggle.group = ui.choicesToggles;
            // The handler ignores the value. When a toggle turns on, its group first turns the
            // others off, and each of them fires its own handler. The configuration of the toggle
            // turned on is therefore the last one passed.
            toggle.onValueChanged = on => ui.SetToggledConfiguration(c);
            // Commands run from "choose 1" to "choose 4", one above the array index.
            scene._controls["choose " + (i + 1)] = toggle;
        }
        scene.AddButton("test", choices, ui.OnTestButtonPressed);

        // Piston: its first child holds the controls
        GameObject pistonObject = Make("Piston");
        scene.piston = pistonObject.AddComponent<PistonManager>();
        scene.piston.pistonAnimator = pistonObject.AddComponent<Animator>();
        GameObject controls = Make("Controls", pistonObject, true);
        scene.piston.pointerAnimator = Make("Pointer", controls, true).AddComponent<Animator>();
        // The pointer animator gets a controller of its own; assigning a controller clears that
        // animator's float parameters.
        scene.piston.pointerAnimator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Pointer" };
        scene.AddButton("push", controls, scene.piston.OnPushButtonClicked);

        // Slides and navigation
        scene.girderModel = Make("Girder Model");
        // The girder model starts hidden; the second slide names it as its fullscreen object.
        scene.girderModel.SetActive(false);
        GameObject slides = Make("Slides");
        SlideManager slideManager = slides.AddComponent<SlideManager>();
        slideManager.prevSlideButton = scene.AddButton("prev", canvas, slideManager.PreviousSlide);
        slideManager.nextSlideButton = scene.AddButton("next", canvas, slideManager.NextSlide);
        slideManager.menuButton = scene.AddButton("menu", canvas, app.OnBackToMenu);
        scene.AddButton("quit", canvas, app.OnClicked);
        Slide intro = AddSlide(slideManager, "Girder load test", "Introduction", "1/4");
        intro.fullscreenImage = new Sprite { name = "Test rig picture" };
        Slide girder = AddSlide(slideManager, "The girder", "Overview", string.Empty);
        girder.fullscreenObject = scene.girderModel;
        girder.linkedConfiguration = scene.configurations[2];
        AddSlide(slideManager, "Load test", "Choose a girder", "3/4").showChoices = true;
        // The last slide shares the third slide's title and subtitle, and differs in right text
        // and in its linked configuration, whose showControls is false.
        AddSlide(slideManager, "Load test", "Choose a girder", "4/4").linkedConfiguration = scene.configurations[3];
        return scene;
    }

    // Clicks the control wired to the command, only while it is active and interactable.
    public void Command(string line)
    {
        // Empty entries are dropped and the words rejoined, so "  choose   2 " matches the key
        // "choose 2".
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string command = string.Join(" ", words);
        if (words.Length == 3 && words[0] == "resize")
        {
            // A size that is not a whole number makes int.Parse throw, and nothing here catches
            // it.
            Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
        }
        else if (words.Length == 2 && words[0] == "wait")
        {
            // The invariant culture makes "wait 0.5" use a dot whatever the machine's locale.
            PlayerLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
        }
        else if (!_controls.TryGetValue(command, out Selectable control) || !Clickable(control))
        {
            Console.WriteLine("No control on screen for: " + command);
        }
        else if (control is Toggle toggle)
        {
            // Setting isOn on a toggle that is already on returns early, so choosing the same
            // configuration again fires no handler.
            toggle.isOn = true;
        }
        else
        {
            ((Button)control).onClick();
        }
    }

    public void Print()
    {
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name);
        // After the menu command loads another scene, ui has been destroyed and compares equal to
        // null, so only the scene name is printed.
        if (ui == null)
        {
            return;
        }
        // The right text is printed only while its object and all its parents are active.
        string right = ui.rightTxt.gameObject.activeInHierarchy ? " | " + ui.rightTxt.text : string.Empty;
        Console.WriteLine($"Header: {ui.title.text} | {ui.subtitle.text}{right}");
        Console.WriteLine("Image: " + (ui.fullscreenImage.gameObject.activeInHierarchy ? ui.fullscreenImage.sprite.name : "none"));
        Console.WriteLine("Controls: " + string.Join(", ", ClickableCommands()));
        // Reads 0 until something sets PushLevel on the models animator, and again after a new
        // controller clears its floats.
        float models = configurationManager.modelsAnimator.GetFloat("PushLevel");
        Console.WriteLine($"Piston push level: {piston.PushLevel:0.00} | Models level: {models:0.00}");
    }

    public IEnumerable<string> ClickableCommands()
    {
        // The filter runs each time the result is enumerated, so the list reflects the screen at
        // that moment.
        return _controls.Keys.Where(c => Clickable(_controls[c]));
    }

    private static bool Clickable(Selectable control)
    {
        // Uses the engine's equality, so a destroyed control counts as missing.
        return control != null && control.interactable && control.gameObject.activeInHierarchy;
    }

    private Button AddButton(string command, GameObject parent, Action handler)
    {
        Button button = Make(command, parent, true).AddComponent<Button>();
        // The command word is also the object's name and its key in _controls.
        button.onClick = handler;
        _controls[command] = button;
        return button;
    }

    private static GameObject Make(string name, GameObject parent = null, bool rect = false)
    {
        GameObject go = new GameObject(name);
        if (rect)
        {
            // The RectTransform is added before parenting. Adding it replaces the Transform, and a
            // replaced Transform that was already parented would stay in its parent's child list.
            go.AddComponent<RectTransform>();
        }
        // A null parent leaves the object at the root, where a scene load can destroy it.
        go.transform.parent = parent?.transform;
        return go;
    }

    // A models controller whose clip calls ModelManager at the damage and break levels.
    private static RuntimeAnimatorController Controller(string name, float damageLevel, float breakLevel)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = name };
        controller.events = new[]
        {
            new AnimationEvent { functionName = "OnGirderDamaged", time = damageLevel },
            new AnimationEvent { functionName = "OnGirderBreak", time = breakLevel },
        };
        return controller;
    }

    private static Configuration AddConfiguration(GameObject parent, string name, RuntimeAnimatorController controller)
    {
        // Configurations are plain children of the Configurations object, with no RectTransform.
        Configuration configuration = Make(name, parent).AddComponent<Configuration>();
        configuration.controller = controller;
        return configuration;
    }

    private static Slide AddSlide(SlideManager manager, string title, string subtitle, string rightText)
    {
        // The number comes from the count before the Add, so the first slide is named "Slide 1".
        Slide slide = Make("Slide " + (manager.slides.Count + 1), manager.gameObject).AddComponent<Slide>();
        slide.titleText = title;
        slide.subtitleText = subtitle;
        slide.rightText = rightText;
        manager.slides.Add(slide);
        return slide;
    }
}
