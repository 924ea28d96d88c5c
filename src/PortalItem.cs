/*
 * Portal store card: Init stores the model through InitBase, then shows unlockInfo for the current
 * security room level, so level 1 reads element 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortalItem : StoreItem{
    void Start() {

    }
    public void Init(SKBaseModal data) {
        InitBase(data);

        setUI();
    }
    protected void setUI() {
        SKPortalModel objData = (SKPortalModel)skModel;
        int currentSecurityRoomLevel = GameManager.Instance.gameSessionHandler.FetchLevel();
        SetBasicUiWithUnlockInfo(objData.unlockInfo[currentSecurityRoomLevel - 1]);
    }
}
