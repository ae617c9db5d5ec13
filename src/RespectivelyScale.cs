/*
 * Each frame, sets this object's x and y scale to the inverse of its parent's so parent stretching
 * cancels out; a non-positive parent axis gives 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RespectivelyScale : MonoBehaviour
{
    void Update()
    {
        Vector3 scale = transform.parent.localScale;
        scale.x = (scale.x > 0) ? 1 / scale.x : 0;
        scale.y = (scale.y > 0) ? 1 / scale.y : 0;
        if (transform.localScale != scale)
        {
            transform.localScale = scale;
        }
    }
}
