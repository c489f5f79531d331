/*
 * Plays a video and a looping audio track on a tracked target. Start points the child VideoPlayer
 * at an .mp4 in persistent storage named after the parent object and plays it. Once preparation
 * completes, Play shows the video mesh and starts the audio; an error instead hides both and shows
 * the internet popup. Update watches isVolumeStart and replays the audio two seconds after it
 * stops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using Vuforia;
using ArLib;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayTheVideo : MonoBehaviour
{
    /// <summary>
    /// When set in the Inspector, the audio starts in Start before the video is ready.
    /// </summary>
    public bool isVolumeStart;
    public GameEvents events;

    private AudioSource audioSource;
    private VideoPlayer vp;
    private const float INTENSITY_LIGHT = 0.8f;
  
    private void Awake()
    {        
        audioSource = GetComponentInChildren<AudioSource>();
        vp = GetComponentInChildren<VideoPlayer>();
    }

    private void Start()
    {
        MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
        // A parent named Cover gives persistentDataPath + "/Cover.mp4".
        string videoPath = Application.persistentDataPath + "/" + gameObject.transform.parent.name + ".mp4";
        vp.url = videoPath;

        vp.errorReceived += Vp_errorReceived;
        vp.started += Vp_started;

        if (isVolumeStart)
        {          
            audioSource.Play();
        }

        // Subscribed before vp.Play so that the completed preparation reaches Play.
        vp.prepareCompleted += Vp_prepareCompleted;
        vp.Play();
    }

    private void Vp_prepareCompleted(VideoPlayer source)
    {
        Play();
    }

    private void Vp_started(VideoPlayer source)
    {
        if (AppManager.LoaderImage != null)
        {
            AppManager.LoaderImage.SetActive(true);
        }
    }

    private void Vp_errorReceived(VideoPlayer source, string message)
    {
        if (AppManager.LoaderImage != null)
        {
            AppManager.LoaderImage.SetActive(false);
        }

        GetComponentInChildren<MeshRenderer>().enabled = false;
        audioSource.Stop();
        // Cleared so that Update does not restart the audio loop.
        isVolumeStart = false;
        PopupManager.Instance.OnClick(TypeMessage.Internet);
        Debug.Log("Internet or " + message);
    }

    private void Update()
    {
        if (!audioSource.isPlaying && isVolumeStart)
        {
            // Cleared before the wait, so later frames do not start more coroutines while the two
            // seconds run.
            isVolumeStart = false;
            StartCoroutine(LoopAudio());
        }
    }

    IEnumerator LoopAudio()
    {
        yield return new WaitForSeconds(2f);
        audioSource.Play();
        isVolumeStart = true;
    }

    IEnumerator EnableMeshVideo()
    {
        yield return new WaitForSeconds(1f);
        GetComponentInChildren<MeshRenderer>().enabled = true;

        if (!isVolumeStart)
        {
            audioSource.Play();

            isVolumeStart = true;
        }
    }

    public void Enable()
    {
        VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 1);
        Debug.Log("Run Enable");

        events.ShowMessage(null,null, events.ManualStartButton);

        if (AppManager.BorderImage != null)
        {
            AppManager.BorderImage.SetActive(false);
        }
    }
    public void Disable()
    {
        Debug.Log("Run Disable");
        events.ShowMessage(null, null, events.ManualFinishButton);
    }

    public void Play()
    {
        if (AppManager.LoaderImage != null)
        {
            AppManager.LoaderImage.SetActive(false);
        }

        GetComponentInChildren<MeshRenderer>().enabled = true;
        audioSource.Play();

        // Setting the flag lets Update replay the audio each time it ends.
        if (!isVolumeStart)
        {
            isVolumeStart = true;
        }
    }

    public void ErrorMessage()
    {
        if (AppManager.LoaderImage != null)
        {
            AppManager.LoaderImage.SetActive(false);
        }

        PopupManager.Instance.OnClick(TypeMessage.Internet);
        Debug.Log("Internet");
    }
}
