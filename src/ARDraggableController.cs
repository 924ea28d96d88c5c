/*
 * Lets the player press on an object in the "AREffected" layer and drag a line from it. Releasing
 * over the hero's "HeroTouch" collider starts a loading bar, and when the bar's event fires, the
 * parent of the touched collider's object goes to the player controller's HackObject. Start
 * creates the line, a pulsing highlight, a hero marker and the bar from resources, and parents the
 * marker and bar to the player controller. Update runs the press, hold and release steps through
 * isObjectSelected and currentSelectedObject, and resetARDetection clears the selection.
 * ARTutoral, run as a coroutine, may add a tutorial marker that changes how the hero marker is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ARDraggableController : MonoBehaviour {
	private bool isSelected;
	private GameObject currentSelectedObject;
	private GameObject arHackedObject;
	private GameObject hackDetectedButtons;
    private GameObject heroDetected;
	private HealthBar bar;
	private LayerMask arLayerMask, heroLayer;
	private float dist;
	private int lineCount;
	private Vector3 touchPos, previousTouchPos;
	private LineRenderer arLine;
	private Vector3[] linePoints = new Vector3[2];
	private bool isObjectSelected;
	private Ray ray;
	private RaycastHit2D hit;
	private GameObject heilightCameraObject;

    void Start() {
        int arLayer = LayerMask.NameToLayer("AREffected");
        // A single-bit mask for the raycasts: if the layer index were 8, the mask would be 1 << 8
        // = 256.
        arLayerMask = 1 << arLayer;
        heroLayer= (1 << LayerMask.NameToLayer("HeroTouch"));
        arLine = ((GameObject) Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/ARLineObject"))).GetComponent<LineRenderer>();
        arHackedObject=(GameObject) Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HackImage"));
        arHackedObject.SetActive (false);

        heroDetected=(GameObject) Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HeroDetected"));
        heroDetected.SetActive(false);
        heroDetected.transform.SetParent(LevelManager.Instance.playerController.transform, false);
        heroDetected.transform.localPosition = new Vector3(0f, 3f, -1f);

        bar = ((GameObject) Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/TimeIndicatorBar"))).GetComponent<HealthBar>();
        bar.gameObject.SetActive (false);
        bar.transform.SetParent (LevelManager.Instance.playerController.transform,false);
        // loadingCompleted is the only route from the bar back to this component; OnDestroy
        // removes the subscription.
        bar.OnEventTriggered += loadingCompleted;

        // The highlight loops a one-second scale tween to 3.3 on x and y, which makes it pulse
        // while it is shown.
        iTween.ScaleTo(arHackedObject, iTween.Hash("x", 3.3f, "y", 3.3f, "time", 1, "loopType", iTween.LoopType.loop));

        arLine.sortingLayerName = "UI";
        arLine.SetWidth(0.75f, 0.25f);
        arLine.SetColors(Color.white, Color.white);
    }

    private void OnEnable() {
    }

    private void OnDisable() {
    }

    /// <summary>
    /// Puts the bar on the side of the hero away from the way they face: facing right gives local x
    /// -5, facing left gives +5, always 8 units up. The bar is given 2 as its loading time.
    /// </summary>
    void yesButtonAction (GameObject obj) {
        float playerDir;
        if (LevelManager.Instance.playerController.IsFacingRight)
            playerDir = -1f;
        else
            playerDir = 1f;

        bar.transform.localPosition = new Vector3(5f*playerDir, 8f, 0f);
        bar.ShowLoadingBar (2f);

        if(heilightCameraObject != null)
            heilightCameraObject.SetActive(false);
    }

    void noButtonAction (GameObject obj) {
        resetARDetection ();
    }

    /// <summary>
    /// Relies on currentSelectedObject still being set from the press, so a reset before the bar
    /// fires would pass null to HackObject.
    /// </summary>
    void loadingCompleted(GameObject obj) {
        bar.ResetBar ();

        //change agent state to hacked
        LevelManager.Instance.playerController.HackObject(currentSelectedObject);

        resetARDetection ();
    }

    /// <summary>
    /// Leaves isObjectSelected alone; Update's release branch clears that flag.
    /// </summary>
    void resetARDetection() {
        currentSelectedObject = null;
        arHackedObject.SetActive (false);
        heroDetected.SetActive(false);
        LevelManager.Instance.playerController.TurnIndicator.SetActive(false);
    }

    void Update() {
        if(Input.GetMouseButtonDown(0)) {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, arLayerMask);
            if(hit != null && hit.collider != null)  {
                selectARCamera();
                // The selection is the parent of the collider's object, and dist is its z distance
                // from the camera, used as the depth for ScreenToWorldPoint while dragging.
                currentSelectedObject = hit.collider.gameObject.transform.parent.gameObject;
                dist = currentSelectedObject.transform.position.z - Camera.main.transform.position.z;

                // Clears any old line before the start point is set to the selected object.
                resetLine();
                linePoints[0] = currentSelectedObject.transform.position;

                // With a tutorial marker present, the hero marker is shown white and the tutorial
                // marker is hidden during the drag.
                if(heilightCameraObject != null) {
                    heroDetected.SetActive(true);
                    heilightCameraObject.SetActive(false);
                    heroDetected.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                }
            }

        } else if(Input.GetMouseButton(0)) {

            // The drag only acts after selectARCamera found a hit and set isObjectSelected.
            if (isObjectSelected) {
                touchPos = new Vector3(Input.mousePosition.x, Input.mousePosition.y, dist);
                touchPos = Camera.main.ScreenToWorldPoint (touchPos);
                // previousTouchPos is overwritten every frame, so these thresholds compare
                // movement since the last frame. A 0.3-unit move updates the line end but skips
                // the hero check below, which needs more than 0.5.
                if((touchPos - previousTouchPos). magnitude > 0.2f) {
                    linePoints[1] = touchPos;
                    updateLine();
                }

                // Marker turns red over the hero; otherwise it goes white if a tutorial marker
                // exists, or is hidden.
                if((touchPos-previousTouchPos).magnitude > 0.5f) {
                    ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, heroLayer);
                    if(hit != null && hit.collider != null) {
                        heroDetected.SetActive(true);
                        heroDetected.GetComponent<SpriteRenderer>().color = new Color(1.0f, 0.0f, 0.0f, 1.0f);
                    }
                    else if(heilightCameraObject != null) {
                        heroDetected.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    }
                    else if(heilightCameraObject == null) {
                        heroDetected.SetActive(false);
                    }
                }

                previousTouchPos = touchPos;
            }

        } else if(Input.GetMouseButtonUp(0)) {
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            // A release with no selection raycasts again, so a tap that missed on press can still
            // show the highlight and set isObjectSelected, while currentSelectedObject stays null.
            if(!isObjectSelected && currentSelectedObject == null) {
                hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, arLayerMask);
                selectARCamera();

            } else  if(isObjectSelected && currentSelectedObject != null) {
                // Dropping on the hero starts the loading bar and keeps the selection until it
                // completes. Any other drop restores the tutorial marker and clears the selection.
                hit = Physics2D.GetRayIntersection(ray, Mathf.Infinity, heroLayer);
                if(hit != null && hit.collider != null) {
                    yesButtonAction(null);
                }
                else {
                    if(heilightCameraObject != null)
                        heilightCameraObject.SetActive(true);
                    resetARDetection();
                }

                isObjectSelected = false;
            }

            // The drag line is cleared on every release, whatever the outcome.
            resetLine ();
        }
    }

    /// <summary>
    /// Places the highlight at the parent's position plus the collider offset, flipped by the sign
    /// of the parent's x scale. For example, offset (1, 2) with parent scale x -2 gives a sign of
    /// -1, so the position moves by (-1, -2); y is flipped too.
    /// </summary>
    void selectARCamera() {
        if(hit != null && hit.collider != null) {
            isObjectSelected = true;
            arHackedObject.SetActive(true);

            Vector3 pos = hit.transform.parent.position;
            float lossyScale = Mathf.Sign(hit.transform.parent.localScale.x);
            pos.x = pos.x + (hit.collider.offset.x * lossyScale);
            pos.y = pos.y + hit.collider.offset.y*lossyScale;
            arHackedObject.transform.position = pos;
        }
    }

    void resetLine() {
        lineCount = 0;
        arLine.SetVertexCount(0);
    }

    /// <summary>
    /// lineCount is only ever 0 here, so both points are rewritten each time.
    /// </summary>
    void updateLine() {
        arLine.SetVertexCount (linePoints.Length);
        for (int i = lineCount; i < linePoints.Length; i++) {
            arLine.SetPosition(i, linePoints[i]);
        }
    }

    /// <summary>
    /// Waits one second, then gives the first CCCameraHolder whose MeshRenderer is currently
    /// visible a tutorial child at local (8, -2, -9) with scale 4. If none are visible, no marker
    /// is made.
    /// </summary>
    public IEnumerator ARTutoral() {
        yield return new WaitForSeconds(1f);
        CCCameraHolder[] holder = FindObjectsOfType<CCCameraHolder>();
        if(holder != null && holder.Length > 0) {
            for(int i=0; i<holder.Length; i++) {
                MeshRenderer mesh  = holder[i].GetComponent<MeshRenderer>();
                if(mesh.isVisible) {
                    heilightCameraObject = (GameObject) Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/ARCameraTutorail")
                                                , mesh.transform, false);
                    heilightCameraObject.transform.localPosition = new Vector3(8f, -2f, -9f);
                    heilightCameraObject.transform.localScale = 4*Vector3.one;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Removes the bar subscription before destroying the objects Start created.
    /// </summary>
    void OnDestroy() {
        if(arLine.gameObject != null)
            Destroy(arLine.gameObject);

        bar.OnEventTriggered -= loadingCompleted;
        Destroy(bar.gameObject);

        Destroy(arHackedObject.gameObject);
        Destroy(heroDetected.gameObject);

        if(heilightCameraObject != null)
            Destroy(heilightCameraObject);
    }
}
