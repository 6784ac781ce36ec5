/*
 * Animates a swinging chain. Each frame every segment gets the same local Z rotation from a cosine
 * of time, and the plumb is turned the opposite way with its own amplitude. A sound plays on the
 * head each time the motion passes another half period. The offset shifts the phase, so several
 * swings can move out of step.
 */
using UnityEngine;

public class Swing : MonoBehaviour 
{
	public float segmentRotation = 15.0f;
	public GameObject[] segments;
	public float segmentRotationSpeed = 5.0f;
	public float offset = 0.0f;
	
	public GameObject plumb;
	public float plumbRotation = 30.0f;
	public AudioClip audioClip;
	public float basePitch = 1.0f;
	public float soundEffectPitchRandomness = 0.2f;
	private int currentLengths;
	private int numLengths;
	public GameObject head;
	
	public void Start () 
	{
	}
	
	public void Update () 
	{
		
		if( segments != null )
		{
			// Rotate segments
			float rot = Mathf.Cos( (Time.time + offset) * segmentRotationSpeed) * segmentRotation;
			Quaternion q = Quaternion.Euler(0, 0, rot );	
			foreach( GameObject g in segments ){
				g.transform.localRotation = q;	
			}
			
			// Rotate plumb
			if( plumb != null ){
				rot = Mathf.Cos( (Time.time + offset) * segmentRotationSpeed ) * plumbRotation;
				Quaternion qPlumb = Quaternion.Euler(0.0f, 0.0f, -rot );
				plumb.transform.localRotation = qPlumb;
			}
			
			
			
			// Counts how many multiples of π the cosine argument has passed, which is one per
			// swing end; numLengths catches up by one per frame, so a large starting offset plays
			// the sound on successive frames until the two match.
			currentLengths = Mathf.FloorToInt ((Time.time + offset) * segmentRotationSpeed/ (Mathf.PI));
			
			if (currentLengths > numLengths) {
				numLengths++;
				PlaySound (audioClip);
			}
		}
		
	}
	
	private void PlaySound (AudioClip sound)
	{
		if (sound != null) {
			
			
			
			// Stopping first cuts off any clip still playing, so each swing end restarts the
			// sound.
			head.audio.Stop ();
			head.audio.clip = sound;
			head.audio.pitch = Random.Range (basePitch - soundEffectPitchRandomness, basePitch + soundEffectPitchRandomness);
			head.audio.Play ();
		}
	}
	
}
