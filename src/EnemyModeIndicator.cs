/*
 * Drives an enemy's status bar through three timed modes, and when a mode's timer runs out it
 * raises OnEventTriggered with its own GameObject and then destroys itself. Update advances
 * whichever mode flags are set. Alert mode fills the green bar up, aware mode drains it, and
 * search mode just counts time while an animator blinks the bar. The ResetTo methods switch
 * sprites, flags and timers between modes. The shared TimeManager's pause and resume events stop
 * and restart the blink animation.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemyModeIndicator : MonoBehaviour {

    public event Action<GameObject> OnEventTriggered;

    //----Progress Box Variables:-----
    public SpriteRenderer RedBar;
    public SpriteRenderer GreenBar;
    public Sprite RedFillBar;
    public Sprite GreenFillBar;
    public Animator blinkModeAnimator;
    public GameObject QuestionMark;
    public GameObject ExclamtionMark;
    /// <summary>
    /// The mode flags are not exclusive: Update checks each one in turn, so more than one can
    /// advance in the same frame.
    /// </summary>
    private bool inAlertProgressMode = true;
    private bool inAwareProgressMode;
    private bool inSearchProgressMode;
    private float alertTime = 0.01f;
    private float awareTime;
    private float searchTime;
    [HideInInspector]
    public float totalTime = 2f;
    private TimeManager timeManager;

    void Awake()
    {
        // OnEnable subscribes through this cached reference, and Unity runs Awake before the first
        // OnEnable.
        timeManager = LevelManager.Instance.timeManager;
        awareTime = totalTime;
        GreenBar.material.SetFloat("_Fill", 0f);
        RedBar.material.SetFloat("_Fill", 1f);
    }

    void OnEnable()
    {
        timeManager.OnPause += HandlePause;
        timeManager.OnResume += HandleResume;
    }

    void OnDisable()
    {
        timeManager.OnPause -= HandlePause;
        timeManager.OnResume -= HandleResume;
    }

    /// <summary>
    /// While paused, the blink animator is stopped and the green bar is forced visible.
    /// </summary>
    void HandlePause()
    {
        if (inSearchProgressMode)
        {
            GreenBar.enabled = true;
            blinkModeAnimator.enabled = false;
        }
    }

    void HandleResume()
    {
        if (inSearchProgressMode)
        {
            blinkModeAnimator.enabled = true;
        }
    }

    void Update()
    {
        // Nothing runs while paused, so every mode timer freezes.
        if (!LevelManager.Instance.timeManager.IsPaused)
        {
            if (inAlertProgressMode)
            {
                if (alertTime <= totalTime)
                {
                    // With totalTime 2 and alertTime 1, the fill is 0.5.
                    GreenBar.material.SetFloat("_Fill", alertTime / totalTime);
                    alertTime += Time.deltaTime;
                }
                else
                {
                    ExclamtionMark.SetActive(true);
                    // The half-second delay keeps the exclamation mark on screen before the event
                    // fires and the object is destroyed.
                    Invoke("TriggerEvent", 0.5f);
                }
            }

            if (inAwareProgressMode)
            {
                if (awareTime >= 0.01f)
                {
                    // The bar drains here: with totalTime 2 and awareTime 1.5, the fill is 0.75.
                    GreenBar.material.SetFloat("_Fill", awareTime / totalTime);
                    awareTime -= Time.deltaTime;
                }
                else
                {
                    ExclamtionMark.SetActive(true);
                    Invoke("TriggerEvent", 0.5f);
                }
            }

            if (inSearchProgressMode)
            {
                // Search mode sets no fill and fires with no delay once searchTime passes
                // totalTime.
                if (searchTime > totalTime)
                {
                    TriggerEvent();
                }
                searchTime += Time.deltaTime;
            }
        }

    }

    /// <summary>
    /// Restarts the alert fill from zero and sets only the alert flag, so the other mode flags keep
    /// their values.
    /// </summary>
    public void ResetToAwareMode(bool enemyReversed)
    {
        RedBar.enabled = true;
        RedBar.sprite = RedFillBar;
        GreenBar.sprite = GreenFillBar;
        QuestionMark.SetActive(false);
        blinkModeAnimator.enabled = false;

        //Reset alert Timer
        inAlertProgressMode = true;
        alertTime = 0f;
    }

    public void ResetToAlertMode(bool enemyReversed)
    {
        RedBar.enabled = true;
        GreenBar.enabled = true;
        QuestionMark.SetActive(false);
        // The sprites are swapped, so the bar that drains in aware mode shows the red fill sprite.
        // Its fill is set to 0 here, but on the next unpaused frame Update sets it to awareTime /
        // totalTime, which is 1.
        RedBar.sprite = GreenFillBar;
        GreenBar.sprite = RedFillBar;
        GreenBar.material.SetFloat("_Fill", 0f);
        RedBar.material.SetFloat("_Fill", 1f);
        blinkModeAnimator.enabled = false;

        //Reset Aware Timer
        inAlertProgressMode = false;
        inAwareProgressMode = true;
        awareTime = totalTime;
    }

    public void ResetToSearchMode(bool enemyReversed)
    {
        blinkModeAnimator.enabled = true;
        RedBar.sprite = RedFillBar;
        GreenBar.sprite = GreenFillBar;
        GreenBar.material.SetFloat("_Fill", 0f);
        RedBar.material.SetFloat("_Fill", 1f);
        // Only the green bar stays visible, and blinkModeAnimator animates it.
        RedBar.enabled = false;

        QuestionMark.SetActive(true);
        ExclamtionMark.SetActive(false);

        inAlertProgressMode = false;
        inAwareProgressMode = false;
        inSearchProgressMode = true;
        searchTime = 0f;

    }

    public void ResetAllModes()
    {
        //Reset progress modes
        inAlertProgressMode = false;
        inAwareProgressMode = false;
        inSearchProgressMode = false;
        blinkModeAnimator.enabled = false;
        ExclamtionMark.SetActive(false);
        QuestionMark.SetActive(false);

    }

    public void HideProgressBar(bool status)
    {
        // Passing true deactivates the object, which runs OnDisable and unsubscribes from the
        // pause events.
        gameObject.SetActive(!status);
    }

    /// <summary>
    /// Listeners get this object before the modes are cleared, and Destroy removes it at the end of
    /// the frame.
    /// </summary>
    void TriggerEvent()
    {
        if (OnEventTriggered != null)
            OnEventTriggered(this.gameObject);
        //After trigger of event, reset all modes
        ResetAllModes();
        //Destroy progress box
        if(this.gameObject != null)
        Destroy(this.gameObject);

    }
}
