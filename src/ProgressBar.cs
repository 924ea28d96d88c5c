/*
 * Animates a sprite progress bar through three timed phases, chosen by the Reset methods. The
 * first phase fills the bar and is tracked by the inAlertProgressMode flag. The second drains it
 * and is tracked by inAwareProgressMode. The third is a blinking search phase. When a phase's
 * timer runs out, TriggerEvent notifies OnEventTriggered subscribers and destroys the bar's
 * GameObject. Update advances the timers only while the level's time manager is not paused,
 * writing the fraction into the material's "_Cutoff" float. The pause and resume handlers are
 * subscribed only while the component is enabled; in search mode they freeze or restart the blink
 * animation.
 */
using UnityEngine;
using System;

public class ProgressBar : MonoBehaviour
{
    public SpriteRenderer progressBar;
    public SpriteRenderer fillBarBg;

    /// <summary>
    /// The fill phase is active from the start, beginning at 0.01, so the bar fills without any
    /// Reset call.
    /// </summary>
    private bool inAlertProgressMode = true;
    private float alertTime = 0.01f;

    private bool inAwareProgressMode;
    private bool inSearchProgressMode;

    public Sprite FillBar;
    public Sprite FillBarFlip;
    public Animator blinkModeAnimator;

    [HideInInspector]
    public float totalTime = 2f;

    private float awareTime;
    private float searchTime;
    private TimeManager timeManager;
    public event Action<GameObject> OnEventTriggered;

    void Awake()
    {
        // LevelManager must exist before this Awake runs. OnEnable, which runs after Awake, relies
        // on timeManager being set here.
        timeManager = LevelManager.Instance.timeManager;
        awareTime = totalTime;
    }

    private void OnEnable()
    {
        timeManager.OnPause += HandlePause;
        timeManager.OnResume += HandleResume;
    }

    private void OnDisable()
    {
        timeManager.OnPause -= HandlePause;
        timeManager.OnResume -= HandleResume;
    }

    void HandlePause()
    {
        if (inSearchProgressMode)
        {
            fillBarBg.enabled = true;
            blinkModeAnimator.enabled = false;
        }
    }

    void HandleResume()
    {
        if (inSearchProgressMode)
        {
            if (!blinkModeAnimator.enabled)
            {
                blinkModeAnimator.enabled = true;
            }
        }
    }


    private void Update()
    {
        if (LevelManager.Instance.timeManager.IsPaused)
        {
            return;
        }
        if (inAlertProgressMode)
        {
            // The cutoff rises from 0 to 1; with totalTime 2 the fill takes about 2 s of unpaused
            // time.
            if (alertTime <= (totalTime))
            {
                progressBar.material.SetFloat("_Cutoff", alertTime / totalTime);
                alertTime += Time.deltaTime;
            }
            else
            {
                TriggerEvent();
            }
        }
        if (inAwareProgressMode)
        {
            // The drain runs from totalTime down to 0.01, then fires the event.
            if (awareTime >= 0.01f)
            {
                progressBar.material.SetFloat("_Cutoff", awareTime / totalTime);
                awareTime -= Time.deltaTime;
            }
            else
            {
                TriggerEvent();
            }
        }

        if (inSearchProgressMode)
        {
            // Search mode shows no fill value and fires once searchTime passes totalTime, about 2
            // s at the default.
            if (searchTime > totalTime)
            {
                TriggerEvent();
            }
            searchTime += Time.deltaTime;
        }
    }

    public void ResetToAwareMode(bool enemyReversed)
    {
        progressBar.enabled = true;
        blinkModeAnimator.enabled = false;

        if (enemyReversed)
        {
            progressBar.sprite = FillBarFlip;
        }
        else
        {
            progressBar.sprite = FillBar;
        }
        // This restarts the fill phase from 0 but leaves the drain and search flags as they were.
        inAlertProgressMode = true;
        alertTime = 0f;
    }

    public void ResetToAlertMode(bool enemyReversed)
    {

        progressBar.enabled = true;

        blinkModeAnimator.enabled = false;
        if (enemyReversed)
        {
            progressBar.sprite = FillBarFlip;
        }
        else
        {
            progressBar.sprite = FillBar;
        }
        inAlertProgressMode = false;
        inAwareProgressMode = true;
        awareTime = totalTime;
    }

    public void ResetToSearchMode(bool enemyReversed)
    {
        // The bar sprite is hidden here; the blink animator carries the visuals in search mode.
        blinkModeAnimator.enabled = true;
        progressBar.enabled = false;
        if (enemyReversed)
        {
            progressBar.sprite = FillBarFlip;
        }
        else
        {
            progressBar.sprite = FillBar;
        }
        inAlertProgressMode = false;
        inAwareProgressMode = false;
        inSearchProgressMode = true;
        searchTime = 0f;
    }


    public void ResetAllModes()
    {
        inAlertProgressMode = false;
        inAwareProgressMode = false;
        inSearchProgressMode = false;
        blinkModeAnimator.enabled = false;
    }

    private void TriggerEvent()
    {
        // Subscribers run before the flags are reset and the object is destroyed.
        if (OnEventTriggered != null)
        {
            OnEventTriggered(gameObject);
        }
        // Destroy is deferred to the end of the frame. Clearing the flags first stops the later
        // blocks of the same Update from firing the event again.
        ResetAllModes();
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
