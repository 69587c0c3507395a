/*
 * Runs the editor header and the configuration choices. Awake stores the header's resting position
 * and parks it above the screen, and Update recomputes the resting and hidden positions whenever
 * the resolution changes. SetNewTitles restarts a coroutine that slides the header up, swaps its
 * text and slides it back down. OnTestButtonPressed locks the toggles and passes the stored
 * configuration to ConfigurationManager, and OnTestEnded unlocks them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// UIManager contains references to panels and buttons of the editor UI etc.
/// 
/// Use Singleton, not enough time to set up a full fledged event system etc.
/// </summary>
public class UIManager : Singleton<UIManager>
{
    // Properties
    public Configuration ToggledConfiguration
    {
        get { return _configuration; }
        set { _configuration = value; }
    }

    // Private
    private Configuration _configuration;
    
    // Unity Properties
    public RectTransform header;
    public TMP_Text title;
    public TMP_Text subtitle;
    public TMP_Text rightTxt;
    public ToggleGroup choicesToggles;
    public Toggle[] toggles;
    public Image fullscreenImage;

    // Private for headerDisplay
    private Vector3 _headerOriPos;
    private Vector3 _headerHiddenPos;
    private Vector3 _headerOriAnchor;
    private Vector2 _memResolution;
    private bool _isFirstMovement = true;

    // Methods

    private void Awake()
    {
        // The anchored position is kept because it stays valid across resolutions, while world
        // positions have to be derived again from it.
        _headerOriAnchor = header.anchoredPosition;
        _memResolution = new Vector2(Screen.width, Screen.height);
        _headerOriPos = header.position;
        // Hidden means the pivot sits at the top screen edge (y = Screen.height), with the resting
        // x and z unchanged.
        _headerHiddenPos = new Vector3(header.position.x, Screen.height, header.position.z);
        header.position = _headerHiddenPos;
    }

    private void Update()
    {
        // Check for resolution change
        var currRes = new Vector2(Screen.width, Screen.height);
        if (currRes != _memResolution)
        {
            OnResolutionChanged();
            _memResolution = currRes;
        }
    }

    /// <summary>
    /// It briefly applies the stored anchor to read the new resting world position, then puts back
    /// the current position, so a hidden or half-slid header does not snap into place.
    /// </summary>
    private void OnResolutionChanged()
    {
        Vector3 pos = header.position;
        header.anchoredPosition = _headerOriAnchor;
        _headerOriPos = header.position;

        header.position = pos;
        // The hidden position follows the new resting x and the new screen height.
        _headerHiddenPos = new Vector3(_headerOriPos.x, Screen.height, _headerOriPos.z);
    }

    public void SetNewTitles(string _title, string _subtitle = "", string rightText = "")
    {
        header.GetComponent<CanvasGroup>().alpha = 1;
        
        // Stops every coroutine on this component, so an older header slide cannot keep moving the
        // header alongside the new one.
        StopAllCoroutines();
        StartCoroutine(Header_Routine(_title, _subtitle, rightText));
    }

    public void SetFullscreenImage(Sprite image)
    {
        // The image is shown by activating its parent container, and HideFullscreenImage
        // deactivates the same object.
        fullscreenImage.transform.parent.gameObject.SetActive(true);
        fullscreenImage.sprite = image;
    }

    public void SetToggledConfiguration(Configuration c)
    {
        ToggledConfiguration = c;
    }

    public void HideFullscreenImage()
    {
        fullscreenImage.transform.parent.gameObject.SetActive(false);
    }

    public void OnTestButtonPressed()
    {
        // With no configuration stored, pressing the test button does nothing and the toggles stay
        // usable.
        if (ToggledConfiguration != null)
        {
            // disable all choices
            foreach (Toggle t in toggles) t.interactable = false;

            ConfigurationManager.Instance.SelectConfiguration(ToggledConfiguration);
        }
    }

    public void OnTestEnded()
    {
        // enable all choices
        foreach (Toggle t in toggles) t.interactable = true;
    }

    private IEnumerator Header_Routine(string _title, string _subtitle, string rightText)
    {
        float duration = 0.3f;
        float start = Time.time;
        rightTxt.gameObject.SetActive(!string.IsNullOrEmpty(rightText));
        rightTxt.text = rightText;

        // Only swap and animation if the two are different
        if (_title != title.text || _subtitle != subtitle.text)
        {
            // Go Up
            if (_isFirstMovement)
            {
                // The first change skips the upward slide, since Awake already placed the header
                // at the hidden position.
                _isFirstMovement = false;
            }
            else
            {
                while (Time.time < start + duration)
                {
                    // Progress is elapsed time over 0.3 s, so 0.15 s in puts the header halfway
                    // between rest and hidden.
                    header.position = Vector3.Lerp(_headerOriPos, _headerHiddenPos, (Time.time - start) / duration);
                    yield return null;
                }
            }

            // Change text
            title.text = _title;
            subtitle.text = _subtitle;

            start = Time.time;
            // Go Down
            while (Time.time < start + duration)
            {
                header.position = Vector3.Lerp(_headerHiddenPos, _headerOriPos, (Time.time - start) / duration);
                yield return null;
            }

        }

        // Make sure everything is correctly set
        header.GetComponent<CanvasGroup>().alpha = 1;
        // The loop can exit just short of a factor of 1, so the header is snapped to rest here.
        // This also runs when the text was unchanged.
        header.position = _headerOriPos;
    }


}
