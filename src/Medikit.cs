/*
 * Heals the player once on touch: if the player can collect lives, it gets the medikit's health
 * amount, an analytics event fires, the health animation plays and the object is destroyed 1.5
 * seconds later. Start reads the heal amount from the game's master values, so it must run before
 * any trigger.
 */
using UnityEngine;

public class Medikit : MonoBehaviour
{
    public GameObject box;

    [HideInInspector]
    public int LivesAvailable=0;
    public int id;

    public int rewardLives;
    // Use this for initialization
    void Start()
    {
        LivesAvailable = GameManager.Instance.skDataHolder.masterValues.medikitHealth;
        rewardLives = GameManager.Instance.skDataHolder.masterValues.medikitHealth;
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.GetComponentInParent<PlayerControl>() != null && other.gameObject.GetComponentInParent<PlayerControl>().CanCollectLives() && LivesAvailable > 0)
        {
            // Subtracts the same master value that Start assigned, so one pickup empties the kit.
            // With a value of 25, 25 becomes 0, and any trigger in the 1.5 seconds before
            // destruction is ignored.
            LivesAvailable -= GameManager.Instance.skDataHolder.masterValues.medikitHealth;
            other.gameObject.GetComponentInParent<PlayerControl>().AddLife(rewardLives);
            UpdateAnalytics();
            LevelManager.Instance.playerController.ShowHealthAnimation();
            Invoke("DestroyMediKit", 1.5f);
        }
    }

    void ReEnableMedikit()
    {
        box.SetActive(true);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.GetComponent<PlayerControl>() != null)
        {
        }
    }

    void DestroyMediKit()
    {
        LevelManager.Instance.playerController.effectsManager.ShowEffect(EffectType.kHealth, false);
        Destroy(gameObject);
    }

    void UpdateAnalytics()
    {
        string medikit = null;

        // The id picks one of three event names, and only when the current level is L1.
        if(GameManager.Instance.gameSessionHandler.currentLevel == "L1")
        {
            if(id == 1)
            {
                medikit = "L1_2A05";
            }

            else if(id == 2)
            {
                medikit = "L1_2A10";
            }

            else
            {
                medikit = "L1_2A12";
            }
        }
        AnalyticsManager.FireAnalyticsEvent(medikit, null);
    }
}
