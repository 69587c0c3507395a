/*
 * Keeps the scene's Configuration objects and switches between them: each selection resets the
 * piston push level, deactivates the current configuration, then activates the chosen one and
 * remembers it as ActiveConfiguration.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConfigurationManager : Singleton<ConfigurationManager>
{
    public List<Configuration> configurations = new List<Configuration>();

    public Animator modelsAnimator;

    public Configuration ActiveConfiguration
    {
        get { return _active; }
    }

    // Private fields

    private Configuration _active;

    // Methods

    private void Awake()
    {
        // Replaces whatever list was assigned in the inspector with every Configuration found in
        // the scene.
        configurations = new List<Configuration>(FindObjectsOfType<Configuration>());
    }

    public void SelectConfiguration(Configuration c)
    {
        if (!configurations.Contains(c))
        {
            Debug.LogWarning("Didn't find configuration to activate");
            return;
        }

        SelectConfiguration(configurations.IndexOf(c));
    }

    /// <summary>
    /// Out-of-range indices are ignored. The push reset runs while the previous configuration is
    /// still active, so the old models animator gets PushLevel 0 before OnActivate may swap its
    /// controller.
    /// </summary>
    public void SelectConfiguration(int index)
    {
        if(index >= configurations.Count || index < 0)
        {
            return;
        }

        Singleton<PistonManager>.Instance.PushLevel = 0;

        if(_active != null)
        {
            _active.OnDeactivate();
        }

        _active = configurations[index];

        _active.OnActivate();
    }
}
