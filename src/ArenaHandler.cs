using UnityEngine;

/// <summary>
/// Counts the arena's AI cars that are wrecked, destroyed or inactive.
/// </summary>
public class ArenaHandler : MonoBehaviour
{
	private static ArenaHandler _Instance;
	public static ArenaHandler Instance{
		get{
			if(!_Instance)
				_Instance = FindObjectOfType(typeof(ArenaHandler)) as ArenaHandler;

			return _Instance;
		}
	}

	public GameObject[] aiCars;
	public int diedAICars;

	void Update(){
		diedAICars = 0;

		for (int i = 0; i < aiCars.Length; i++) {
			if (!aiCars[i] || !aiCars[i].activeSelf)
				diedAICars++;
		}
	}
}
