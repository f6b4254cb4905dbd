/*
 * Moves the peg around a looping figure-eight. Two arcs of radius 1 centred at -offset and +offset
 * are joined by straight crossings, and the whole shape is multiplied by scale.
 */
using UnityEngine;

public class EightoTutorial : MonoBehaviour
{
	public Transform peg;
	public float scale;
	
	public float duration = 4;
	const float offset = 1.44f;
	/// <summary>
	/// 3/8 + 1/8 + 3/8 + 1/8 = 1, so one full lap takes duration seconds in real time.
	/// </summary>
	const float arcRatio = 3f/8;
	const float crossingRatio = 1f/8;
	
	private Vector3 lastPeg;

	void Start ()
	{
		Path();
	}

	private void Path()
	{
		// Each arc sweeps from 45 to -225 degrees, which is 270 degrees, and the angle is passed
		// to Sin and Cos in radians.
		UtilityCoroutineBuilder.Duration(this, duration * arcRatio)
			.SetRealTime()
			.AddLerpModifier(f => Mathf.Lerp(45, -225, f) * Mathf.Deg2Rad)
			.AddOngoing(f => peg.localPosition = scale * new Vector3(-offset + Mathf.Sin(f), Mathf.Cos(f)))
		
			.ContinueWithDuration(duration * crossingRatio)
			.AddOngoing(f => peg.localPosition = scale * Vector3.Lerp(new Vector3(-offset + Mathf.Sin(-3.926991f), Mathf.Cos(-3.926991f)), new Vector3(+offset - Mathf.Sin(0.7853982f), Mathf.Cos(0.7853982f)), f))
		
			.ContinueWithDuration(duration * arcRatio)
			.AddLerpModifier(f => Mathf.Lerp(45, -225, f) * Mathf.Deg2Rad)
			.AddOngoing(f => peg.localPosition = scale * new Vector3(+offset - Mathf.Sin(f), Mathf.Cos(f)))
		
			.ContinueWithDuration(duration * crossingRatio)
			.AddOngoing(f => peg.localPosition = scale * Vector3.Lerp(new Vector3(offset - Mathf.Sin(-3.926991f), Mathf.Cos(-3.926991f)), new Vector3(-offset + Mathf.Sin(0.7853982f), Mathf.Cos(0.7853982f)), f))
			.LoopWhole()
			.Run();
	}
}
