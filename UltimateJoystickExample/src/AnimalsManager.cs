/*
 * Holds the shared state for the animal mini-game: the hour boundaries of the day periods, two
 * audio sources with their clips, four action buttons and the objects tagged "Player". Characters
 * call GetStatTimeValue to map the hour to a period index, and read the buttons once
 * OnButtonsFound has looked them up. GetFailureState waits half a second and plays the failure
 * reaction on each remaining player. If none remain, it stops audio, restores single-target
 * tracking, unloads asset bundles and destroys the shooting panel.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuforia;

public class AnimalsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it is null until this component has woken, and it points at the last
    /// instance to wake.
    /// </summary>
    public static AnimalsManager Instance { get; set; }

    public AudioClip[] audioClips;
    public AudioSource Audio;
    [HideInInspector]
    public GameObject[] playerAll;

    public int[] DayStats { get; set; }

    public int NowHour
    {
        get { return nowHour; }
        set { nowHour = value; }
    }

    public AudioSource AudioState
    {
        get { return audioSource; }
        set { audioSource = value; }
    }

    public Button Butt
    {
        get { return butt; }
        set { butt = value; }
    }

    public Button ButtSec
    {
        get { return buttSec; }
        set { buttSec = value; }
    }

    public Button ButtThird
    {
        get { return buttThird; }
        set { buttThird = value; }
    }

    public Button ButtFourth
    {
        get { return buttFourth; }
        set { buttFourth = value; }
    }

    private Button butt;
    private Button buttSec;
    private Button buttThird;
    private Button buttFourth;

    /// <summary>
    /// The AudioSource on this object, exposed as AudioState for period and action clips; Audio is
    /// a separate public source.
    /// </summary>
    private AudioSource audioSource;
    private valrito_18_3st valrito;

    private int nowHour;

    private const int MORNING = 8;
    private const int SCHOOL = 9;
    private const int SLEEPDINING = 15;
    private const int HOMEWORK = 17;
    private const int EVENING = 19;
    private const int SLEEP = 21;

    private void Awake()
    {
        Instance = this;
        LoadLocal();

        audioSource = GetComponent<AudioSource>();    
        playerAll = GameObject.FindGameObjectsWithTag("Player");
    }

    private void Update()
    {
        if (playerAll == null || playerAll.Length == 0)
        {
            audioSource.Stop();
        }
    }

    private void LoadLocal()
    {
        // Sized one less than the number of StatTime names, and six slots are written below, so
        // StatTime needs at least seven names.
        DayStats = new int[Enum.GetNames(typeof(StatTime)).Length - 1];
        DayStats[0] = MORNING;
        DayStats[1] = SCHOOL;
        DayStats[2] = SLEEPDINING;
        DayStats[3] = HOMEWORK;
        DayStats[4] = EVENING;
        DayStats[5] = SLEEP;
    }

    /// <summary>
    /// Walks consecutive boundaries and returns the period whose range holds the current hour. With
    /// the six boundaries 8, 9, 15, 17, 19 and 21, hour 16 fails the tests at i = 1 and i = 2, then
    /// lies between 15 and 17 at i = 3 and returns 2. Hour 21 matches DayStats[5] and returns 5.
    /// </summary>
    public int GetStatTimeValue()
    {
        nowHour = int.Parse(System.DateTime.Now.ToString("HH"));
        int firstStat = DayStats[0];
        int lastStat = DayStats[DayStats.Length - 1];

        for (int i = 1; i < DayStats.Length; i++)
        {
            // Hours before the first boundary or after the last, such as 3 or 22, return the last
            // period.
            if (firstStat > nowHour || nowHour > lastStat)
            {
                return DayStats.Length - 1;
            }

            if (nowHour == firstStat || (nowHour > firstStat && nowHour < DayStats[i]))
            {
                return i - 1;
            }

            if (nowHour == DayStats[i])
            {
                return i;
            }

            firstStat = DayStats[i];
        }

        Debug.Log("Stat has no return value, code it in the GetStatValue function");
        return -1;
    }

    public void GetFailureState()
    {
        if (playerAll == null || playerAll.Length < 1)
        {
            return;
        }
        
        StartCoroutine(OnFailuer());
    }

    IEnumerator OnFailuer()
    {
        yield return new WaitForSeconds(0.5f);

        // Searched again after the delay, so objects untagged in the meantime are left out.
        playerAll = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in playerAll)
        {
            valrito = player.GetComponentInChildren<valrito_18_3st>();
            valrito.OnFailure();
        }

        OnDisableAudio();
        OnGameAnimalsEnd();
    }
    public void OnButtonsFound()
    {
        if (Butt == null)
        {
            Butt = GameObject.Find("ButtonMaster").GetComponent<Button>();
            ButtSec = GameObject.Find("ButtonSecond").GetComponent<Button>();
            ButtThird = GameObject.Find("ButtonThird").GetComponent<Button>();
            ButtFourth = GameObject.Find("ButtonFourth").GetComponent<Button>();
        }
    }

    private void OnDisableAudio()
    {
        if (playerAll.Length < 1)
        {
            audioSource.Stop();
            Audio.Stop();
        }
    }

    private void OnGameAnimalsEnd()
    {
        if (playerAll.Length < 1)
        {
            // Returns Vuforia to tracking one image target at a time.
            VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 1);
            MiniGameLoaderHelper[] loaders = FindObjectsOfType<MiniGameLoaderHelper>();
            foreach (MiniGameLoaderHelper loader in loaders)
            {
                if (loader.AssetBundle != null)
                {
                    // Unload(true) also destroys every asset already loaded from the bundle.
                    loader.AssetBundle.Unload(true);
                }
            }
            AnimalsManager.Instance.playerAll = null;
            GameObject panel = GameObject.FindGameObjectWithTag("ShootUI");
            Destroy(panel);
        }
    }
}
