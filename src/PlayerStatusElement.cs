/*
 * Fills one status row with position, name, and a bar's fill amount and colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerStatusElement : MonoBehaviour
{
	public TMP_Text positionField;
	public TMP_Text nameField;
	public Image bar;
	
	public void SetData(string name, int position, float fill, Color color)
	{
		positionField.text = position.ToString();
		nameField.text = name;
		bar.fillAmount = fill;
		bar.color = color;
	}
}
