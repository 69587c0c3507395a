/*
 * Steps through an ordered list of slides, deactivating the current one before activating the
 * next, and shows only the navigation buttons that make sense for the new position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SlideManager : MonoBehaviour
{
    public List<Slide> slides = new List<Slide>();

    public Button prevSlideButton;

    public Button nextSlideButton;

    public Button menuButton;

    private Slide _active;

    // Methods

    private void Start()
    {
        GoToSlide(0);
    }

    public void NextSlide()
    {
        // Before any slide is active, IndexOf returns -1, so this goes to slide 0.
        GoToSlide(slides.IndexOf(_active) + 1);
    }

    public void PreviousSlide()
    {
        GoToSlide(slides.IndexOf(_active) - 1);
    }

    private void GoToStartSlide()
    {
        GoToSlide(0);
    }

    private void GoToSlide(int index)
    {
        // Out-of-range indices are ignored, so Next on the last slide and Previous on the first do
        // nothing.
        if (index >= slides.Count || index < 0)
        {
            return;
        }

        if (_active != null)
        {
            _active.OnStepDeactivated();
        }

        _active = slides[index];

        _active.OnStepActivated();

        // With three slides at index 2, Previous stays shown, Next is hidden, and Menu appears,
        // because it is shown only on the last slide.
        prevSlideButton.gameObject.SetActive(index > 0);
        nextSlideButton.gameObject.SetActive(index < slides.Count - 1);
        menuButton.gameObject.SetActive(index == slides.Count - 1);
    }
}
