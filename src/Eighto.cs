/*
 * Turns a ball toward the direction of a touch or mouse drag and lets a held press charge a boost.
 * While pressed, Update keeps the drag anchor and direction and runs a radial fill over
 * boostChargeTime. On release, a full charge calls the ball's Stop. FixedUpdate applies torque
 * toward the drag direction, eases angular drag by the angle, and pulls the anchor after a
 * far-dragged pointer.
 */
using System;
using System.Linq;

using TapticPlugin;

using UnityEngine;
using UnityEngine.UI;

public class Eighto : AdvancedMB
{
	[AutoFill] private Rigidbody target;
	[AutoFill] private ColorPlayer player;

	private bool tracking;
	private Vector2 startPoint;
	private Vector2 dir;
	private Transform arrow;
	private Image boostFiller;
	private const float lim = 0.2f;
	private float boostChargeTime;
	private Color boostFillerColor;

	private Coroutine arrowCR = null;
	
	private bool boostReady;
	private float turnSpeed = 30;

	void Start()
	{
		turnSpeed = 12;
		boostChargeTime = 1.2f;
		target.angularDrag = 25;

		arrow = Instantiate(Resources.Load<GameObject>("eightoArrow"), transform).transform;
		arrow.localEulerAngles = Vector3.forward;

		boostFiller = arrow.GetComponentsInChildren<Image>().FirstOrDefault(x => x.type == Image.Type.Filled && x.fillMethod == Image.FillMethod.Radial360);
		// Reads player.color, so the ball's colour must be set before this Start runs.
		boostFillerColor = player.color;
		
		boostFiller.enabled = false;
		
		foreach (var graphic in boostFiller.transform.parent.GetComponentsInChildren<Graphic>())
		{
			graphic.color = boostFillerColor.A(graphic.color.a);
		}
	}

	void Update()
	{
		if (Input.touchCount > 0 || Input.GetMouseButton(0))
		{
			if (!tracking)
			{
				// Placing the anchor back along the last direction keeps the arrow's heading when
				// a new press begins.
				startPoint = (Vector2) Input.mousePosition - (dir * 0.1f * Screen.width);
				tracking = true;
				target.angularDrag = 5;
				
				// The fill reaches full after 1.2 s, then turns white and arms the boost, and
				// after a short pause eases back to the ball's colour over 0.5 s.
				arrowCR = UtilityCoroutineBuilder.Duration(this, boostChargeTime).AddOngoing(f => boostFiller.fillAmount = f)
								.AddOnComplete(_ =>
								{
									boostFiller.color = Color.white;
									boostReady = true;
								})
								.ContinueWithDuration(0.08f)
								.ContinueWithDuration(0.5f)
								.AddOngoing(f => boostFiller.color = Color.Lerp(Color.white, boostFillerColor, 1-Mathf.Pow(1-f, 2))).Run();
			}

			var rawDir = (Vector2) Input.mousePosition - startPoint; 
			dir = rawDir.normalized;
			if (rawDir.magnitude > Screen.width / lim)
			{
				startPoint += dir * (rawDir.magnitude / (Screen.width / lim));
			}
		}
		else
		{
			if (tracking)
			{
				if (arrowCR != null) StopCoroutine(arrowCR);

				boostFiller.fillAmount = 0;
				boostFiller.color = boostFillerColor;
				
				if (boostReady)
				{
					player.Stop();
				}

				boostReady = false;
				
				target.angularDrag = 25;
			}
			tracking = false;
		}
		
		// The tiny offset keeps LookRotation from receiving a zero vector before any drag.
		arrow.rotation = Quaternion.LookRotation(dir.XYtoXZ() + Vector3.one * 0.0001f, Vector3.up);
	}

	private void OnCollisionEnter(Collision other)
	{
		if(other.collider.GetComponentInParent<ColorPlayer>())TapticManager.Impact(ImpactFeedback.Light);
	}

	void FixedUpdate()
	{
		var ang = Vector2.SignedAngle(dir, target.transform.forward.XZtoXY());
		// Drag eases with the signed angle: −90° gives 25, 0° gives 15, 90° gives 5.
		target.angularDrag = Mathf.Lerp(25, 5, Mathf.Clamp01((ang + 90) / 180f));
		
		// The angle is halved and clamped to ±10 before scaling, so a 30° error already saturates
		// at 10 × 12 × mass.
		target.AddTorque(0, Mathf.Clamp(ang * 0.5f, -10, 10) * turnSpeed * target.mass, 0);
		
		// Once the pointer is more than 0.2 screen widths away, the anchor moves 10% of the way
		// toward it each step.
		if(tracking && Vector2.Distance(startPoint, Input.mousePosition) > lim * Screen.width) startPoint = Vector2.Lerp(startPoint, Input.mousePosition, 0.1f);
	}
}
