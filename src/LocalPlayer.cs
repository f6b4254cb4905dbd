/*
 * Drives the local ColorPlayer: it registers death and collision handlers, stores itself in
 * LocalPlayerData and pulls the camera back as the best score grows.
 */
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class LocalPlayer : AdvancedMB
{
	[AutoFill]
	public ColorPlayer player;
	private Vector3 camStartPos;
	private Camera _camera;

	private int maxScore;

	private void Start()
	{
		// Falls back to a component on this GameObject when AutoFill found nothing.
		if (!player || player == null)
		{
			player = GetComponent<ColorPlayer>();
		}
		
		_camera = Camera.main;

		player.OnDie += OnDie;
		player.PlayerCollided += p => lastCollided = p;
		LocalPlayerData.Instance.player = this;
		
		camStartPos = Camera.main.transform.localPosition;
		
		ColorBumpManager.Instance.ShowText("color and bump!", 1, false, 0.5f);
	}

	private void Update()
	{
		// maxScore only grows, so the camera only moves back, for example a score of 60 places it
		// 2 units behind its starting position, reached over 1 second.
		_camera.transform.DOLocalMove(camStartPos + Vector3.back * (maxScore = Mathf.Max(maxScore, player.color.Score)) / 30, 1);
	}

	public ColorPlayer lastCollided { get; private set; }

	static void OnDie()
	{
		ColorBumpManager.Instance.EndRound();
	}
}
