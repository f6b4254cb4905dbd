/*
 * Holds a single adsDisabled flag.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class DebugData
{
    public bool adsDisabled;
}
