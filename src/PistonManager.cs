/*
 * Drives a pointer animator and the active models animator from one push level on a 0–11 scale,
 * stored in the animators as 0–1. Setting the level triggers the piston's Push animation, and a
 * looping coroutine eases the pointer toward the requested level each frame and mirrors it onto
 * the models animator.
 */
using UnityEngine;
using System.Collections;

public class PistonManager : Singleton<PistonManager>
{
    public float PushLevel
    {
        get { return pointerAnimator.GetFloat("PushLevel") * MAX_PUSH_LEVEL; }
        set
        {
            // Zero is a full reset: the easing coroutine is stopped, both animators are zeroed,
            // and the coroutine is restarted. Negative values are not caught here; they clamp to 0
            // below instead.
            if (value == 0f)
            {
                StopAllCoroutines();
                _desiredNormalPush = 0f;
                if (Singleton<ConfigurationManager>.Instance.ActiveConfiguration != null)
                {
                    Singleton<ConfigurationManager>.Instance.modelsAnimator.SetFloat("PushLevel", 0f);
                }
                pointerAnimator.SetFloat("PushLevel", 0f);
                StartCoroutine(Push_Routine());
                return;
            }

            // For example, 6.5 becomes 6.5 / 11 ≈ 0.59. A new target is ignored while a push is
            // still under way.
            float val = Mathf.Clamp(value, 0f, MAX_PUSH_LEVEL) / MAX_PUSH_LEVEL;

            if (val != _desiredNormalPush && !_isPushing)
            {
                pistonAnimator.SetTrigger("Push");
                _desiredNormalPush = val;
            }
        }
    }

    // Private fields
    private const float MAX_PUSH_LEVEL = 11f;
    private float _desiredNormalPush = 0f;
    public Animator pointerAnimator;
    public Animator pistonAnimator;
    private bool _isPushing;

    // Methods

    private IEnumerator Push_Routine()
    {
        while(true)
        {
            yield return new WaitUntil(() => { return pointerAnimator.gameObject.activeInHierarchy && pointerAnimator.runtimeAnimatorController != null; });
            float current = pointerAnimator.GetFloat("PushLevel");

            // Eases 1.5 × deltaTime of the remaining gap per frame, so the value approaches the
            // target without landing on it exactly.
            float newVal = Mathf.Lerp(current, _desiredNormalPush, Time.deltaTime * 1.5f);

            pointerAnimator.SetFloat("PushLevel", newVal);

            // Each frame the eased value lies strictly between 0.99 and 1, the test is ended and
            // the models animator receives 11.
            if (newVal > 0.99f && newVal < 1f)
            {
                newVal = 1f;
                Singleton<UIManager>.Instance.OnTestEnded();
            }

            if (Singleton<ConfigurationManager>.Instance.ActiveConfiguration != null)
            {
                Singleton<ConfigurationManager>.Instance.modelsAnimator.SetFloat("PushLevel", newVal * MAX_PUSH_LEVEL);
            }

            // The gap is measured from the value before this frame's step.
            _isPushing = Mathf.Abs(current - _desiredNormalPush) > 0.1f;

            yield return null;
        }
    }

    private void Awake()
    {
        StartCoroutine(Push_Routine());
    }

    public void OnPushButtonClicked()
    {
        if (!Singleton<ConfigurationManager>.Instance.modelsAnimator.IsInTransition(0))
        {
            // Each click asks for one step above the current target: from 0 it requests 1, which
            // is 1/11 ≈ 0.09 once normalised.
            PushLevel = _desiredNormalPush * MAX_PUSH_LEVEL + 1f;
        }

    }

    public void ToggleDisplay(bool val)
    {
        transform.GetChild(0).gameObject.SetActive(val);
    }
}
