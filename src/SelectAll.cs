using UnityEngine;
using System;


/// <summary>
/// Runs in edit mode, so moving or scaling this object in the Scene view applies the same change to
/// every object of behaviorFilter's type.
/// </summary>
[ExecuteInEditMode]
public class SelectAll : MonoBehaviour
{
    /// <summary>
    /// Behavior Script to validate with... So you only select valid Geometry
    /// </summary>
    public MonoBehaviour behaviorFilter;

    /// <summary>
    /// Last pos status used in Scene Editor
    /// </summary>
    private Vector3 lastPos;

    /// <summary>
    /// Last scale status used in Scene Editor
    /// </summary>
    private Vector3 lastScale;

    /// <summary>
    /// Flag to confirm item get initiated.
    /// </summary>
    private bool init = true;

    /// <summary>
    /// Called on every Frame update. Check any change event to select all
    /// </summary>
    void Update()
    {
        // The first update only records a baseline, so existing positions do not jump.
        if (init)
        {//monitor last pos and init flag
            init = false;
            lastScale = transform.localScale;
            lastPos = transform.position;
            return;
        }
        Vector3 delta = transform.position - lastPos;
        lastPos = transform.position;

        // Scale change is added, not multiplied. Going from scale 1 to 2 adds 1 to each target's
        // scale.
        Vector3 deltaScale = transform.localScale - lastScale;
        lastScale = transform.localScale;


        if (behaviorFilter != null)
        {
            // FindObjectsOfType returns only active objects, so inactive ones are not moved.
            UnityEngine.Object[] objs = FindObjectsOfType(behaviorFilter.GetType());
            // change all objects of follow type
            Array.ForEach(objs, (obj) =>
            {
                if (obj != null && obj as MonoBehaviour != null)
                {
                    MonoBehaviour temp = (obj as MonoBehaviour);
                    temp.transform.position += delta;
                    temp.transform.localScale += deltaScale;
                }
            });
        }
    }
}
