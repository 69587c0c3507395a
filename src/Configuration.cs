using UnityEngine;

public class Configuration : MonoBehaviour
{
    public RuntimeAnimatorController controller;

    public bool HasAnimation
    {
        get
        {
            // Without a controller, activating leaves the shared models animator unchanged.
            return controller != null;
        }
    }

    // Public fields
    public bool showControls = true;
    public string overrideTitle = string.Empty;
    public string overrideSubtitle = string.Empty;

    // Methods

    /// <summary>
    /// This is a method called when this configuration is selected
    /// </summary>
    public void OnActivate()
    {
        if (HasAnimation)
        {
            // The controller is swapped before the trigger so that "Init" fires on the new
            // controller.
            Singleton<ConfigurationManager>.Instance.modelsAnimator.runtimeAnimatorController = controller;
            Singleton<ConfigurationManager>.Instance.modelsAnimator.SetTrigger("Init");
        }

        // An empty override title keeps the slide's titles. The subtitle is applied only together
        // with a title, and the right text is cleared.
        if (!string.IsNullOrEmpty(overrideTitle)) 
        {
            Singleton<UIManager>.Instance.SetNewTitles(overrideTitle, overrideSubtitle, string.Empty); 
        }

        Singleton<PistonManager>.Instance.ToggleDisplay(showControls);
    }

    /// <summary>
    /// This is a method called when this configuration is deselected
    /// </summary>
    public void OnDeactivate()
    {
        
    }
}
