/*
 * Spins this object about its local y axis each frame, ignoring time scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnTable : MonoBehaviour
{
    public float speed = 360;

    void Update()
    {
        transform.localEulerAngles = transform.localEulerAngles.Y(y => y + Time.unscaledDeltaTime * speed);
    }
}
