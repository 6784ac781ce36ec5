using UnityEngine;

public class AndroidInit : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Keeps the display from dimming while this scene runs.
		iPhoneSettings.screenCanDarken = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
