using UnityEngine;

public class SFXAmbient : MonoBehaviour {

	public AudioSource wolf;
	public AudioSource owl;
	int lastSecond = -1;

	void Update(){

		// Checked once a second, so the wolf plays once at seconds 0, 20, 40 and so on, the owl at 0, 28, 56.
		if ((int)Time.time == lastSecond)
			return;
		lastSecond = (int)Time.time;

		if (Mathf.Approximately ((int)Time.time % 20, 0))
			wolf.Play ();

		if (Mathf.Approximately ((int)Time.time % 28, 0))
			owl.Play ();

	}

}
