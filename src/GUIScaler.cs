/*
 * Stretches this transform by the screen size relative to 1024×768. It then squeezes the x scale
 * of the listed objects by the ratio of the smaller stretch factor to the larger one. Objects in
 * the first list are also grown uniformly by the difference between the two factors.
 */
using UnityEngine;

public class GUIScaler : MonoBehaviour {
    public GameObject[] uniformObjects;
    public GameObject[] uniformObjectsSmall;

    public void Start()
    {
        float hScale = (1.0f / 1024) * Screen.width;
        float vScale = (1.0f / 768) * Screen.height;
        transform.localScale = new Vector3(transform.localScale.x * hScale, transform.localScale.y * vScale, 1.0f);

        if (uniformObjects != null)
        {
            float hProcessed = Mathf.Min(hScale, vScale);
            float vProcessed = Mathf.Max(hScale, vScale);
            // At 1920×1080, hScale 1.875 and vScale 1.40625 give difference 0.75 and adjustedScale
            // 1.46875, so x is multiplied by about 1.10 and y and z by about 1.47.
            float difference = 1.0f / vProcessed * hProcessed;

            float adjustedScale = 1.0f + (vProcessed - hProcessed);
            foreach (GameObject uniformObject in uniformObjects)
            {
                uniformObject.transform.localScale = new Vector3(difference * uniformObject.transform.localScale.x * adjustedScale, uniformObject.transform.localScale.y * adjustedScale, uniformObject.transform.localScale.z * adjustedScale);
            }
        }

        if (uniformObjectsSmall != null)
        {
            float hProcessed = Mathf.Min(hScale, vScale);
            float vProcessed = Mathf.Max(hScale, vScale);
            float difference = 1.0f / vProcessed * hProcessed;

            foreach (GameObject uniformObject in uniformObjectsSmall)
            {
                uniformObject.transform.localScale = new Vector3(difference * uniformObject.transform.localScale.x, uniformObject.transform.localScale.y, uniformObject.transform.localScale.z);
            }
        }
    }
}
