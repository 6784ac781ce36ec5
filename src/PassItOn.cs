/*
 * Forwards a mouse click on this object's collider to every object in TargetGameObjects by sending
 * each one OnMouseDown, so they react as if they had been clicked themselves.
 */
using UnityEngine;

public class PassItOn : MonoBehaviour {
    public GameObject[] TargetGameObjects;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	}

    void OnMouseDown()
    {
        if (TargetGameObjects != null)
        {
            int numTargets = TargetGameObjects.Length;
            for (int i = 0; i < numTargets; i++)
            {
                GameObject target = TargetGameObjects[i];
                // DontRequireReceiver lets a target without an OnMouseDown handler be skipped
                // without an error.
                target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
