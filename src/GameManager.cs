using UnityEngine;

/// <summary>
/// The game's state. The tutorial object doubles as the "When Ready" screen shown while paused.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum GameState { Menu, Playing, Paused }

	public static GameManager Instance;

	[SerializeField]
	private GameObject tutorial;

	public GameState State { get; private set; }

	void Awake()
	{
		Instance = this;
	}

	// With showTutorial the tutorial comes first, and it starts the game once the player is ready.
	public void OnStartGamePressed(bool showTutorial)
	{
		tutorial.SetActive(showTutorial);
		if (!showTutorial)
		{
			State = GameState.Playing;
		}
	}

	public void ResumeGame()
	{
		State = GameState.Playing;
		tutorial.SetActive(false);
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus && State == GameState.Playing)
		{
			State = GameState.Paused;
			tutorial.SetActive(true);
		}
	}
}
