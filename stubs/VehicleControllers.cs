// Stand-ins for the vehicle controller package that the scripts use but these files lack: only the
// members they call. No vehicle is driven by them; the host sets the speed.
using UnityEngine;

/// <summary>The car controller: its nitro, 0 to 100.</summary>
public class RCC_CarControllerV3 : MonoBehaviour
{
	public float NoS = 100;
}

/// <summary>A controller whose presence marks a chopper.</summary>
public class ChopperController : MonoBehaviour { }

public class RCC_CreateAudioSource
{
	/// <summary>Makes a child AudioSource with that name, clip and volume, playing it when asked.</summary>
	public static AudioSource NewAudioSource(GameObject go, string audioName, float minDistance, float maxDistance, float volume, AudioClip audioClip, bool loop, bool playNow, bool destroyAfterFinished)
	{
		var audioObject = new GameObject(audioName);
		audioObject.transform.parent = go.transform;
		AudioSource source = audioObject.AddComponent<AudioSource>();
		source.clip = audioClip;
		source.volume = volume;
		if (playNow)
			source.Play();
		return source;
	}
}
