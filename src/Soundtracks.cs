/*
 * Plays its clips in order on one AudioSource, going back to the first after the last, and keeps
 * playing through listener pause; a second instance destroys its own GameObject in Awake.
 */
using UnityEngine;

public class Soundtracks : MonoBehaviour {

	AudioSource source;
	public AudioClip[] clips;
	int clipIndex;
	private static Soundtracks _Instance;
	public static Soundtracks Instance{
		get{
			if (_Instance == null)
				_Instance = FindObjectOfType<Soundtracks> ();
			return _Instance;
		}
	}

	void Awake(){

		source = GetComponent<AudioSource> ();
		source.ignoreListenerPause = true;

		if (_Instance) {
			Destroy (gameObject);
		} else {
			_Instance = this;
		}

	}

	void Update () {

		if (!source.isPlaying && source.isActiveAndEnabled) {
			source.clip = clips[clipIndex];
			source.Play ();
			clipIndex++;
			if (clipIndex == clips.Length)
				clipIndex = 0;
		}

	}

}
