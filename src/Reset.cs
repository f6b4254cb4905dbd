/*
 * Reloads the scene at build index 0.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Reset : MonoBehaviour
{
	[UsedImplicitly]
	public void Restart()
	{
		SceneManager.LoadScene(0);
	}
}
