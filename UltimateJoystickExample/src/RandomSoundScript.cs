/*
 * PlayRandomAudio plays objectAudio, first picking a random clip from audioClip when OnRandomSound
 * is set.
 */
using UnityEngine;

public class RandomSoundScript : MonoBehaviour {


	public bool OnRandomSound;
	public AudioClip[] audioClip;
	public AudioSource objectAudio ;



	public void PlayRandomAudio ()
	{
		if(OnRandomSound)
			objectAudio.clip = audioClip[Random.Range (0, audioClip.Length)];
		objectAudio.Play ();
	}


}
