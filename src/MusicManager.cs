/*
 * Maps each Tracks value to the AudioSource of a named scene object and silences the checkpoint
 * track at start. Play(EndLevelCheckpoint) stops the background music and starts the checkpoint
 * music; BackgroundMusic has no case in Play, so it does nothing.
 */
using UnityEngine;
using System.Collections;


public class MusicManager : MonoBehaviour {
    public enum Tracks { EndLevelCheckpoint, BackgroundMusic };
    
    protected Hashtable tracks = new Hashtable();

    public void Start() {
        // register tracks
        tracks.Add(Tracks.BackgroundMusic, GameObject.Find("CAM").audio);
        tracks.Add(Tracks.EndLevelCheckpoint, GameObject.Find("Music-EndCheckpoint").audio);

        (tracks[Tracks.EndLevelCheckpoint] as AudioSource).Stop();
    }

    public void Play(Tracks track) {
        switch(track) {
            case Tracks.EndLevelCheckpoint: {
                (tracks[Tracks.BackgroundMusic] as AudioSource).Stop();
                (tracks[Tracks.EndLevelCheckpoint] as AudioSource).Play();
                break;
            }
        }
    }
}
