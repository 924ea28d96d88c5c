/*
 * Shows a recommended enemy's icon, loaded from Sprites/Store_Icons/<code>_1, together with its
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecomededEnemyCell : MonoBehaviour
{

	[SerializeField]
	private Image enemyIcon;
    [SerializeField]
    private Text enemyLevelText;

	[SerializeField]
	private GameObject parent;

	public void Init(string code ,  int levelNo){
		parent.SetActive (true);
		string spf = "Sprites/Store_Icons/";
        Sprite spPath = Resources.Load<Sprite>(spf + code+"_1");
		enemyIcon.sprite = spPath;
        // A level of 0 is displayed as 1.
        if(levelNo == 0)
        {
            levelNo = 1;
        }
        enemyLevelText.text = levelNo.ToString();
	}
}
