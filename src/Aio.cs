using System.Linq;
using UnityEngine;

/// <summary>
/// Steers an opponent ball the way Eighto steers the local one, by torque toward a direction:
/// back to the middle near the edge, else toward the nearest item not of its colour or another
/// ball.
/// </summary>
public class Aio : AdvancedMB
{
	[AutoFill] private Rigidbody target;
	[AutoFill] private ColorPlayer player;

	[SerializeField] private float edge = 3.8f;
	[SerializeField] private float rethinkTime = 0.5f;

	private Vector2 dir;
	private float nextThink;
	private const float turnSpeed = 12;

	private void FixedUpdate()
	{
		if (player.Dead) return;
		if (Time.time >= nextThink)
		{
			nextThink = Time.time + rethinkTime;
			dir = ChooseDirection();
		}

		var ang = Vector2.SignedAngle(dir, target.transform.forward.XZtoXY());
		target.angularDrag = Mathf.Lerp(25, 5, Mathf.Clamp01((ang + 90) / 180f));
		target.AddTorque(0, Mathf.Clamp(ang * 0.5f, -10, 10) * turnSpeed * target.mass, 0);
	}

	private Vector2 ChooseDirection()
	{
		var manager = ColorBumpManager.Instance;
		var position = transform.position.XZtoXY();
		var fromCentre = position - manager.transform.position.XZtoXY();
		if (fromCentre.magnitude > edge)
			return -fromCentre.normalized;

		var items = manager.items.Where(x => x && x.color != player.color).Select(x => x.transform);
		var balls = manager.GetComponentsInChildren<ColorPlayer>().Where(x => x != player && !x.Dead).Select(x => x.transform);
		var goal = items.Concat(balls)
			.OrderBy(x => Vector2.Distance(x.position.XZtoXY(), position))
			.FirstOrDefault();
		return goal ? (goal.position.XZtoXY() - position).normalized : -fromCentre.normalized;
	}
}
