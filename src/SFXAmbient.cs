using UnityEngine;

public class SFXAmbient : MonoBehaviour {

	public AudioSource wolf;
	public AudioSource owl;

	void Update(){

		// True on every frame during seconds 0, 20, 40 and so on.
		if (Mathf.Approximately ((int)Time.time % 20, 0))
			wolf.Play ();

		if (Mathf.Approximately ((int)Time.time % 28, 0))
			owl.Play ();

	}

}
