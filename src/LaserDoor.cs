/*
 * Moves a set of door panels between open and closed positions whenever any subscribed
 * SecurityRoom publishes its trigger. Each trigger picks the opposite of the current state,
 * cancels running tweens and tweens every panel toward its entry in openState or closedState. When
 * the first panel's tween ends, UpdateState snaps all panels, toggles the collider, plays a sound
 * and updates isOpen. OnDoorOpenComplete fires after an opening, or after any transition when
 * there are no hack triggers. openState and closedState are indexed in step with doorPanels, so
 * each needs at least as many entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LaserDoor : MonoBehaviour {
    public SecurityRoom[] hackTriggers;
    public Vector3[] openState, closedState;
    public GameObject[] doorPanels;
    public BoxCollider2D doorCollider;
    public bool isOpen;
    private bool inTransition;
    public float duration = 0.75f;
    public event Action<LaserDoor> OnDoorOpenComplete;

	void Start () {
        // Subscription happens in Start, so a trigger published before Start does not reach this
        // door.
        Array.ForEach(hackTriggers, delegate (SecurityRoom trigger) {
            trigger.OnTriggerPublished += TriggerDoor;
        });
	}

    void OnHackCompleted(GameObject sender)
    {

    }

    /// <summary>
    /// Snapping every panel gives exact end positions whatever the tween left. The collider blocks
    /// only while closed, and the sound depends on the name of the collider's parent; any other
    /// parent name plays no sound.
    /// </summary>
    void UpdateState(bool newIsOpen) {
        var newState = (newIsOpen == false) ? closedState : openState;
        for (var i = 0; i < doorPanels.Length; i++) {
            doorPanels[i].transform.position = newState[i];
        }
        if (doorCollider != null) {
            doorCollider.enabled = !newIsOpen;
            if (doorCollider.transform.parent.name == "LaserDoor")
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_disable_laser", false, false, 1f);
            }
            else if ((doorCollider.transform.parent.name == "UpperDoorCollider"))
            {
                SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_door_open", false, false, 1f);
            }
        }
        isOpen = newIsOpen;
    }

    List<GoTween> tweens = new List<GoTween>();

    void TransitionState(bool newIsOpen) {
        // Destroying the old tweens first stops an earlier transition from finishing later and
        // overwriting the new target.
        foreach (var tween in tweens) {
            tween.destroy();
        }
        tweens.Clear();

        var newState = (newIsOpen == false) ? closedState : openState;
        for (var i = 0; i < doorPanels.Length; i++) {
            var tween = Go.to(doorPanels[i].transform, duration, new GoTweenConfig().position(newState[i], false));
            tweens.Add(tween);
            // Only the first panel's tween gets the handler, so the completion work runs once per
            // transition; all panels share the same duration.
            if (i == 0) {
                tween.setOnCompleteHandler(delegate (AbstractGoTween t) {
                    UpdateState(newIsOpen);
                    if (isOpen || hackTriggers.Length <= 0)
                        DoorOpenComplete();
                });
            }
        }
    }

    public void TriggerDoor(GameObject sender) {
        // isOpen changes only when a transition completes, so a second trigger during a transition
        // restarts the same target.
        var newIsOpen = isOpen != true;
        TransitionState(newIsOpen);
    }

    void DoorOpenComplete() {
        if (OnDoorOpenComplete != null)
            OnDoorOpenComplete.Invoke(this);
    }

    void Close() {
        TransitionState(false);
    }
}
