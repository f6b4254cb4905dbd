/*
 * Tints every child particle system with the given colour, then plays the direct children's
 * systems one after another, half a second apart, stepping the shared counter i.
 */
using System.Linq;
using UnityEngine;

public class Fireworks : AdvancedMB
{
    public void Spawn(Color color)
    {
        GetComponentsInChildren<ParticleSystem>().IEnumForEach(x =>
        {
            var main = x.main;
            main.startColor = color;
        });
        
        var ps = transform.Cast<Transform>().SelectNotNullU(x => x.GetComponent<ParticleSystem>()).ToList();

        int i = 0;
        this.BuildDurationCR(0f)
            .SetRealTime()
            .AddOnComplete(_ => ps[i++].Play())
            .ContinueWithDuration(0.5f)
            .RepeatWhole(ps.Count - 1).Run();
    }
}
