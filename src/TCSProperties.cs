/*
 * Shared game settings asset, loaded from the Resources asset TCSProperties on first Instance
 * access. It holds music and effect clips, the km/h speed above which overspeed coins and near
 * misses count, the traffic layer name for near-miss raycasts, and coin and ad values.
 */
using UnityEngine;

[System.Serializable]
public class TCSProperties : ScriptableObject {

	[Header("Soundtracks")]
	public AudioClip[] mainMenuClips;
	public AudioClip[] gameplayClips;

	[Header("Sound FX")]
	public AudioClip buttonClickAudioClip;
	public AudioClip nearMissAudioClip;
	public AudioClip labelSlideAudioClip;
	public AudioClip countingPointsAudioClip;
	public AudioClip earnedCoin;
	public AudioClip energyBuzz;
	public AudioClip lowBattery;

	public float minimumSpeedForOverSpeed = 60f;

	[Header("Other")]
	public string trafficCarsLayer;
	public int freeCoinsAmount = 1000;

	public float coolDownTimeForSecondAd = 60f;

	public bool _1MMoneyForTesting;

	[Header("Unity Ads")]
	public bool useUnityAdsForContinueTheGame;

	public static TCSProperties instance;
	public static TCSProperties Instance{

		get{ 

			if(instance == null)
				instance = Resources.Load ("TCSProperties") as TCSProperties;
			return instance;

		}
	}

}
