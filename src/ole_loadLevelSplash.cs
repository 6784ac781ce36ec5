/*
 * Once waitTime seconds (3 by default) have passed after Start, loads the scene at the next build
 * index.
 */
using System.Collections;
using UnityEngine;

public class ole_loadLevelSplash : MonoBehaviour
{
	public float waitTime = 3;

	public void Start()
	{
		StartCoroutine(WaitAndLoadLevel(this.waitTime));
	}

	private IEnumerator WaitAndLoadLevel(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		Application.LoadLevel(Application.loadedLevel + 1);
	}
}
