/*
 * Once the overlay object becomes active, waits a short delay, then shows the child mesh and
 * starts the child audio. Update replays non-looping audio two seconds after each play finishes.
 * Start, Update and both coroutines share isVolumeStart as the "audio is running" flag. Enable and
 * Disable show the manual start and finish messages through events.
 */
using System.Collections.Generic;
using Vuforia;
using UnityEngine;
using ArLib;

public class PlayTheGif : MonoBehaviour
{
    const float INTENSITY_LIGHT = 0.8f;
    public bool isVolumeStart;
    public bool isBara;

    AudioSource audio;

    public GameEvents events;

    public GameObject ObgectRender;

	// Use this for initialization
	void Awake ()
    {   
        audio = GetComponentInChildren<AudioSource>();
    }

    void Start()
    {
        MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
        
        if (isVolumeStart)
            audio.Play();
        StartCoroutine(EnableMeshGif());

	}

    // Update is called once per frame
    void Update()
    {
        if (!audio.isPlaying && isVolumeStart && audio.loop == false)
        {
            // Clearing the flag first stops Update from starting a new LoopAudio coroutine on
            // every frame of the two-second wait.
            isVolumeStart = false;
            StartCoroutine(LoopAudio());
        }
    }

    System.Collections.IEnumerator LoopAudio()
    {
        yield return new WaitForSeconds(2);
        audio.Play();
        isVolumeStart = true;
    }

    System.Collections.IEnumerator EnableMeshGif()
    {
        // Checks once per frame until ObgectRender is active; the delay that follows is 0.1 s when
        // isBara is set and 1.6 s otherwise.
        while (!ObgectRender.activeSelf) {
            yield return null;
        }
        //stop until ready
        if (isBara)
        {
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            yield return new WaitForSeconds(1.6f);
        }
        GetComponentInChildren<MeshRenderer>().enabled = true;

        // This is skipped when Start already played the audio because isVolumeStart was set.
        if (!isVolumeStart)
        {
            audio.Play();
            isVolumeStart = true;
        }
    }

    public void Enable()
    {
        VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 1);
        Debug.Log("Run Enable");
        events.ShowMessage(null, null, events.ManualStartButton);
        if (AppManager.BorderImage != null)
            AppManager.BorderImage.SetActive(false);
    }

    public void Disable()
    {
        Debug.Log("Run Disable");
        events.ShowMessage(null, null, events.ManualFinishButton);
    }

}
