/*
 * Drives the in-game HUD and pause menu. It learns about the player through GameplayHandler's
 * spawn and death events, which it subscribes to in OnEnable and removes in OnDisable. It keeps
 * the spawned PlayerHandler and, when one is present, its car controller. A polling coroutine
 * copies energy, NOS, coins, enemy count and over-speed state into the UI. Button handlers pause
 * the game, toggle sound through the shared "PlayerVolume" preference, reset the car to the spawn
 * point or load scenes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class MenuHandlerGameplay : MonoBehaviour
{
	internal PlayerHandler playerHandler;
	RCC_CarControllerV3 playerCar;

	private static MenuHandlerGameplay _Instance;
	/// <summary>
	/// Found lazily on first access and then cached; if the scene has no instance it stays null and
	/// the search repeats on the next access.
	/// </summary>
	public static MenuHandlerGameplay Instance
	{
		get
		{
			if (!_Instance)
				_Instance = FindObjectOfType(typeof(MenuHandlerGameplay)) as MenuHandlerGameplay;

			return _Instance;
		}
	}

	public Slider totalEnergyBar;
	public Text totalPointsLabel;
	public Slider nosBar;
	public Text enemiesLeftLabel;

	public Animator overSpeedBarAnimator;
	public Text overSpeedBarText;

	public GameObject gameplayCanvas;
	public GameObject gameoverCanvas;

	public AudioClip batterySFX, coinsSFX, lowBatterySFX;

	public GameObject optionsMenu;
	public Image soundSprite;
	public Sprite soundsONSprite;
	public Sprite soundsOFFSprite;
	public bool optionsMenuOn;
	public bool soundsOn;

	public GameObject tiltInfo;

	void Start()
	{
		// "PlayerVolume" is inverted: a missing key or 0 means sound on, and any other value means
		// muted.
		if (!PlayerPrefs.HasKey("PlayerVolume"))
		{
			AudioListener.volume = 1f;
			soundSprite.sprite = soundsONSprite;
			soundsOn = true;
		}
		else
		{
			if (PlayerPrefs.GetInt("PlayerVolume") == 0)
			{
				AudioListener.volume = 1f;
				soundSprite.sprite = soundsONSprite;
				soundsOn = true;
			}
			else
			{
				AudioListener.volume = 0f;
				soundSprite.sprite = soundsOFFSprite;
				soundsOn = false;
			}
		}
		// Clears any audio pause left on by the options menu.
		AudioListener.pause = false;
	   
		StartCoroutine("LateDisplay");
	}

	void OnEnable()
	{
		GameplayHandler.OnPlayerSpawned += GameplayHandler_OnPlayerSpawned;
		GameplayHandler.OnPlayerDied += GameplayHandler_OnPlayerDied;

		// Stopping first keeps each re-enable from stacking another copy of the loop.
		StopAllCoroutines();
		StartCoroutine("LateDisplay");
	}

	void GameplayHandler_OnPlayerDied()
	{
		gameplayCanvas.SetActive(false);
		gameoverCanvas.SetActive(true);
	}

	void GameplayHandler_OnPlayerSpawned(PlayerHandler player)
	{
		playerHandler = player;

		// playerCar stays null for vehicles without this controller, so LateDisplay shows an empty
		// NOS bar for them.
		if(player.GetComponent<RCC_CarControllerV3>())
			playerCar = player.GetComponent<RCC_CarControllerV3>();

		// For a chopper, shows the tilt hint and hides the scene object named "platform02", if
		// either exists.
		if (player.GetComponent<ChopperController>())
		{
			if (tiltInfo)
				tiltInfo.SetActive(true);

			if(GameObject.Find("platform02"))
				GameObject.Find("platform02").SetActive(false);
		}
	}

	/// <summary>
	/// Refreshes the HUD every 0.04 s, about 25 times a second, rather than every frame.
	/// WaitForSeconds uses scaled time, so updates stop while the options menu holds the time scale
	/// at 0. Nothing is written until a player has spawned.
	/// </summary>
	IEnumerator LateDisplay()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.04f);

			if (playerHandler)
			{
				// Maps an assumed 0–100 range to the slider's 0–1; for example, 75 energy gives
				// 0.75.
				totalEnergyBar.value = playerHandler.totalEnergy / 100f;

				if(playerCar)
					nosBar.value = playerCar.NoS / 100f;
				else
					nosBar.value = 0;

				totalPointsLabel.text = playerHandler.totalCoins.ToString();

				if(ArenaHandler.Instance)
					enemiesLeftLabel.text = ArenaHandler.Instance.diedAICars.ToString() + "/" + ArenaHandler.Instance.aiCars.Length.ToString();

				// The over-speed bar is shown only at or above the threshold set in TCSProperties.
				if(playerHandler.speed >= TCSProperties.Instance.minimumSpeedForOverSpeed)
				{
					overSpeedBarAnimator.SetBool("BarEnabled", true);
					overSpeedBarText.text = playerHandler.overSpeedCoins.ToString();
				}
				else
					overSpeedBarAnimator.SetBool("BarEnabled", false);
			}
		}
	}

	#region BUTTON METHODS
	public void EnableMenu(GameObject activeMenu)
	{
		if (activeMenu == null)
		{
			optionsMenu.SetActive(false);
			return;
		}

		optionsMenu.SetActive(false);
		activeMenu.SetActive(true);
	}

	/// <summary>
	/// Opening the menu freezes time and pauses audio; closing it resumes at a time scale of 1.2,
	/// not 1.
	/// </summary>
	public void OptionsMenu()
	{
		if (optionsMenuOn == false)
		{
			EnableMenu(optionsMenu);
			Time.timeScale = 0;
			optionsMenuOn = true;
			AudioListener.pause = true;
		}
		else
		{
			EnableMenu(null);
			Time.timeScale = 1.2f;
			optionsMenu.SetActive(false);
			optionsMenuOn = false;
			AudioListener.pause = false;
		}
	}

	/// <summary>
	/// Flips the stored preference and applies it at once: writing 1 mutes and writing 0 unmutes.
	/// </summary>
	public void EnableSound()
	{
		if (PlayerPrefs.GetInt("PlayerVolume") == 0)
		{
			PlayerPrefs.SetInt("PlayerVolume", 1);
			AudioListener.volume = 0f;
			soundSprite.sprite = soundsOFFSprite;
			soundsOn = false;
		}
		else
		{
			PlayerPrefs.SetInt("PlayerVolume", 0);
			AudioListener.volume = 1f;
			soundSprite.sprite = soundsONSprite;
			soundsOn = true;
		}
	}

	/// <summary>
	/// Moves the first PlayerHandler found to the spawn point. It zeroes both velocities so the
	/// vehicle does not carry its momentum into the reset.
	/// </summary>
	public void ResetCar()
	{
		FindObjectOfType<PlayerHandler>().transform.position = GameplayHandler.Instance.spawnPoint.transform.position;
		FindObjectOfType<PlayerHandler>().transform.rotation = GameplayHandler.Instance.spawnPoint.transform.rotation;
		FindObjectOfType<PlayerHandler>().GetComponent<Rigidbody>().velocity = Vector3.zero;
		FindObjectOfType<PlayerHandler>().GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
	}

	public void RestartScene()
	{
		// Reloads the current scene by its build index.
		Application.LoadLevel(Application.loadedLevel);
	}

	public void MainMenu()
	{
		// Build index 0 is treated as the main menu scene.
		Application.LoadLevel(0);
	}
	#endregion

	void OnDisable(){
		GameplayHandler.OnPlayerSpawned -= GameplayHandler_OnPlayerSpawned;
		GameplayHandler.OnPlayerDied -= GameplayHandler_OnPlayerDied;
	}
}
