
/*
 * Drives one ball in the bump arena. Init ties it to a shared colour record whose Score sets its
 * size, speed and bump strength, and Init must run before Update reads that colour. Each frame
 * Update refreshes the crown and score label, kills the ball once it drops below y 0, and grows
 * it. FixedUpdate steers velocity toward the ball's facing and loosens control right after a bump.
 * Contacts with other balls push this one away and remember who bumped it, while a floor landing
 * after the bump window forgets that. Die gives the last bumper's colour 10 points only when the
 * fall came from a bump.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DG.Tweening;


public class ColorPlayer : AdvancedMB
{
    [AutoFill] private Rigidbody target;
    [AutoFill] private SpriteRenderer glow;
    [AutoFill] private TrailRenderer trail;
    [AutoFill] private TMP_Text nameField;
    [AutoFill] private SimpleBillboard nameBillboard;

    [SerializeField] private Renderer renderer;
    [SerializeField] private Renderer forceField;
    [SerializeField] private GameObject crown;
    
    public Action OnDie;
    
    public ColorBumpColor color { get; private set; }
    
    [SerializeField] private GameObject deathParticle;
    [SerializeField] private GameObject neutralParticle;
    
    /// <summary>
    /// Time of the last Stop call; speed is zero for the two frames that follow it.
    /// </summary>
    private float stopTime = Mathf.NegativeInfinity;
    
    private ColorPlayer lastBumped;
    
    /// <summary>
    /// Set on each bump by another ball; FixedUpdate and the floor check measure the low-control
    /// window from these two values.
    /// </summary>
    private float bumpTime = Mathf.NegativeInfinity;
    private float bumpDuration = 0.35f;
    
    [SerializeField] private float pointsPerSize = 82f;
    [SerializeField] private float growPower = 1f;

    [Space(10)]
    [Header("Tweakable variables")]
    [SerializeField] private float baseSpeed = 2.6f;
    [SerializeField] private float baseBumpDuration = 0.35f;
    [SerializeField] public float baseBumpForce = 45f;
    [SerializeField] private float baseScale = 0.7f;

    [Space(5)]
    [SerializeField] private float controlAuthorityNormal = 0.9f;
    [SerializeField] private float controlAuthorityBumped = 0.05f;

    [SerializeField] private float sizeSlowdownPower = 0.33f;

    [SerializeField] private float downForce = 40f;
    [SerializeField] private float scorePercentagePerKill = 0.5f;

    [HideInInspector] public float growMultiplier = 1f;
    private float sizeAdd;

    private static readonly int TintColor = Shader.PropertyToID("_TintColor");

    private readonly List<ColorPlayer> collidedThisFrame = new List<ColorPlayer>();
    public bool bumpedByPlayer { get; private set; }
    public Action<ColorPlayer> PlayerCollided;
    public string name { get; private set; }
    
    /// <summary>
    /// Outside the two frames after Stop this is baseSpeed divided by scale^sizeSlowdownPower: at
    /// scale 0.7 and power 0.33 that is 2.6 / 0.889 ≈ 2.92. A dead ball skips the size division.
    /// </summary>
    private float speed =>
    Mathf.Lerp(0, baseSpeed, Time.time > stopTime + 2 * Time.deltaTime ? 1 : 0) / (Dead ? 1 : Mathf.Pow(transform.localScale.x, sizeSlowdownPower));
    
    /// <summary>
    /// Blob listens to bigScore on the shared colour, so every score bump of that colour pulses
    /// this ball until it dies.
    /// </summary>
    public void Init(ColorBumpColor colorBumpColor, string name)
    {
	    color = colorBumpColor;
		color.bigScore += Blob;
		
	    renderer.sharedMaterial = colorBumpColor.material;
	    trail.startColor = color;
	    trail.endColor = ((Color) color).A(0.5f);
		forceField.material.SetColor(ColorPlayer.TintColor, ((Color) color).A(0.22f));

		this.name = name;
		
		nameField.text = name;
		nameBillboard.target = Camera.main.transform;
		
		// Starting scale only; while alive, UpdateSize overwrites it from the colour's score every
		// frame.
		transform.localScale = baseScale * Vector3.one;
    }

	private void Blob()
	{
		// A 0.5 s bounce curve drives sizeAdd, which UpdateSize adds at a tenth of its value on
		// top of MaxScale.
		this.BuildDurationCR(0.5f).AddLerpModifier(2f.NormalizedTimeToBounce()).AddOngoing(f => sizeAdd = f).Run();
	}

	public void SetName(string name)
    {
        this.name = name;
        nameField.text = name;
    }

    private void OnCollisionEnter(Collision other)
    {
        // capture player
        other.collider.GetComponentInParent<ColorPlayer>()?._A(x => ResolveCollisionPlayer(other, x));

        // die
        other.collider.GetComponent<Killer>()?._A(x => Die());

        // Landing on the floor after the bump window has passed clears the bump flag, so a later
        // fall counts as a plain fall and awards no kill.
        if (other.gameObject.CompareTag("Floor") && Time.time > bumpTime + bumpDuration) bumpedByPlayer = false;
    }

    private void ResolveCollisionPlayer(Collision other, ColorPlayer player)
    {
        // PlayerCollided fires on every contact, before the once-per-frame filter below.
        PlayerCollided?.Invoke(player);
        
        // skip if collided with that player this frame
        if (collidedThisFrame.Any(x => x == player)) return;
        // The list is emptied in LateUpdate, so each other ball is handled at most once per frame
        // even with several contacts.
        collidedThisFrame.Add(player);
        
        // Equal scores give a white burst; otherwise the burst uses this ball's colour at full
        // saturation and value.
        var pointCol = color.Score == player.color.Score ? Color.white : ((Color) color).ToHSV().V(v => 1).S(s => 1).ToRGB();

        // determine if we collided first
        if (color.Score > player.color.Score || (color.Score == player.color.Score && GetInstanceID() > player.GetInstanceID()))
        {
	        // Only the ball with the higher score, or on a tie the higher instance ID, spawns the
	        // burst, so a meeting of two balls yields one.
	        Instantiate(neutralParticle)._A(x =>
	        {
				x.transform.position = other.GetContact(0).point;
				x.GetComponentsInChildren<ParticleSystem>().IEnumForEach(p =>
				{
					var main = p.main;
					main.startColor = pointCol;
				});
			});
        }

        // The impulse below follows the contact normal with y set to 0.5. It is scaled by
        // baseBumpForce, by one plus the ratio of the other's score+1 to this one's, and by the
        // larger score's size factor (at least 1), and its vertical part is capped at 50. With
        // both scores 0 and defaults that is 45 × 2 × 1 = 90.
        var otherScale = player.transform.localScale;
        var scale = transform.localScale;

        // bump force change if exact same size
        target.AddForce((other.GetContact(0).normal
            .Y(0.5f)
            .normalized * baseBumpForce *
            Mathf.Pow(1 + ((player.color.Score + 1f) / (color.Score + 1f)), growPower) *
            Mathf.Max(Mathf.Pow(Mathf.Max(color.Score + 1, player.color.Score + 1) / pointsPerSize, growPower), 1))
            .Y(y => y > 50 ? 50 : y), ForceMode.Impulse);

        // A bigger opponent stretches the low-control window: 0.35 × 1.4 / 0.7 = 0.7 s.
        bumpDuration = baseBumpDuration * otherScale.x / scale.x;
        bumpTime = Time.time;
        // Die reads lastBumped and bumpedByPlayer to award the kill.
        lastBumped = player;
        bumpedByPlayer = true;
    }

    public bool Dead { get; private set; }
    public float MaxScale { get; private set; }
    
    private void Die()
    {
        // The guard lets repeated triggers (Killer contact, dropping below y 0) run the death only
        // once.
        if (Dead) return;
        Dead = true;
        // Unhooks Blob so later score bumps of the shared colour no longer touch this dying ball.
        color.bigScore -= Blob;
        OnDie?.Invoke();
        transform.DOScale(0, 0.2f);
        target.isKinematic = true;
        // Destruction waits 3 s, leaving time for the 0.2 s shrink.
        Destroy(gameObject, 3);

        Instantiate(deathParticle)._A(x =>
        {
	        x.transform.position = transform.position;
			x.GetComponentsInChildren<ParticleSystem>().IEnumForEach(p =>
			{
				var main = p.main;
				main.startColor = (Color) color;
			});
		});
        
        // Counts a kill for the local player only if this ball was bumped and the local player's
        // last collision was with it.
        if (bumpedByPlayer && LocalPlayerData.Instance.player.lastCollided == this) LocalPlayerData.Instance.kills++;

        // Falling without a bump since the last landing awards no points.
        if (!lastBumped || !bumpedByPlayer) return;
        // Gives 10 points to the bumper's colour and signals a big score for it.
        lastBumped.color.Score += 10;
        lastBumped.color.BigScored();

        // popup
        if (lastBumped.gameObject.GetComponent<LocalPlayer>())
            ColorBumpManager.Instance.ShowText(name + "\nkilled!", 1, false);
    }

    private void Update()
    {
        // The crown shows only on the ball whose colour is the manager's current leader.
        crown.SetActive(ColorBumpManager.Instance.leader == color);

        nameField.text = $"{color.Score}\n{name}";

        if (transform.position.y < 0)
            Die();

        if (!Dead) UpdateSize();
    }

    private void UpdateSize()
    {
        // MaxScale only grows. With score 82, pointsPerSize 82 and growPower 1 it is 0.7 × 2 =
        // 1.4, and sizeAdd adds a tenth on top without raising MaxScale.
        transform.localScale = ((MaxScale =  Mathf.Max(MaxScale, baseScale * Mathf.Pow(1 + (color.Score / pointsPerSize), growPower) * growMultiplier)) + sizeAdd * 0.1f) * Vector3.one;
    }

    private void LateUpdate()
    {
        collidedThisFrame.Clear();
    }

    private void FixedUpdate()
    {
	    var startVelo = target.velocity;
	    var intendedVelo = target.transform.forward * speed;

		// Adds a constant extra downward acceleration each physics step.
		target.AddForce(Vector3.down * downForce, ForceMode.Acceleration);
        
        // Horizontal velocity blends toward forward × speed while vertical velocity is kept. The
        // blend weight runs from controlAuthorityBumped right at a bump to controlAuthorityNormal
        // once bumpDuration has passed, and Lerp clamps its factor so later times stay at the
        // normal value.
        target.velocity = Vector3.Lerp(startVelo, intendedVelo.Y(startVelo.y), Mathf.Lerp(controlAuthorityBumped, controlAuthorityNormal, 1 - (1 - (Time.time - bumpTime) / bumpDuration).PowKeepSign(2)));
    }

    public void Stop()
    {
        stopTime = Time.time;
    }

    public void HideTexts()
    {
        // Fades every child UI graphic and the crown sprite to transparent over 0.2 s.
        var gs = new List<Graphic>(GetComponentsInChildren<Graphic>());
		var c = crown.GetComponent<SpriteRenderer>();

		this.BuildDurationCR(0.2f).SetRealTime().AddOngoing(f =>
		{
			gs.ForEach(g => g.color = g.color.A(1-f));
			c.color = c.color.A(1-f);
		}).Run();
    }
}
