/*
 * Handles tap-to-hack on AR cameras. On each press, Update casts a ray from the main camera
 * against a 2D layer mask. If it hits a camera holder whose target camera is not yet hacked, and
 * the main driver allows AR hacking, HackCamera starts a hack: it attaches a progress bar to the
 * object, disables the AR button, triggers the player's hack action and records a replay slot.
 * When the bar raises its event, loadingCompleted shows an effect, re-enables the button,
 * unsubscribes and raises OnObjectHack. A press that hits nothing only hides the marker.
 */
using UnityEngine;
using UnityEngine.Events;

public class HackController : MonoBehaviour {
  public HackObjectType hackObjectType;

  /// <summary>
  /// Raised with this controller's hackObjectType once loadingCompleted finishes a hack.
  /// </summary>
  public UnityAction<HackObjectType> OnObjectHack;
  /// <summary>
  /// Set only in Start for the ARCamera type; otherwise it stays at zero layers, so the raycast in
  /// Update matches nothing.
  /// </summary>
  private LayerMask arLayerMask;
  private HealthBar progressionBar;
  private GameObject arHackedObject;
  private GameObject currentSelectedObject;
  private bool isObjectSelected;
  private float touchStartTime;
  private int tapNholdDuration = 2;
  private Ray ray;
  private RaycastHit2D hit;
  private GameObject heilightCameraObject;

