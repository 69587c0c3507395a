using UnityEngine;

public class Slide : MonoBehaviour
{
    // Public fields

    public string titleText;

    public string subtitleText;

    public string rightText;

    public Configuration linkedConfiguration;

    public bool showChoices;

    public Sprite fullscreenImage;

    public GameObject fullscreenObject;

    // Methods

    /// <summary>
    /// This is a method called when this step is selected in the wizard manager
    /// </summary>
    public void OnStepActivated()
    {
        // Titles are set before the configuration, so a configuration's override title replaces
        // these.
        Singleton<UIManager>.Instance.SetNewTitles(titleText, subtitleText, rightText);

        if(linkedConfiguration != null)
        {
            Singleton<ConfigurationManager>.Instance.SelectConfiguration(linkedConfiguration);
        }

        // Choices are cleared on every slide, then shown only if this slide asks for them.
        Singleton<UIManager>.Instance.choicesToggles.SetAllTogglesOff();
        Singleton<UIManager>.Instance.choicesToggles.gameObject.SetActive(showChoices);

        foreach (var item in Singleton<UIManager>.Instance.toggles)
        {
            item.interactable = true;
        }

        // Without an image, the previous slide's image is hidden.
        if (fullscreenImage != null)
        {
            Singleton<UIManager>.Instance.SetFullscreenImage(fullscreenImage);
        }
        else
        {
            Singleton<UIManager>.Instance.HideFullscreenImage();
        }

        // Shown here and hidden again when the slide is deactivated.
        if(fullscreenObject != null)
        {
            fullscreenObject.SetActive(true);
        }
    }

    /// <summary>
    /// This is a method called when this step is deselected in the wizard manager
    /// </summary>
    public void OnStepDeactivated()
    {
        if (fullscreenObject != null)
        {
            fullscreenObject.SetActive(false);
        }
    }
}
