using UnityEngine;

/// <summary>
/// On the camera rig's root: keeps the rig on the target's position.
/// </summary>
public class CameraFollow : MonoBehaviour
{
    public Transform target;

    private void LateUpdate()
    {
        if (target)
            transform.position = target.position;
    }
}
