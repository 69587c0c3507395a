/*
 * Drives the example scene through its typed commands and the player loop, then checks header text
 * and motion, clickable controls, configuration swaps, piston and models levels, sounds, scene
 * loads and singletons. The engine's objects, time and screen are static, so tests run one at a
 * time, and each starts with Build, whose scene load destroys the previous test's root objects.
 * Most steps use Do, which waits a second per command. Tests that check a single frame call
 * Command and PlayerLoop.Step directly.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The smallest subclasses that let the singleton bases be tested on their own.
/// </summary>
public class Probe : Singleton<Probe> { }

public class PersistentProbe : SingletonPersistent<PersistentProbe> { }

// Each test runs through the example's scene and commands.
public class DemoSceneTests
{
    private static DemoScene Begin()
    {
        DemoScene scene = DemoScene.Build();
        // One second lets every behaviour run Awake and Start and the first slide settle.
        PlayerLoop.Run(1f);
        return scene;
    }

    // As the program does: each command, then a second of frames.
    private static void Do(DemoScene scene, params string[] commands)
    {
        foreach (string command in commands)
        {
            // Commands given without a Run between them land in the same frame.
            scene.Command(command);
            PlayerLoop.Run(1f);
        }
    }

    private static Animator Models(DemoScene scene)
    {
        return scene.configurationManager.modelsAnimator;
    }

    // Whether the choice toggles, all alike, can be clicked.
    private static bool ChoicesUsable(DemoScene scene)
    {
        // Distinct().Single() throws when the toggles disagree, so a mixed state fails the test
        // instead of giving an answer.
        return scene.ui.toggles.Select(t => t.interactable).Distinct().Single();
    }

    private static string Titles(DemoScene scene)
    {
        // Uses activeSelf, so "(hidden)" means the right text itself was switched off.
        string right = scene.ui.rightTxt.gameObject.activeSelf ? scene.ui.rightTxt.text : "(hidden)";
        return $"{scene.ui.title.text} | {scene.ui.subtitle.text} | {right}";
    }

    [Fact]
    public void Start_ShowsTheFirstSlideWithTheHeaderAtRest()
    {
        DemoScene scene = Begin();

        Assert.Equal("Girder load test | Introduction | 1/4", Titles(scene));
        // At rest, the header sits 60 below the top of the 1920x1080 screen.
        Assert.Equal(new Vector3(960f, 1020f, 0f), scene.ui.header.position);
        Assert.Equal(new[] { "push", "next", "quit" }, scene.ClickableCommands());
    }

    [Fact]
    public void SlideNavigation_MovesOneSlideAndShowsEachSlidesImageAndObject()
    {
        DemoScene scene = Begin();
        Assert.True(scene.ui.fullscreenImage.gameObject.activeInHierarchy);

        Do(scene, "next");
        Assert.False(scene.ui.fullscreenImage.gameObject.activeInHierarchy);
        Assert.True(scene.girderModel.activeSelf);

        Do(scene, "next");
        Assert.False(scene.girderModel.activeSelf);

        Do(scene, "next");
        // On the third slide of four, next is expected to be gone and prev and menu shown.
        Assert.Equal(new[] { "prev", "menu", "quit" }, scene.ClickableCommands());

        Do(scene, "prev");
        Assert.Equal("Load test | Choose a girder | 3/4", Titles(scene));
    }

    [Fact]
    public void HeaderTitles_SlideUpSwapAndComeBackOnlyWhenTheTitlesChange()
    {
        DemoScene scene = Begin();
        scene.Command("next");
        float highestBeforeSwap = 0f;
        // Steps frame by frame while the first slide's title still shows, and records how high the
        // header climbs before the swap.
        while (scene.ui.title.text == "Girder load test")
        {
            highestBeforeSwap = Math.Max(highestBeforeSwap, scene.ui.header.position.y);
            PlayerLoop.Step();
        }
        // The header is expected to pass 1060 without reaching 1080 while the old title shows,
        // then to be exactly at 1080 once the title changes.
        Assert.InRange(highestBeforeSwap, 1060f, 1079.99f);
        Assert.Equal(1080f, scene.ui.header.position.y);

        PlayerLoop.Run(1f);
        Assert.Equal("The girder | Overview | (hidden)", Titles(scene));

        Do(scene, "next");
        // The third and fourth slides share title and subtitle, so for 30 frames the header is
        // expected to stay at rest, at 1020.
        scene.Command("next");
        for (int frame = 0; frame < 30; frame++)
        {
            PlayerLoop.Step();
            Assert.Equal(1020f, scene.ui.header.position.y);
        }
        Assert.Equal("Load test | Choose a girder | 4/4", Titles(scene));
    }

    [Fact]
    public void ResolutionChange_MovesTheHeadersRestAndHiddenPlaces()
    {
        DemoScene scene = Begin();
        // At 1280x720, the hidden place is 720 and the rest is (0.5 × 1280, 720 − 60) = (640,
        // 660).
        Do(scene, "resize 1280 720");

        scene.Command("next");
        float highest = 0f;
        for (int frame = 0; frame < 60; frame++)
        {
            PlayerLoop.Step();
            highest = Math.Max(highest, scene.ui.header.position.y);
        }

        Assert.Equal(720f, highest);
        Assert.Equal(new Vector3(640f, 660f, 0f), scene.ui.header.position);
    }

    [Fact]
    public void ConfigurationOnASlide_SwapsTheControllerResetsThePistonAndAppliesItsTitlesAndControls()
    {
        DemoScene scene = Begin();
        // The second slide's configuration has no controller, so the models controller stays null
        // while the piston is pushed.
        Do(scene, "next", "push");
        Assert.Null(Models(scene).runtimeAnimatorController);
        Assert.True(scene.piston.PushLevel > 0.5f);

        Do(scene, "next", "choose 2");
        // Test is followed by no frames, so the models are still in the transition that the
        // trigger began this frame.
        scene.Command("test");
        Assert.Equal("Girder B", Models(scene).runtimeAnimatorController.name);
        Assert.True(Models(scene).IsInTransition(0));
        Assert.Equal(0f, scene.piston.PushLevel);
        PlayerLoop.Run(1f);
        Assert.Equal("Reinforced girder | Override | (hidden)", Titles(scene));

        // The last slide's configuration has no controller and hides the piston controls.
        Do(scene, "next");
        Assert.Equal("Girder B", Models(scene).runtimeAnimatorController.name);
        Assert.False(scene.piston.pointerAnimator.gameObject.activeInHierarchy);
        Assert.DoesNotContain("push", scene.ClickableCommands());

        // Back on the third slide, push is expected to be clickable again.
        Do(scene, "prev", "prev");
        Assert.Contains("push", scene.ClickableCommands());
    }

    [Fact]
    public void ChooseAndTest_LocksTheChoicesAndActivatesTheChosenConfiguration()
    {
        DemoScene scene = Begin();
        Assert.DoesNotContain("choose 1", scene.ClickableCommands());

        // Nothing chosen: the slide's configuration stays, and the choices stay usable.
        Do(scene, "next", "next", "test");
        Assert.Same(scene.configurations[2], scene.configurationManager.ActiveConfiguration);
        Assert.True(ChoicesUsable(scene));

        // Leaving the slide and coming back is expected to turn every toggle off.
        Do(scene, "choose 2", "next", "prev");
        Assert.All(scene.ui.toggles, t => Assert.False(t.isOn));

        Do(scene, "choose 1", "test");
        Assert.Same(scene.configurations[0], scene.configurationManager.ActiveConfiguration);
        Assert.False(ChoicesUsable(scene));
        Assert.DoesNotContain("choose 2", scene.ClickableCommands());
    }

    [Fact]
    public void PistonPush_RaisesOneStepAPushUnlessTheModelsAreInTransitionOrThePointerLags()
    {
        DemoScene scene = Begin();
        Do(scene, "next", "next", "choose 1");
        scene.Command("test");
        // This push lands in the same frame as test, while the models are in transition, so it is
        // expected to change nothing.
        scene.Command("push");
        PlayerLoop.Run(1f);
        Assert.Equal(0f, scene.piston.PushLevel);

        scene.Command("push");
        // Of the three pushes within two frames, only two steps are expected to count. Six seconds
        // later, the level lies within 0.05 of 2, and the models animator mirrors it exactly.
        scene.Command("push");
        PlayerLoop.Step();
        scene.Command("push");
        PlayerLoop.Run(6f);

        Assert.InRange(scene.piston.PushLevel, 1.95f, 2f);
        Assert.Equal(scene.piston.PushLevel, Models(scene).GetFloat("PushLevel"));
    }

    [Fact]
    public void PistonPush_ReachingTheTopGivesTheModelsElevenAndUnlocksTheChoices()
    {
        DemoScene scene = Begin();
        // The third configuration has no controller, so no girder event can end the test before
        // the top.
        Do(scene, "next", "next", "choose 3", "test");
        for (int push = 0; push < 10; push++)
        {
            Do(scene, "push");
        }
        Assert.False(ChoicesUsable(scene));

        // The eleventh push reaches the top; "wait 2" adds two more seconds before the check.
        Do(scene, "push", "wait 2");

        Assert.Equal(11f, Models(scene).GetFloat("PushLevel"));
        Assert.True(ChoicesUsable(scene));
    }

    [Fact]
    public void GirderDamageAndBreak_PlayTheirSoundsAtTheirLevelsAndBreakingEndsTheTest()
    {
        DemoScene scene = Begin();
        Do(scene, "next", "next", "choose 1", "test");
        StringWriter output = new StringWriter();
        // Captures the "Sound:" lines that AudioSource prints.
        Console.SetOut(output);

        // Girder A's events sit at 4 and 7. Five pushes are expected to pass damage only, and
        // eight to pass break, which unlocks the choices.
        Do(scene, "push", "push", "push", "push", "push");
        Assert.Contains("Sound: Girder damage", output.ToString());
        Assert.DoesNotContain("Sound: Girder break", output.ToString());
        Assert.False(ChoicesUsable(scene));

        Do(scene, "push", "push", "push");
        Assert.Contains("Sound: Girder break", output.ToString());
        Assert.True(ChoicesUsable(scene));
    }

    [Fact]
    public void Label_FollowsTheModelAndFacesTheCamera()
    {
        DemoScene scene = Begin();
        // The label is expected at the models' position plus (0, 2, 0), facing the camera at (0,
        // 1, -10).
        scene.models.position = new Vector3(3f, 0f, 0f);
        PlayerLoop.Step();

        Assert.Equal(new Vector3(3f, 2f, 0f), scene.label.transform.position);
        Assert.Equal((Camera.main.transform.position - new Vector3(3f, 2f, 0f)).normalized, scene.label.transform.forward);
    }

    [Fact]
    public void QuitEndsTheProgramAndMenuLoadsTheMenuScene()
    {
        DemoScene scene = Begin();
        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        scene.Command("quit");
        // Unsubscribes so the handler does not stay on the static event for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);

        // Menu is clickable only on the last slide, three nexts from the start.
        Do(scene, "next", "next", "next", "menu");
        Assert.Equal("S_Menu", SceneManager.GetActiveScene().name);
        // The canvas was destroyed by the load, and destroyed objects compare equal to null.
        Assert.True(scene.ui == null);
        Assert.Null(UnityEngine.Object.FindObjectOfType<Slide>());
    }

    [Fact]
    public void Singletons_AreFoundBySearchKeepTheFirstCopyAndThePersistentOneSurvivesALoad()
    {
        SceneManager.LoadScene("S_Test");
        // After the load, no Probe exists, so the search finds none.
        Assert.Null(Probe.Instance);
        Probe first = new GameObject("First").AddComponent<Probe>();
        // The instance is expected to be found by search before any Awake has run.
        Assert.Same(first, Probe.Instance);
        Probe second = new GameObject("Second").AddComponent<Probe>();
        PersistentProbe kept = new GameObject("Kept").AddComponent<PersistentProbe>();
        // This step runs Awake, where the second copy is expected to destroy itself.
        PlayerLoop.Step();
        Assert.True(second == null);
        Assert.Same(first, Probe.Instance);

        SceneManager.LoadScene("S_Menu");
        Assert.True(first == null);
        Assert.Same(kept, PersistentProbe.Instance);
        // Destroys the persistent object, since scene loads skip it and it would otherwise reach
        // later tests.
        UnityEngine.Object.Destroy(kept.gameObject);
    }

    [Fact]
    public void SelectConfiguration_KeepsTheActiveOneForABadIndexOrAnUnknownConfiguration()
    {
        DemoScene scene = Begin();
        StringWriter output = new StringWriter();
        Console.SetOut(output);

        // An index equal to the length is one past the end. Nothing is active on the first slide,
        // so ActiveConfiguration stays null.
        scene.configurationManager.SelectConfiguration(scene.configurations.Length);
        Assert.Null(scene.configurationManager.ActiveConfiguration);

        Do(scene, "next");
        // A configuration outside the Configurations object is expected to be refused with a
        // warning, keeping the second slide's configuration.
        scene.configurationManager.SelectConfiguration(new GameObject("Stray").AddComponent<Configuration>());
        Assert.Same(scene.configurations[2], scene.configurationManager.ActiveConfiguration);
        Assert.Contains("Warning: Didn't find configuration to activate", output.ToString());
    }
}