  void Start() {
    // The marker and progress bar are instantiated unparented and hidden, so OnDestroy destroys
    // them explicitly.
    arHackedObject = (GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/HackImage"));
    arHackedObject.SetActive(false);
    progressionBar = ((GameObject)Instantiate(Resources.Load("Prefabs/Ingame_Prefabs/AR/TimeIndicatorBar"))).GetComponent<HealthBar>();
    progressionBar.gameObject.SetActive(false);
    if (hackObjectType == HackObjectType.ARCamera) {
      int layerID = LayerMask.NameToLayer("AREffected");
      arLayerMask = 1 << layerID;
    }
  }

  void Update() {
    if (Input.GetMouseButtonDown(0)) {
      ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      // The infinite distance means only the layer mask limits which colliders can be hit.
      hit = Physics2D.GetRayIntersection(ray, float.PositiveInfinity, arLayerMask);
      if (hit != null && hit.collider != null) {
        if (hit.collider.gameObject.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().arHacked == false && LevelManager.Instance.mainDriver.CanHackInArMode()) {
          if (hackObjectType == HackObjectType.ARCamera) {
            // For other types, currentSelectedObject keeps whatever HackCamera last stored.
            currentSelectedObject = hit.collider.gameObject;
          }
          // hackObject repeats the not-hacked and can-hack check before calling HackCamera.
          hackObject(currentSelectedObject);
        }
      } else {
        resetDetection();
      }
    }
  }

  void OnDestroy() {
    if (progressionBar != null) {
      Destroy(progressionBar.gameObject);
    }
    if (arHackedObject != null) {
      Destroy(arHackedObject.gameObject);
    }
  }

  void selectHackableObject() {
    // Shows the marker only if the last raycast hit something and the marker is not already
    // visible.
    if (hit != null && hit.collider != null && !arHackedObject.activeInHierarchy) {
      isObjectSelected = true;
      arHackedObject.SetActive(true);
      Vector3 soundPos = Vector3.zero;
      if (hackObjectType == HackObjectType.ARCamera) {
        arHackedObject.transform.SetParent(hit.transform.gameObject.transform, false);
        soundPos = hit.transform.parent.position;
        float parentLocalScaleX = Mathf.Sign(hit.transform.parent.localScale.x);
        // Only the sign of the parent's x scale is used. For example, a parent scale x of -2 gives
        // soundPos.x = -4, with y forced to 0 and z kept from the parent.
        soundPos.x = 4 * parentLocalScaleX;
        soundPos.y = 0f;
      }
      arHackedObject.transform.position = soundPos;
      // The marker pulses toward a scale of 3.3 in a one-second repeating loop.
      iTween.ScaleTo(arHackedObject, iTween.Hash("x", 3.3f, "y", 3.3f, "time", 1, "loopType", iTween.LoopType.loop));
    }
  }

  void resetDetection() {
    touchStartTime = 0;
    arHackedObject.SetActive(false);
  }

  void hackObject(GameObject obj) {
    if (obj.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().arHacked == false && LevelManager.Instance.mainDriver.CanHackInArMode()) {
      HackCamera(obj);
    }
  }

  public void HackCamera(GameObject obj) {
    // Looks up the "o94" armory entry in the session data first, then falls back to the data
    // holder.
    ArmoryModel sessionCurrentData = GameManager.Instance.gameSessionHandler.gameSession.armoryData.GetArmory("o94");
    if (sessionCurrentData == null) {
      sessionCurrentData = GameManager.Instance.skDataHolder.GetArmory("o94");
    }
    // If the camera's upgrade level exceeds the armory objectLevel (for example 3 against 2), the
    // camera shows its popup and the method returns before any hack state changes.
    if (obj.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().GetCurrentUpgradeLevel() > sessionCurrentData.objectLevel) {
      obj.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().EnableTextPopUp();
      return;
    }
    currentSelectedObject = obj;
    progressionBar.transform.SetParent(obj.transform, false);
    // Sits 4 units above the hacked object in its local space.
    progressionBar.transform.localPosition = new Vector3(0f, 4f, 0f);
    arHackedObject.SetActive(false);
    LevelManager.Instance.mainDriver.EnableArButton(false);
    // Removed again in loadingCompleted.
    progressionBar.OnEventTriggered += loadingCompleted;
    if (GameManager.Instance.gameSessionHandler.CampaignTutorialLevel > GameConstants.CT_COMPLETED_STAGEII && GameManager.Instance.gameSessionHandler.currentLevel == ("L3")) {
      AnalyticsManager.FireAnalyticsEvent("tutorial_v2Step_32", null);
    }
    if (LevelManager.Instance.cameraController.GetState() == CameraController.CameraState.ARMode && hackObjectType == HackObjectType.ARCamera) {
      LevelManager.Instance.playerController.HackObject(currentSelectedObject);
    }
    // The bar's duration comes from the target camera's own hack time.
    progressionBar.ShowLoadingBar(obj.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().GetHackTime());
    LevelManager.Instance.playerController.SetARHackTrigger();
    if (heilightCameraObject != null) {
      heilightCameraObject.SetActive(false);
    }
    // Nothing is recorded while a replay is playing back.
    if (!GameManager.Instance.replayManager.playReplay) {
      CameraData cameraData = new CameraData();
      cameraData.cameraIndex = obj.GetComponent<CCCameraHolder>().targetCameraController.GetComponent<CCCameraController>().cameraId;
      cameraData.actionType = CameraData.ActionType.Hack;
      GameManager.Instance.replayManager.saveSlots(cameraData);
    }
  }

  void loadingCompleted(GameObject obj) {
    progressionBar.ResetBar();
    // The effect is placed 2 units above the center of the selected object's BoxCollider2D bounds.
    // This uses currentSelectedObject, not the obj argument.
    LevelManager.Instance.ShowComputerHackEffect(new Vector3(currentSelectedObject.GetComponent<BoxCollider2D>().bounds.center.x, currentSelectedObject.GetComponent<BoxCollider2D>().bounds.center.y + 2f, currentSelectedObject.GetComponent<BoxCollider2D>().bounds.center.z));
    if (GameManager.Instance.gameSessionHandler.currentLevel == ("L3") && LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ArHack") && !LevelManager.Instance.tutorialController.IsTutorialStepCompleted("ShootCamera")) {
      LevelManager.Instance.tutorialController.ShowArButtonArrow();
    }
    LevelManager.Instance.mainDriver.EnableArButton(true);
    // Clears touchStartTime and hides the marker.
    resetDetection();
    progressionBar.OnEventTriggered -= loadingCompleted;
    if (OnObjectHack != null) {
      OnObjectHack(hackObjectType);
    }
  }
}
