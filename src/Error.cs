using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error panel with its message. Not enough coins also shows the button that opens the
/// get-coins menu.
/// </summary>
public class Error : MonoBehaviour
{
	private static Error _Instance;
	public static Error Instance{
		get{
			if(!_Instance)
				_Instance = FindObjectOfType(typeof(Error)) as Error;

			return _Instance;
		}
	}

	public enum ErrorType{
		NotEnoughCoins
	}

	public GameObject errorPanel;
	public Text errorText;
	public GameObject getCoinsButton;

	public void ShowError(string message, ErrorType errorType){
		errorPanel.SetActive(true);
		errorText.text = message;
		getCoinsButton.SetActive(errorType == ErrorType.NotEnoughCoins);
	}
}
