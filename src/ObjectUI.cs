/*
 * Keeps a world-space UI element on its target plus an offset and turned toward the main camera
 * every frame, in edit mode as well as play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectUI : MonoBehaviour
{
    public Transform target;

    public Vector3 offset = Vector3.zero;

    //Private
    private RectTransform _transform;

    //Methods

    private void Awake()
    {
        _transform = transform as RectTransform;
    }

    // Update is called once per frame
    void Update ()
    {
        if (target != null)
        {
            // The target is optional; with no target the element stays put but still faces the
            // camera.
            _transform.position = target.position + offset;
        }

        transform.LookAt(Camera.main.transform);
    }
}
