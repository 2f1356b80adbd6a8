using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the points just earned. A TextScaler on the text replays its animation on each change.
/// </summary>
public class Viewport : MonoBehaviour
{
	private static Viewport _Instance;
	public static Viewport Instance{
		get{
			if(!_Instance)
				_Instance = FindObjectOfType(typeof(Viewport)) as Viewport;

			return _Instance;
		}
	}

	public Text pointsText;

	public void ShowPoints(int points){
		pointsText.text = points.ToString();
	}
}
