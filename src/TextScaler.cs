/*
 * Replays its Animation from the start on each frame the Text's string differs from the previous
 * frame's.
 */
using UnityEngine;

public class TextScaler : MonoBehaviour {

	UnityEngine.UI.Text text;
	string oldText;

	Animation anim;

	void Awake(){

		text = GetComponent<UnityEngine.UI.Text> ();
		anim = GetComponent<Animation> ();

	}

	void Update () {
		
		if (text.text != oldText) {

			if (anim.isPlaying)
				anim.Stop ();
			
			anim.Play();

		}

		oldText = text.text;

	}

}
