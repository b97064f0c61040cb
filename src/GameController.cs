/*
 * Applies the timeScale field to Unity's global time scale and loads scenes with a confirmation
 * sound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour
{
	[SerializeField]
	protected AudioSource continueSoundEffect;
	
	public float timeScale = 1f;
	
	private void Awake()
	{
		timeScale = 1;
	}

	private void FixedUpdate()
	{
		if (timeScale.Equals(Time.timeScale))
		{
			return;
		}

		// Zero becomes 0.05, so the game slows almost to a stop instead of freezing fixed updates.
		Time.timeScale = timeScale == 0 ? 0.05f : timeScale;
	}

	public void NextScene(string scene)
	{
		continueSoundEffect.Play();
		SceneManager.LoadScene(scene);	
	}
}
