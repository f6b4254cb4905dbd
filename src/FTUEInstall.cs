/*
 * Reports the install FTUE step when its object starts; repeats are dropped once marked.
 */
using UnityEngine;

public class FTUEInstall : MonoBehaviour
{
    void Start()
    {
        CustomAnalytics.sendCustomFTUEEvent( CustomAnalytics.FTUE_INSTALL);
    }
}
