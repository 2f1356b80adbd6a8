/*
 * ScriptableObject list of player cars with price, unlock and per-mode selection flags, loaded
 * from the Resources asset PlayerVehicles on first Instance access.
 */
using UnityEngine;

public class PlayerVehicles : ScriptableObject {

	public Vehicles[] vehicles;

	[System.Serializable]
	public class Vehicles{
		public GameObject vehicle;
		[Space]
		public float price;
		public bool unlocked;
		[Space]
		public bool selectableForHighway = true;
		public bool selectableForArena = true;
	}

	public static PlayerVehicles instance;

	public static PlayerVehicles Instance{
		get{ 
			if(instance == null)
				instance = Resources.Load ("PlayerVehicles") as PlayerVehicles;
			return instance;
		}
	}

}
