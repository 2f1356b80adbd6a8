/*
 * Tracks one player car's run. Each frame after the game starts, it converts Rigidbody speed to
 * km/h and then acts by GameplayHandler mode: it drains energy, grows overspeed coins while above
 * the configured speed, and banks them when the car slows, while highway mode also scores side
 * near misses with a decaying combo and arena mode does none of this. Trigger pickups add coins or
 * energy or end the run, and hard hits on traffic end highway runs; every ending disables the
 * controller by SendMessage and reports a GameOverState. Enabling snaps the car onto the ground
 * below its wheel, and disabling adds totalCoins to the saved PlayerPrefs balance.
 */
using UnityEngine;

public class PlayerHandler : MonoBehaviour {

	private Rigidbody rigid;

	/// <summary>
	/// Kept in 0 to 100 by EnergyConsumption, and dropping below zero ends the run.
	/// </summary>
	public float totalEnergy = 100f;
	public float energyConsumption = 2f;
	public float speed;
	public int totalCoins;
	public int overSpeedCoins;
	/// <summary>
	/// Unrounded overspeed total growing 10 per second; overSpeedCoins is its ceiling, so the first
	/// frame already shows 1 and 3.2 s gives 32.
	/// </summary>
	float overSpeedCoinsFloat;

	/// <summary>
	/// Name of the traffic car seen on each side at the last check, or null when none; a seen car
	/// that is no longer hit scores a near miss.
	/// </summary>
	string currentTrafficCarNameLeft;
	string currentTrafficCarNameRight;

	internal int nearMisses;
	internal int combo;
	internal int maxCombo;
	float comboTime;

	void Awake(){
		
		rigid = GetComponent<Rigidbody>();	

	}

	void OnEnable(){
		
		CheckGroundGap();

	}

	void Update () {

		if (!GameplayHandler.Instance)
			return;

		if (!GameplayHandler.Instance.gameStarted)
			return;

		// Velocity in m/s times 3.6 gives km/h, the unit minimumSpeedForOverSpeed is compared in.
		speed = rigid.velocity.magnitude * 3.6f;

		switch(GameplayHandler.Instance._gameType){
		case GameplayHandler.GameType.freeRoamMode:
			EnergyConsumption ();
			if (speed >= TCSProperties.Instance.minimumSpeedForOverSpeed) {
				overSpeedCoinsFloat += Time.deltaTime * 10;
				overSpeedCoins = Mathf.CeilToInt (overSpeedCoinsFloat);
			} else if (overSpeedCoins != 0) {
				totalCoins += overSpeedCoins;
				Viewport.Instance.ShowPoints (overSpeedCoins);
				overSpeedCoins = 0;
				overSpeedCoinsFloat = 0;
			}
			break;
		case GameplayHandler.GameType.highwayMode:
			EnergyConsumption ();
			CheckNearMiss ();
			if (speed >= TCSProperties.Instance.minimumSpeedForOverSpeed) {
				overSpeedCoinsFloat += Time.deltaTime * 10;
				overSpeedCoins = Mathf.CeilToInt (overSpeedCoinsFloat);
			} else if (overSpeedCoins != 0) {
				totalCoins += overSpeedCoins;
				Viewport.Instance.ShowPoints (overSpeedCoins);
				overSpeedCoins = 0;
				overSpeedCoinsFloat = 0;
			}
			comboTime += Time.deltaTime;
			// combo returns to 0 once two seconds pass without a near miss, since CheckNearMiss
			// zeroes comboTime on each one.
			if (comboTime >= 2f) {
				combo = 0;
			}
			break;
		case GameplayHandler.GameType.arenaMode:
			break;
		}
			
	}

