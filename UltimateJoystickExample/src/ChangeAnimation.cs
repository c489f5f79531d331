/*
 * Restarts the Animator's loop state and plays an optional clip when LoopAnimation is called.
 */
using UnityEngine;

public class ChangeAnimation : MonoBehaviour {

	public AudioClip loopClip;
	private bool change = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// The request is handled on the next Update and then cleared, so each call restarts once,
		// from time 0.
		if(this.change == true){
			Animator anim = GetComponent<Animator>();
			if(anim != null){
				anim.Play("loop", -1, 0f);
			}
			AudioSource audio = GetComponent<AudioSource> ();
			if (loopClip != null) {
				audio.PlayOneShot (loopClip);
			}
			change = false;
		}
	}

	public void LoopAnimation(){
		this.change = true;
	}
}
