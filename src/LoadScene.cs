/*
 * Loads the scene with build index scene from LateUpdate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadScene : MonoBehaviour {
    public int scene;

    void LateUpdate()
	{
		SceneManager.LoadScene(scene);
    }
}