	void EnergyConsumption(){

		// Lerp clamps speed/60 to 0..1, so drain grows with speed up to 60 km/h: with
		// energyConsumption 2, 30 km/h drains 1 per second, and 60 km/h or more drains 2, emptying
		// 100 in 50 s.
		totalEnergy -= Time.deltaTime * energyConsumption * Mathf.Lerp (0f, 1f, (speed / 60f));

		if (totalEnergy < 0) {

			// Pending overspeed coins are banked before the game-over call so they reach
			// totalCoins.
			totalCoins += overSpeedCoins;
			overSpeedCoins = 0;
			overSpeedCoinsFloat = 0;

			gameObject.SendMessage ("DisableController", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage ("DisableEngine", SendMessageOptions.DontRequireReceiver);

			GameplayHandler.Instance.GameOver(GameplayHandler.GameOverState.OutOfBattery);

		}

		// This clamp also trims, on the next call, Battery pickups that pushed energy above 100.
		totalEnergy = Mathf.Clamp (totalEnergy, 0, 100);

	}

	void OnTriggerEnter(Collider col){

		// Without a GameplayHandler instance the started check is skipped and pickups still count.
		if (GameplayHandler.Instance)
			if (!GameplayHandler.Instance.gameStarted)
				return;
		
		if (col.CompareTag ("TwentyFiveCoins")) {
			totalCoins += 25;
			Viewport.Instance.ShowPoints (25);
			// Deactivating the pickup stops it from triggering again.
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.earnedCoin.ToString (), 0, 0, .3f, TCSProperties.Instance.earnedCoin, false, true, true);
		}
		if (col.CompareTag ("FiftyCoins")) {
			totalCoins += 50;
			Viewport.Instance.ShowPoints (50);
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.earnedCoin.ToString (), 0, 0, .3f, TCSProperties.Instance.earnedCoin, false, true, true);
		}
		if (col.CompareTag ("HundredCoins")) {
			totalCoins += 100;
			Viewport.Instance.ShowPoints (100);
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.earnedCoin.ToString (), 0, 0, .3f, TCSProperties.Instance.earnedCoin, false, true, true);
		}
		if (col.CompareTag ("FiveHundredCoins")) {
			totalCoins += 500;
			Viewport.Instance.ShowPoints (500);
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.earnedCoin.ToString (), 0, 0, .3f, TCSProperties.Instance.earnedCoin, false, true, true);
		}
		if(col.CompareTag("Battery")){
			totalEnergy += 33;
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.energyBuzz.ToString (), 0, 0, 1, TCSProperties.Instance.energyBuzz, false, true, true);
		}
		if (col.CompareTag ("DeadZone")) {

			gameObject.SendMessage ("DisableController", SendMessageOptions.DontRequireReceiver);
			GameplayHandler.Instance.GameOver(GameplayHandler.GameOverState.GameOver);

		}
		// Awards 5000 coins and ends the run as a win.
		if (col.CompareTag ("MagicBox")) {
			totalCoins += 5000;
			Viewport.Instance.ShowPoints (5000);
			col.gameObject.SetActive (false);
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.earnedCoin.ToString (), 0, 0, .3f, TCSProperties.Instance.earnedCoin, false, true, true);
			gameObject.SendMessage ("DisableController", SendMessageOptions.DontRequireReceiver);
			GameplayHandler.Instance.GameOver(GameplayHandler.GameOverState.Win);
		}

	}

	void CheckNearMiss(){

		Debug.DrawRay (transform.TransformPoint (rigid.centerOfMass), -transform.right * 1.25f, Color.white);
		Debug.DrawRay (transform.TransformPoint (rigid.centerOfMass), transform.right * 1.25f, Color.white);

		RaycastHit hit;

		// Each side ray runs 1.25 out from the world-space center of mass and counts only
		// non-trigger colliders on the configured traffic layer.
		if (Physics.Raycast (transform.TransformPoint (rigid.centerOfMass), -transform.right, out hit, 1.25f) && !hit.collider.isTrigger && hit.transform.gameObject.layer == LayerMask.NameToLayer (TCSProperties.Instance.trafficCarsLayer)) {
			currentTrafficCarNameLeft = hit.transform.name;
		} else if (currentTrafficCarNameLeft != null && speed > TCSProperties.Instance.minimumSpeedForOverSpeed) {
			nearMisses++;
			combo += 1;
			comboTime = 0;
			if (maxCombo <= combo)
				maxCombo = combo;
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.nearMissAudioClip.name, 0, 0, .25f, TCSProperties.Instance.nearMissAudioClip, false, true, true);
			// The reward is 100 times combo/1.5 clamped to 1..20, so combo 1 gives 100, combo 3
			// gives 200, and combo 30 or more gives 2000.
			Viewport.Instance.ShowPoints ((int)(100 * Mathf.Clamp(combo / 1.5f, 1f, 20f)));
			totalCoins += (int)(100 * Mathf.Clamp(combo / 1.5f, 1f, 20f));
			currentTrafficCarNameLeft = null;
		} else {
			currentTrafficCarNameLeft = null;
		}

		if (Physics.Raycast (transform.TransformPoint (rigid.centerOfMass), transform.right, out hit, 1.25f) && !hit.collider.isTrigger && hit.transform.gameObject.layer == LayerMask.NameToLayer (TCSProperties.Instance.trafficCarsLayer)) {
			currentTrafficCarNameRight = hit.transform.name;
		} else if (currentTrafficCarNameRight != null && speed > TCSProperties.Instance.minimumSpeedForOverSpeed) {
			nearMisses++;
			combo += 1;
			comboTime = 0;
			if (maxCombo <= combo)
				maxCombo = combo;
			RCC_CreateAudioSource.NewAudioSource (gameObject, TCSProperties.Instance.nearMissAudioClip.name, 0, 0, .25f, TCSProperties.Instance.nearMissAudioClip, false, true, true);
			Viewport.Instance.ShowPoints ((int)(100 * Mathf.Clamp(combo / 1.5f, 1f, 20f)));
			totalCoins += (int)(100 * Mathf.Clamp(combo / 1.5f, 1f, 20f));
			currentTrafficCarNameRight = null;
		} else {
			currentTrafficCarNameRight = null;
		}

	}

	void OnDisable(){
		
		// Adds this run's coins to the saved total; GetInt gives 0 when the key is absent.
		int playerCoins = PlayerPrefs.GetInt ("PlayerCoins");
		PlayerPrefs.SetInt ("PlayerCoins", playerCoins + totalCoins);
		
	}

	void OnCollisionEnter(Collision col){

		// Contacts under 10 m/s relative speed are ignored.
		if (col.relativeVelocity.magnitude < 10 )
			return;
		
		if (GameplayHandler.Instance)
			if (!GameplayHandler.Instance.gameStarted)
				return;

		// Only highway mode treats a hard hit on a TrafficCar layer object as a crash, and it
		// banks pending overspeed coins first.
		if (GameplayHandler.Instance)
		if(GameplayHandler.Instance._gameType == GameplayHandler.GameType.highwayMode && col.gameObject.layer == LayerMask.NameToLayer("TrafficCar")) {

			totalCoins += overSpeedCoins;
			overSpeedCoins = 0;
			overSpeedCoinsFloat = 0;

			gameObject.SendMessage ("DisableController", SendMessageOptions.DontRequireReceiver);
			gameObject.SendMessage ("DisableEngine", SendMessageOptions.DontRequireReceiver);

			GameplayHandler.Instance.GameOver(GameplayHandler.GameOverState.GameOver);

		}

	}

	void CheckGroundGap(){
		
		// Uses the first WheelCollider found in the children and keeps its vertical gap from the
		// body so the body can be placed relative to the ground.
		WheelCollider wheel = GetComponentInChildren<WheelCollider> ();
		float distance = Vector3.Distance (new Vector3 (0f, transform.position.y, 0f), new Vector3 (0f, wheel.transform.position.y, 0f));

		RaycastHit hit;
		// Casting up to 10 down from the wheel, the body is lifted so the wheel rests on the
		// ground: hit y 0, gap 0.3, radius 0.35 and suspension 0.2 give y 0.75.
		if (Physics.Raycast (wheel.transform.position, -Vector3.up, out hit, 10f)) {
			transform.position = new Vector3 (transform.position.x, hit.point.y + distance + wheel.radius + (wheel.suspensionDistance / 2f), transform.position.z);
		}
	}
		
}
