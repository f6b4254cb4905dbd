/*
 * Plain counters: highScore, gamesPlayed and boatsSinked.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class ScoresData
{
    public  int highScore;
    public int gamesPlayed;
    public int boatsSinked;
}
