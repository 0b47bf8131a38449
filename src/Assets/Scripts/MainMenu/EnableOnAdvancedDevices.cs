/*
 * Deactivates its GameObject at start unless advanced graphics are reported.
 */
using UnityEngine;

public class EnableOnAdvancedDevices : MonoBehaviour {


	// Use this for initialization
	void Start () {
		
		if (!DebugEngine.Instance.HasAdvancedGraphics()) {
			this.gameObject.SetActive (false);
		}
	}
	
}
