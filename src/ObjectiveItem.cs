/*
 * Fills one objective row with its upper-cased description and, for multi-step objectives, a
 * completed/total counter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveItem : MonoBehaviour {
    public Text descriptionText;
    public Text countText;
    public Image starIcon;

    Objective objectiveData;
    int indexNo;

    public void Init(Objective data, int no) {
        objectiveData = data;
        indexNo = no;
        setUI();
    }

    void setUI() {
        descriptionText.text = objectiveData.description.ToUpper();

        // Single-count objectives hide the counter; otherwise it reads, for example, 2/5.
        if(objectiveData.totalCount == 1) {
            countText.gameObject.SetActive(false);
        } else {
            countText.text = objectiveData.completedCount+ "/"+ objectiveData.totalCount;
        }
    }

}
