/*
 * Drives a floating joystick from InputController.OnMoving events: a touch start moves the control
 * to the touch point, dragging places the knob within a 100-unit radius, and release recenters and
 * fades it. Pause, tutorial, replay and trajectory-drawing states suppress or reset it. Knob
 * position is read from Input.mousePosition, while the event's moveDirection and delta give
 * direction and whether the finger moved.
 */
using UnityEngine;
using UnityEngine.UI;

public class Joystick : MonoBehaviour
{
    public CanvasGroup canvasGroup;
    public RectTransform knob;
    RectTransform knobParentRect;
    RectTransform rectTransform;
	float startTime;
    /// <summary>
    /// Set after the drag stays beyond the 100-unit radius for over 0.5 s; cleared by
    /// resetKnobValues or a new touch.
    /// </summary>
    bool allowOutOfLimmit;
    Vector2 dest;
    public bool IsVisible;
    public bool isTrajectoryDrawing;

    float lastOutLimitDirection;
    float lastOutX;
    TutorialController tutorialController;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        knobParentRect = knob.transform.parent.GetComponent<RectTransform>();
    }

    void Start()
    {
        tutorialController = LevelManager.Instance.tutorialController;
    }

    private void OnEnable()
    {
        InputController.OnMoving += OnMoving;
    }

    private void OnDisable()
    {
        InputController.OnMoving -= OnMoving;
    }

    private void OnMoving(Vector2 moveDirection, TouchState touchState, Vector2 deltaPos, JoyStickDirection dir)
    {
        if (isTrajectoryDrawing || GameManager.Instance.replayManager.playReplay)
        {
            return;
        }

        // When paused or in a tutorial, input is ignored unless the tutorial allows the joystick,
        // in which case the next block dismisses it and resets state first.
        if ((LevelManager.Instance.timeManager.IsPaused || tutorialController.isTutorialShowing) && (!tutorialController.enableJoystickInTutorial))
        {
            setReleaseJoyStickAlpha();
            IsVisible = false;
            return;
        }
        if (tutorialController.isTutorialShowing && tutorialController.enableJoystickInTutorial)
        {
            tutorialController.DismissTutorialView();
            setReleaseJoyStickAlpha();
            allowOutOfLimmit = false;
            startTime = 0;
            IsVisible = false;
        }

        if (touchState == TouchState.Began)
        {
			if (!tutorialController.isTutorialShowing) {
				// In the Began phase moveDirection is a screen position; its viewport coordinates
				// (0 to 1) become both anchors, so the joystick centers under the touch.
				Vector2 newValue = Camera.main.ScreenToViewportPoint (moveDirection);
				rectTransform.anchorMin = newValue;
				rectTransform.anchorMax = newValue;
				knob.anchoredPosition = Vector2.zero;
				canvasGroup.alpha = 1;
				allowOutOfLimmit = false;
				startTime = 0;
				IsVisible = true;
			}
        }
        else if (touchState == TouchState.Touching)
        {

            moveKnob(moveDirection, deltaPos.normalized);
        }
        else if (touchState == TouchState.Ended)
        {
            knob.anchoredPosition = Vector2.zero;
            setReleaseJoyStickAlpha();
            IsVisible = false;
			startTime = 0;
            lastOutX = 0;
        }
    }

    void moveKnob(Vector2 moveDirection, Vector2 deltaPos)
    {
        if (deltaPos != Vector2.zero)
        {
            dest = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(knobParentRect, Input.mousePosition, Camera.main, out dest);
            float distance = dest.magnitude;
            if (!LevelManager.Instance.playerController.inRollState)
            {
								// Distance is from the knob parent's pivot; the first frame beyond
								// 100 starts the hold timer, and only a later frame beyond 101, at
								// least 0.5 s on, can set allowOutOfLimmit.
								if (distance > 100 && startTime == 0)
										startTime = Time.time;
                else if (distance > 101 && !allowOutOfLimmit && Time.time - startTime > 0.5f)
                {
                    bool test = false;
                    // Mathf.Sign(0) is 1, so with lastOutX 0 any nonzero dest.x passes (120 by the
                    // first branch, -120 by the second); otherwise dest.x must go further out on
                    // the same side, e.g. beyond 80 when lastOutX is 80.
                    if (Mathf.Sign(lastOutX) > 0 && dest.x > lastOutX)
                    {
                        test = true;
                    } else if(lastOutX == 0 || Mathf.Sign(lastOutX) < 0)
                    {
                        if (dest.x < lastOutX)
                        {
                            test = true;
                        }
                    }

                    if (test)
                    {
                        allowOutOfLimmit = true;
                        lastOutLimitDirection = Mathf.Sign(moveDirection.x);
                        lastOutX = dest.x;
                    }
                }
            }

            if (allowOutOfLimmit)
            {
                bool test = false;
                // Resets once the drag comes back inward past lastOutX while moveDirection.x
                // points toward center, e.g. lastOutX 130, dest.x 110, moveDirection.x negative.
                if (Mathf.Sign(lastOutX) > 0 && dest.x < lastOutX && moveDirection.x < 0)
                {
                    test = true;
                } else if (Mathf.Sign(lastOutX) < 0 && dest.x > lastOutX && moveDirection.x > 0)
                {
                    test = true;
                }

                if (test)
                {
                    resetKnobValues();
                }
            }
            setKnobPosition();
        }
        else
        {
            if (allowOutOfLimmit && !LevelManager.Instance.playerController.inRollState)
            {
                resetKnobValues();
            }
        }
    }

    void resetKnobValues()
    {
        allowOutOfLimmit = false;
        lastOutLimitDirection = 0;
        lastOutX = 0;
        setKnobPosition();

    }

    void setKnobPosition()
    {
		if (allowOutOfLimmit) {
			// Clamps to radius 100 keeping direction: dest (300, 400), magnitude 500, becomes (60,
			// 80).
			dest = Vector2.ClampMagnitude (dest, 100);
		} else {
			dest = Vector2.ClampMagnitude (dest, 100);
		}

        knob.anchoredPosition = dest;
    }

    void setReleaseJoyStickAlpha()
    {
        if (string.IsNullOrEmpty(GameManager.Instance.gameSessionHandler.currentLevel) == false && canvasGroup.alpha > 0)
        {
            // Leading 'L' characters are trimmed, so "L7" gives 7 and hides the joystick, while
            // "L3" leaves it at 0.25 alpha in a fixed bottom-left spot; a non-numeric remainder
            // makes int.Parse throw.
            int level = int.Parse(GameManager.Instance.gameSessionHandler.currentLevel.TrimStart('L'));
            if (level>4)
            {
                canvasGroup.alpha = 0;
            }
            else
            {
                canvasGroup.alpha = 0.25f;
                rectTransform.anchorMin = new Vector2(0.09f, 0.1f);
                rectTransform.anchorMax = new Vector2(0.09f, 0.1f);
            }
            knob.anchoredPosition = Vector2.zero;
        }
        else
        {
            canvasGroup.alpha = 0;
        }
    }
}
