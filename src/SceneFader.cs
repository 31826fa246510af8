using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Fades fadeImage in over fadeTime seconds, then loads the scene.
/// </summary>
public class SceneFader : MonoBehaviour
{
	public Image fadeImage;
	public float fadeTime = 0.5f;

	public void LoadScene(string sceneName)
	{
		StartCoroutine(FadeOut(sceneName));
	}

	IEnumerator FadeOut(string sceneName)
	{
		Color color = fadeImage.color;
		for (float t = 0f; t < fadeTime; t += Time.deltaTime) {
			color.a = t / fadeTime;
			fadeImage.color = color;
			yield return null;
		}
		// The loop stops short of full alpha, so alpha is set to 1 before the load.
		color.a = 1f;
		fadeImage.color = color;
		SceneManager.LoadScene(sceneName);
	}
}
