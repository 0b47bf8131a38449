/*
 * Spins the object about its z axis at 20 degrees per second, independent of frame rate, only
 * while gameplay is active.
 */
using UnityEngine;

public class MillRotation : MonoBehaviour {


	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (Context.Me != null && Context.Me.IsGameplayActive()) {

			Vector3 rotation = gameObject.transform.rotation.eulerAngles;
			rotation.z += 20.0f * Time.deltaTime;
			gameObject.transform.rotation = Quaternion.Euler(rotation);

		}

	}
}
