/*
 * Shows the matchmaking screen: it creates a match for the local player and adds one UI row per
 * player at random real-time intervals. It then hides itself and invokes the callback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class MatchMaking : MonoBehaviour
{
	[Serializable]
	private class References
	{
		public RectTransform content;
		public MatchMakingElement elementPrefab;
	}

	[SerializeField] private References refs;

	public void MatchMake(int players, Action callback)
	{
		SessionTracker.screen = "matchmaking";
		FakeMultiMatch match = FakeMultiMatchManager.Instance.CreateMatch(LocalPlayerData.Instance, players);
		StartCoroutine(connectPlayers(match,callback));
	}

	/// <summary>
	/// Waits use real time, so a paused timeScale does not stall the list.
	/// </summary>
	IEnumerator connectPlayers(FakeMultiMatch match, Action callback)
	{
		foreach (FakeMultiMatch.Player player in match.players)
		{
			var element = Instantiate(refs.elementPrefab, refs.content);
			element.Populate(player.name);
			element.GetComponentInChildren<Image>().color = player.color;
			
			// Each row appears 0.01 to 0.5 seconds after the previous one.
			yield return new WaitForSecondsRealtime(Random.Range(0.01f, 0.5f));
		}

		yield return new WaitForSecondsRealtime(0.5f);
		// The deactivation comes after the last yield, so the coroutine still reaches the
		// callback.
		gameObject.SetActive(false);
		callback.Invoke();
	}
}
