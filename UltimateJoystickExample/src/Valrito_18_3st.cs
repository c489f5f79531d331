/*
 * Drives one animal character whose animation, clip and scene light follow the day period from
 * AnimalsManager.GetStatTimeValue. The four manager buttons, wired in Enable, trigger jump, walk,
 * run or somersault; during a sleep period any of them plays the success reaction instead. Each
 * action raises a per-Stat counter and starts ChangesState, which after ten seconds returns to the
 * period's state only if no newer action came. Update re-reads the period when the hour changes
 * and moves the CharacterController under gravity for jumps.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Vuforia;
using UnityEngine.UI;
using ArLib;

public class valrito_18_3st : MonoBehaviour
{
    public GameEvents events;

    /// <summary>
    /// One counter per Stat value, indexed by (int)Stat; all are reset to zero when a pending
    /// ChangesState reverts.
    /// </summary>
    public int[] AnimalsStat { get; set; }

    private Animator animator;

    private CharacterController controller;
    private float verticalVelocity;

    /// <summary>
    /// The current period index, or StatTime.Reaction while a success or failure plays. Reaction
    /// makes the sleep checks fail, so the next click performs its action.
    /// </summary>
    private int statTimetValue;
    /// <summary>
    /// The last animation chosen, as a Stat value; ChangesState compares it to tell whether its
    /// action is still the latest.
    /// </summary>
    private int statValue;
    private int furtherHour;

    private bool isJump;

    /// <summary>
    /// In units per second; against a gravity of 1200 per second squared, the character rises for
    /// about 550 / 1200 ≈ 0.46 s.
    /// </summary>
    private float jumpForce = 550f;
    private float gravity = 1200f;

    private const float INTENSITY_LIGHT = 0.8f;
    private const float INTENSITY_NIGHT = 0f;
    private const float TIME_STOP_STATE = 10f;

    private void Start()
    {
        controller = GetComponent<CharacterController>();
        MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
        animator = GetComponent<Animator>();
        AnimalsStat = new int[Enum.GetNames(typeof(Stat)).Length];

        for (int i = 0; i < AnimalsStat.Length; i++)
        {
            AnimalsStat[i] = 0;
        }
        
        // Start sets the initial state. GetStatTimeValue also stores the current hour in NowHour,
        // so Update reacts only at the next hour change.
        statTimetValue = AnimalsManager.Instance.GetStatTimeValue();
        StateTime(statTimetValue);
    }

    private void Update()
    {
        furtherHour = int.Parse(DateTime.Now.ToString("HH"));

        // For example, when 14:59 turns to 15:00 the hour differs, so the period is recomputed and
        // NowHour becomes 15.
        if (AnimalsManager.Instance.NowHour != furtherHour)
        {
            statTimetValue = AnimalsManager.Instance.GetStatTimeValue();
            StateTime(statTimetValue);
            AnimalsManager.Instance.NowHour = furtherHour;
        }

        Vector3 moveVectorJump = Vector3.zero;
        bool isGroundedJump = IsGrounded();
        animator.SetBool("Grounded", isGroundedJump);

        // Gravity is applied only in the air; being grounded clears isJump so the next jump is
        // allowed.
        if (isGroundedJump == false)
        {
            verticalVelocity -= gravity * Time.deltaTime;
        }
        else
        {
            isJump = false;
        }

        moveVectorJump.y = verticalVelocity;
        controller.Move(moveVectorJump * Time.deltaTime);
    }

    public void OnWalkClick()
    {
        if (statTimetValue == (int)StatTime.Sleep || statTimetValue == (int)StatTime.SleepDining)
        {
            OnSuccess();
            return;
        }

        animator.SetTrigger("Walk");
        statValue = (int)Stat.Walk;

        // The clip indices used are 0 to 5 for periods, 6 success, 7 walk, 8 run, 9 somersault, 10
        // jump and 11 failure, so audioClips needs at least twelve entries.
        PlayClip(AnimalsManager.Instance.audioClips[7]);
        AnimalsStat[(int)Stat.Walk]++;
        StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Walk]));
    }

    public void OnRunClick()
    {
        if (statTimetValue == (int)StatTime.Sleep || statTimetValue == (int)StatTime.SleepDining)
        {
            OnSuccess();
            return;
        }

        animator.SetTrigger("Run");
        statValue = (int)Stat.Run;

        PlayClip(AnimalsManager.Instance.audioClips[8]);
        AnimalsStat[(int)Stat.Run]++;
        StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Run]));
    }

    public void OnSomersaultClick()
    {
        if (statTimetValue == (int)StatTime.Sleep || statTimetValue == (int)StatTime.SleepDining)
        {
            OnSuccess();
            return;
        }

        animator.SetTrigger("Somersault");
        statValue = (int)Stat.Somersault;

        PlayClip(AnimalsManager.Instance.audioClips[9]);
        // PlayClip turns looping on, so this line makes the clip play once.
        AnimalsManager.Instance.AudioState.loop = false;
        AnimalsStat[(int)Stat.Somersault]++;
        StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Somersault]));
    }

    public void OnJumpClick()
    {
        if (statTimetValue == (int)StatTime.Sleep || statTimetValue == (int)StatTime.SleepDining)
        {
            OnSuccess();
            return;
        }

        // isJump blocks another jump until IsGrounded reports ground.
        if (!isJump)
        {
            animator.SetTrigger("Jump");
            isJump = true;
            verticalVelocity = jumpForce;
            statValue = (int)Stat.Jump;

            PlayClip(AnimalsManager.Instance.audioClips[10]);
            AnimalsManager.Instance.AudioState.loop = false;
            AnimalsStat[(int)Stat.Jump]++;
            StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Jump]));
        }
    }

    private void OnSuccess()
    {
        statTimetValue = (int)StatTime.Reaction;
        animator.SetTrigger("Success");
        statValue = (int)Stat.Success;

        PlayClip(AnimalsManager.Instance.audioClips[6]);
        AnimalsManager.Instance.AudioState.loop = false;
        AnimalsStat[(int)Stat.Success]++;
        StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Success]));
    }

    public void OnFailure()
    {
        statTimetValue = (int)StatTime.Reaction;
        animator.SetTrigger("Failure");
        statValue = (int)Stat.Failure;

        PlayClip(AnimalsManager.Instance.audioClips[11]);
        AnimalsManager.Instance.AudioState.loop = false;
        AnimalsStat[(int)Stat.Failure]++;
        StartCoroutine(ChangesState(statValue, AnimalsStat[(int)Stat.Failure]));
    }

    IEnumerator ChangesState(int stat, int amount)
    {
        // The manager's Audio source is started for every action except failure.
        if (!AnimalsManager.Instance.Audio.isPlaying && stat != (int)Stat.Failure)
        {
            AnimalsManager.Instance.Audio.Play();
        }

        yield return new WaitForSeconds(TIME_STOP_STATE);

        // Reverts only if this action is still the latest. If walk is clicked at 0 s (count 1) and
        // again at 4 s (count 2), the first coroutine does nothing at 10 s and the second reverts
        // at 14 s.
        if (stat == statValue && amount == AnimalsStat[stat])
        {
            statTimetValue = AnimalsManager.Instance.GetStatTimeValue();
            StateTime(statTimetValue);
            for (int i = 0; i < AnimalsStat.Length; i++)
            {
                AnimalsStat[i] = 0;
            }
        }
    }

    public void Enable()
    {
        // Allows up to eight simultaneous image targets; AnimalsManager sets this back to one when
        // no players remain.
        VuforiaUnity.SetHint(VuforiaUnity.VuforiaHint.HINT_MAX_SIMULTANEOUS_IMAGE_TARGETS, 8);        

        Debug.Log("Run Enable");
        events.ShowMessage(null, null, events.ManualStartButton);

        // AnimalsManager.OnButtonsFound has to run before this, because the buttons are read from
        // it.
        AnimalsManager.Instance.Butt.onClick.AddListener(OnJumpClick);
        AnimalsManager.Instance.ButtSec.onClick.AddListener(OnWalkClick);
        AnimalsManager.Instance.ButtThird.onClick.AddListener(OnRunClick);
        AnimalsManager.Instance.ButtFourth.onClick.AddListener(OnSomersaultClick);

        AnimalsManager.Instance.playerAll = GameObject.FindGameObjectsWithTag("Player");

        if (AppManager.BorderImage != null)
        {
            AppManager.BorderImage.SetActive(false);
        }
    }

    public void Disable()
    {
        AnimalsManager.Instance.Butt.onClick.RemoveListener(OnJumpClick);
        AnimalsManager.Instance.ButtSec.onClick.RemoveListener(OnWalkClick);
        AnimalsManager.Instance.ButtThird.onClick.RemoveListener(OnRunClick);
        AnimalsManager.Instance.ButtFourth.onClick.RemoveListener(OnSomersaultClick);

        // The GameEvents object loses its tag, so AnimalsManager's delayed search for "Player"
        // objects no longer finds it if it carried that tag.
        if (gameObject != null && gameObject.GetComponentInParent<GameEvents>().gameObject != null)
        {
            gameObject.GetComponentInParent<GameEvents>().gameObject.tag = "Untagged";
        }

        // Plays the failure reaction on the remaining players half a second later.
        AnimalsManager.Instance.GetFailureState();
        Debug.Log("Run Disable");
        events.ShowMessage(null, null, events.ManualFinishButton);
    }

    /// <summary>
    /// Sets the animation, statValue, light and clip for a period index. A value that matches none
    /// of the cases only stops Audio.
    /// </summary>
    void StateTime(int stateValue)
    {
        if (AnimalsManager.Instance.Audio.isPlaying)
        {
            AnimalsManager.Instance.Audio.Stop();
        }

        switch (stateValue)
        {
            case (int)StatTime.Morning:
                animator.SetTrigger("Idle");
                statValue = (int)Stat.Idle;

                MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;

                PlayClip(AnimalsManager.Instance.audioClips[0]);
                Debug.Log("Morning");
                break;
            case (int)StatTime.SchoolLessons:
                animator.SetTrigger("Talk");
                statValue = (int)Stat.Talk;

                MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
                
                PlayClip(AnimalsManager.Instance.audioClips[1]);
                Debug.Log("SchoolLessons");
                break;
            case (int)StatTime.SleepDining:
                animator.SetTrigger("Sleep");
                statValue = (int)Stat.Sleep;

                MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;
                
                PlayClip(AnimalsManager.Instance.audioClips[2]);
                Debug.Log("SleepDining");
                break;
            case (int)StatTime.Homework:
                animator.SetTrigger("Talk");
                statValue = (int)Stat.Talk;

                MarkerManager.Instance.LightDay.intensity = INTENSITY_LIGHT;

                PlayClip(AnimalsManager.Instance.audioClips[3]);
                Debug.Log("Homework");
                break;
            case (int)StatTime.Evening:
                animator.SetTrigger("Idle2");
                statValue = (int)Stat.Idle2;
                
                MarkerManager.Instance.LightDay.intensity = INTENSITY_NIGHT;

                PlayClip(AnimalsManager.Instance.audioClips[4]);
                Debug.Log("Evening");
                break;
            case (int)StatTime.Sleep:
                animator.SetTrigger("Sleep");
                statValue = (int)Stat.Sleep;

                MarkerManager.Instance.LightDay.intensity = INTENSITY_NIGHT;
                
                PlayClip(AnimalsManager.Instance.audioClips[5]);
                Debug.Log("Sleep");
                break;
        }
    }

    /// <summary>
    /// Every character uses the manager's AudioState, so starting a clip here stops whatever
    /// another call was playing.
    /// </summary>
    private void PlayClip(AudioClip audioClip)
    {
        AnimalsManager.Instance.AudioState.Stop();
        AnimalsManager.Instance.AudioState.loop = true;
        AnimalsManager.Instance.AudioState.clip = audioClip;
        AnimalsManager.Instance.AudioState.Play();
    }

    /// <summary>
    /// Casts 0.3 units down from the bottom centre of the controller's bounds; DrawRay draws a
    /// one-unit debug line that lasts one second.
    /// </summary>
    private bool IsGrounded()
    {
        Ray ray = new Ray(new Vector3(controller.bounds.center.x,
                                      controller.bounds.center.y - controller.bounds.extents.y,
                                      controller.bounds.center.z), Vector3.down);
        Debug.DrawRay(ray.origin, ray.direction, Color.cyan, 1f);

        return Physics.Raycast(ray, 0.3f);
    }
}
