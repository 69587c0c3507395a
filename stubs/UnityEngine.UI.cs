// A plain stand-in for Unity's UI, TextMeshPro and scene manager: only the members that src/ and the
// example call. The example wires the controls' events to plain delegates.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Selectable : Component
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public Action onClick;
    }

    public class Toggle : Selectable
    {
        public Action<bool> onValueChanged;
        private ToggleGroup _group;
        private bool _isOn;

        public ToggleGroup group
        {
            get { return _group; }
            set
            {
                _group = value;
                _group.toggles.Add(this);
            }
        }

        // Turning one on turns the others of its group off first.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value == _isOn)
                {
                    return;
                }
                _isOn = value;
                if (value && _group != null)
                {
                    _group.toggles.FindAll(t => t != this).ForEach(t => t.isOn = false);
                }
                onValueChanged?.Invoke(value);
            }
        }
    }

    public class ToggleGroup : Component
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public void SetAllTogglesOff()
        {
            toggles.ForEach(t => t.isOn = false);
        }
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = string.Empty;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene _active = new Scene { name = "Untitled" };

        public static Scene GetActiveScene()
        {
            return _active;
        }

        // Destroys the scene's objects, all but the persistent ones, and makes the named scene the active one.
        public static void LoadScene(string sceneName)
        {
            foreach (GameObject go in GameObject.all.FindAll(g => g.transform.parent == null && !g.persistent))
            {
                Object.Destroy(go);
            }
            _active = new Scene { name = sceneName };
        }
    }
}
