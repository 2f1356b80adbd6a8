using UnityEngine;

/// <summary>
/// Starts a round with the selected vehicle at the spawn point in the chosen mode and ends it once
/// on game over. The HUD hears of both through the static events.
/// </summary>
public class GameplayHandler : MonoBehaviour
{
	private static GameplayHandler _Instance;
	public static GameplayHandler Instance{
		get{
			if(!_Instance)
				_Instance = FindObjectOfType(typeof(GameplayHandler)) as GameplayHandler;

			return _Instance;
		}
	}

	public GameType _gameType;

	// Same order as MenuHandlerMainMenu.GameType, whose int "ModeIndex" stores.
	public enum GameType{
		freeRoamMode,
		highwayMode,
		arenaMode
	}

	public enum GameOverState{
		GameOver,
		OutOfBattery,
		Win
	}

	public Transform spawnPoint;
	public bool gameStarted;

	public static event System.Action<PlayerHandler> OnPlayerSpawned;
	public static event System.Action OnPlayerDied;

	void Start(){
		// The pause menu leaves timeScale at 0 when the stage is restarted from it.
		Time.timeScale = 1;
		_gameType = (GameType)PlayerPrefs.GetInt("ModeIndex");

		GameObject player = Instantiate(PlayerVehicles.Instance.vehicles[PlayerPrefs.GetInt("SelectedVehicleIndex")].vehicle, spawnPoint.position, spawnPoint.rotation);

		if (OnPlayerSpawned != null)
			OnPlayerSpawned(player.GetComponent<PlayerHandler>());

		gameStarted = true;
	}

	public void GameOver(GameOverState state){
		if (!gameStarted)
			return;

		gameStarted = false;

		if (OnPlayerDied != null)
			OnPlayerDied();
	}
}
