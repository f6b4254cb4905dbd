/*
 * Shows one player's name in a matchmaking row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MatchMakingElement : MonoBehaviour
{
	public TMP_Text nameField;

	public void Populate(string name)
	{
		nameField.text = name;
	}
}
