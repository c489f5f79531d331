/*
 * Crossfades between a moving sound and a waiting sound: PlaySound starts the chosen source, and
 * Update fades it in while fading the other out, then stops the silent one.
 */
using UnityEngine;

public class MoveSoundManager : MonoBehaviour {

	public AudioSource moveSound;
	public AudioSource waitSound;
	
	private bool move;
	private bool play;

	private void Start () {
		moveSound.volume = 0f;
		waitSound.volume = 0f;
		moveSound.Stop ();
		waitSound.Stop ();
		play = false;
	}

	// Update is called once per frame
	void Update () {
		if (play) {
			if (move) {
				// Volumes change by deltaTime per frame, so a full fade takes about one second;
				// reaching 1 ends it.
				if (moveSound.volume < 1f) {
					moveSound.volume += Time.deltaTime;
					waitSound.volume -= Time.deltaTime;
				} else {
					moveSound.volume = 1f;
					waitSound.volume = 0f;
					waitSound.Stop ();
					play = false;
				}
			}else{
				if (waitSound.volume < 1f) {
					waitSound.volume += Time.deltaTime;
					moveSound.volume -= Time.deltaTime;
				} else {
					waitSound.volume = 1f;
					moveSound.volume = 0f;
					moveSound.Stop ();
					play = false;
				}
			}
		}
	}

	public void PlaySound(bool _move){
		move = _move;
		play = true;
		if (move)
			moveSound.Play ();
		else
			waitSound.Play ();
	}

	public void Stop(){
		moveSound.volume = 0f;
		waitSound.volume = 0f;
		moveSound.Stop ();
		waitSound.Stop ();
		play = false;
	}
}
