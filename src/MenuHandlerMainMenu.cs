/*
 * Runs the main menu: it switches panels, handles sound and graphics settings, takes the game mode
 * and scene choice, and runs a vehicle showroom with buying. Persistent state is kept in
 * PlayerPrefs keys ("PlayerCoins", "PlayerVolume", "SelectedVehicleIndex", "OwnedCarIndex" plus an
 * index, "SceneIndex" and "ModeIndex"). Start creates one hidden copy of every vehicle in
 * PlayerVehicles. SpawnCar then shows the copy at vehicleIndex and sets the select, buy and
 * can't-select buttons from ownership and the chosen game type. StartScene loads the scene name
 * that SelectScene saved.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine;

public class MenuHandlerMainMenu : MonoBehaviour
{
	private static MenuHandlerMainMenu _Instance;
	public static MenuHandlerMainMenu Instance{
		get{
			if(!_Instance)
				_Instance = FindObjectOfType(typeof(MenuHandlerMainMenu)) as MenuHandlerMainMenu;

			return _Instance;
		}
	}

	/// <summary>
	/// Set by SelectMode and read by SpawnCar to apply each mode's vehicle limits.
	/// </summary>
	public GameType _gameType;

	public enum GameType{
		freeRoamMode,
		highwayMode,
		arenaMode
	}

	[Header ( "UI Texts")]
	public Text coinsText;
	public Text priceText;

	[Header ( "UI Menus")]
	public GameObject backgroundMenu;
	public GameObject entranceMenu;
	public GameObject optionsMenu;
	public GameObject graphicsMenu;
	public GameObject gameTypeMenu;
	public GameObject selectVehicleMenu;
	public GameObject showroom;
	public GameObject freeRideStagesMenu;
	public GameObject parkingStagesMenu;
	public GameObject getCoinsMenu;
	public GameObject loadingMenu;

	[Header ( "UI Buttons")]
	public GameObject selectButton;
	public GameObject cantSelectThisVehicle;
	public GameObject buyThisVehicle;

	[Header ( "UI Bools")]
	public bool optionsMenuOn;
	public bool graphicsMenuOn;
	public bool showroomMenuOn;
	public bool soundsOn;

	[Header ( "UI Sprites")]
	public Image soundSprite;
	public Sprite soundsONSprite;
	public Sprite soundsOFFSprite;

	public GameObject showroomCamera;
	public Transform spawnTransform;

	private GameObject currentVehicle;
	internal int vehicleIndex;
	/// <summary>
	/// Holds one entry per PlayerVehicles.vehicles element, in the same order, so vehicleIndex
	/// indexes both collections.
	/// </summary>
	List<GameObject> spawnedPlayerVehicles = new List<GameObject> ();

	/// <summary>
	/// Read from PlayerPrefs on every access, so it always reflects the latest purchase or reward;
	/// it is 0 when the key is absent.
	/// </summary>
	public int playerCoins{
		get{
			return PlayerPrefs.GetInt("PlayerCoins");
		}
	}

	void Start(){
		// Time scale persists across scene loads, so it is reset here in case gameplay left it at
		// 0 or 1.2.
		Time.timeScale = 1;
		Application.targetFrameRate = 50;
		showroomCamera.SetActive(false);

		vehicleIndex = PlayerPrefs.GetInt("SelectedVehicleIndex");

		// The testing flag overwrites the balance with 100000 on every start.
		if (TCSProperties.Instance._1MMoneyForTesting)
			PlayerPrefs.SetInt ("PlayerCoins", 100000);
		
		if(!PlayerPrefs.HasKey("PlayerCoins")){
			PlayerPrefs.SetInt("PlayerCoins", 0);
		}

		// On first run 0 is stored, which means sound on.
		if (!PlayerPrefs.HasKey ("PlayerVolume")) {
			PlayerPrefs.SetInt ("PlayerVolume", 0);
			soundsOn = true;
		}
		else {
			if (PlayerPrefs.GetInt("PlayerVolume") == 0) {
				AudioListener.volume = 1f;
				soundSprite.sprite = soundsONSprite;
				soundsOn = true;
			} else {
				AudioListener.volume = 0f;
				soundSprite.sprite = soundsOFFSprite;
				soundsOn = false;
			}
		}

		for (int i = 0; i < PlayerVehicles.Instance.vehicles.Length; i++) {
			GameObject spawnedCar = Instantiate(PlayerVehicles.Instance.vehicles[i].vehicle, spawnTransform.position, spawnTransform.rotation);

			// Turns off each copy's controller so showroom cars stay still; a copy without a
			// receiver raises no error.
			spawnedCar.SendMessage("DisableController", SendMessageOptions.DontRequireReceiver);
			spawnedCar.SetActive(false);
			spawnedPlayerVehicles.Add(spawnedCar);
		}
	}

	void Update(){
		DisplayingUI ();
	}

	#region MENU METHODS
	/// <summary>
	/// Hides every listed panel, then shows the requested one; the background and the showroom are
	/// left as they are.
	/// </summary>
	public void EnableMenu(GameObject activeMenu){
		entranceMenu.SetActive(false);
		optionsMenu.SetActive(false);
		graphicsMenu.SetActive(false);
		gameTypeMenu.SetActive(false);
		selectVehicleMenu.SetActive(false);
		freeRideStagesMenu.SetActive(false);
		parkingStagesMenu.SetActive(false);
		getCoinsMenu.SetActive(false);
		loadingMenu.SetActive(false);

		activeMenu.SetActive(true);
	}

	/// <summary>
	/// The options and graphics panels are mutually exclusive: opening either one closes the other.
	/// </summary>
	public void OptionsMenu(){
		if(optionsMenuOn == false){
			optionsMenu.SetActive(true);
			optionsMenuOn = true;

			graphicsMenu.SetActive(false);
			graphicsMenuOn = false;
		}else{
			optionsMenu.SetActive(false);
			optionsMenuOn = false;
		}
	}

	public void GraphicsMenu(){
		if(graphicsMenuOn == false){
			graphicsMenu.SetActive(true);
			graphicsMenuOn = true;

			optionsMenu.SetActive(false);
			optionsMenuOn = false;
		}else{
			graphicsMenu.SetActive(false);
			graphicsMenuOn = false;
		}
	}

	public void EnableSound(){
		if (PlayerPrefs.GetInt ("PlayerVolume") == 0) {
			PlayerPrefs.SetInt ("PlayerVolume", 1);
			AudioListener.volume = 0f;
			soundSprite.sprite = soundsOFFSprite;
			soundsOn = false;
		} else {
			PlayerPrefs.SetInt ("PlayerVolume", 0);
			AudioListener.volume = 1f;
			soundSprite.sprite = soundsONSprite;
			soundsOn = true;
		}
	}

	public void EnableBackground(){
		backgroundMenu.SetActive (true);
	}

	public void DisableBackground(){
		backgroundMenu.SetActive (false);
	}

	/// <summary>
	/// Opening the showroom also enables its camera and shows the vehicle at the current index.
	/// </summary>
	public void ShowroomMenu(){
		if(showroomMenuOn == false){
			showroom.SetActive(true);
			showroomMenuOn = true;
			showroomCamera.SetActive(true);

			SpawnCar();
		}
		else{
			showroom.SetActive(false);
			showroomMenuOn = false;
			showroomCamera.SetActive(false);
		}
	}

	/// <summary>
	/// Saves the browsed index as the vehicle used in play.
	/// </summary>
	public void SelectCar(){
		PlayerPrefs.SetInt("SelectedVehicleIndex", vehicleIndex);
	}
	#endregion

	#region ARRANGE PLAY
	public void SelectScene(string selectedSceneName)
	{
		PlayerPrefs.SetString("SceneIndex", selectedSceneName);
	}

	/// <summary>
	/// Values outside 0–2 are still saved but leave _gameType unchanged.
	/// </summary>
	public void SelectMode(int selectedModeIndex)
	{
		PlayerPrefs.SetInt("ModeIndex", selectedModeIndex);

		switch (selectedModeIndex)
		{
			case 0:
				_gameType = GameType.freeRoamMode;
				break;
			case 1:
				_gameType = GameType.highwayMode;
				break;
			case 2:
				_gameType = GameType.arenaMode;
				break;
		}
	}

	public void StartScene()
	{
		Application.LoadLevel(PlayerPrefs.GetString("SceneIndex"));
	}
	#endregion

	#region DISPLAY METHODS
	public void DisplayingUI(){
		// Writes the text only when the string differs, so unchanged frames do not rebuild it.
		if (coinsText.text != playerCoins.ToString())
			coinsText.text = playerCoins.ToString ();
	}

	public void LowGraphics(){
		// The arguments 0, 1 and 2 are indices into the project's list of quality levels.
		QualitySettings.SetQualityLevel(0);
	}

	public void MedGraphics(){
		QualitySettings.SetQualityLevel(1);
	}

	public void HighGraphics(){
		QualitySettings.SetQualityLevel(2);
	}

	public void EarnVirtualItem (bool successful)
	{
		// Each successful reward adds 1500 coins.
		if (successful) 
			PlayerPrefs.SetInt ("PlayerCoins", playerCoins + 1500);
	}
	#endregion

	#region VEHICLE DATA

	public void SpawnCar(){

		// Hides every copy before showing the current one, and the buttons default to "select"
		// before the checks below.
		for (int i = 0; i < spawnedPlayerVehicles.Count; i++){
			spawnedPlayerVehicles[i].SetActive(false);
		}

		spawnedPlayerVehicles[vehicleIndex].SetActive(true);
		currentVehicle = spawnedPlayerVehicles[vehicleIndex];

		buyThisVehicle.SetActive(false);
		selectButton.SetActive(true);
		cantSelectThisVehicle.SetActive(false);

		// A car counts as owned if it was bought (its key exists) or is unlocked by default. An
		// owned car can still be blocked: in arena mode, a car without selectableForArena shows
		// the can't-select notice and hides the select button.
		if (PlayerPrefs.HasKey("OwnedCarIndex" + vehicleIndex.ToString())||PlayerVehicles.Instance.vehicles[vehicleIndex].unlocked){
			if(_gameType == MenuHandlerMainMenu.GameType.arenaMode && !PlayerVehicles.Instance.vehicles[vehicleIndex].selectableForArena)
			{
				cantSelectThisVehicle.SetActive(true);
				selectButton.SetActive(false);
			}

			if(_gameType == MenuHandlerMainMenu.GameType.highwayMode && !PlayerVehicles.Instance.vehicles[vehicleIndex].selectableForHighway)
			{
				cantSelectThisVehicle.SetActive(true);
				selectButton.SetActive(false);
			}

			buyThisVehicle.SetActive(false);
		}
		else{
			// An unowned car shows only the buy button and its price.
			buyThisVehicle.SetActive(true);
			selectButton.SetActive(false);
			cantSelectThisVehicle.SetActive(false);

			priceText.text = PlayerVehicles.Instance.vehicles[vehicleIndex].price.ToString();
		}
	}

	public void positiveCarIndex(){
		// Wraps around: with five vehicles, index 4 goes to 0, and negativeCarIndex takes 0 to 4.
		if (vehicleIndex < spawnedPlayerVehicles.Count - 1)
			vehicleIndex++;
		else
			vehicleIndex = 0;
	
		SpawnCar();
	}

	public void negativeCarIndex(){
		if (vehicleIndex > 0)
			vehicleIndex--;
		else
			vehicleIndex = spawnedPlayerVehicles.Count - 1;
	
		SpawnCar();
	}

	public void BuyVehicle(){
		// On success it marks the car owned, deducts the price cast to int and refreshes the
		// buttons. Otherwise it reports the shortfall; for example, a price of 5000 with 3200
		// coins reports 1800.
		if (playerCoins >= PlayerVehicles.Instance.vehicles [vehicleIndex].price) {
			PlayerPrefs.SetInt ("OwnedCarIndex" + vehicleIndex.ToString (), 1);
			PlayerPrefs.SetInt ("PlayerCoins", playerCoins - (int)PlayerVehicles.Instance.vehicles [vehicleIndex].price);
			SpawnCar ();
		} else
			Error.Instance.ShowError ("You have to earn " + (PlayerVehicles.Instance.vehicles [vehicleIndex].price - playerCoins).ToString() + " tokens too. Or you can buy tokens from here!", Error.ErrorType.NotEnoughCoins);
	}
	#endregion

	public void Exit(){
		Application.Quit ();
	}
}
