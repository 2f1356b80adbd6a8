/*
 * Sets the Rigidbody's center of mass to where COM sits.
 */
using UnityEngine;

public class SetCOM : MonoBehaviour {

	public Transform COM;
	
	void Start () {
		GetComponent<Rigidbody>().centerOfMass = transform.InverseTransformPoint(COM.position);
	}

}
