/*
 * Turns this object each frame to face target, optionally rotated half a turn to face away.
 */
using UnityEngine;

public class SimpleBillboard : MonoBehaviour
{
    public Transform target;

    public bool invert;

    private void Update()
    {
        transform.LookAt(target, Vector3.up);
        if (invert)
        {
            transform.Rotate(0, 180f, 0);
        }
    }
}
