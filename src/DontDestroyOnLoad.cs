/*
 * Marks its GameObject in Awake to survive scene loads.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake () 
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
