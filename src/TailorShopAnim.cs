/*
 * Plays the intro music once on start and receives animation events. The walk handlers switch the
 * hero's animator trigger and speed, and the end of the intro stops the music and loads the
 * BaseBuilder scene. The door and splash handlers are empty.
 */
using UnityEngine;

public class TailorShopAnim : MonoBehaviour
{


    public GameObject logoAnim;
    public Animator heroAnim;

    // Use this for initialization
    void Start()
    {

        SoundManager.Instance.PlayMusic(AudioSources.Instance.audioSources[0], "music_kingsman_intro", false, 1.0f);
    }
    public void OnLogoDoorCloseDidCompleted()
    {
    }

    public void OnLogoDoorOpenDidCompleted()
    {
    }

    public void OnPlayerWalkPause()
    {
        // Speed zero holds the back pose until a resume or back-walk event sets the speed to 1.
        heroAnim.SetTrigger("BackPose");
        heroAnim.speed = 0f;
    }

    public void OnPlayerWalkResume()
    {
        heroAnim.SetTrigger("Walk");
        heroAnim.speed = 1;
    }

    public void OnPlayerBackWalk()
    {
        heroAnim.SetTrigger("BackWalk");
        heroAnim.speed = 1f;
    }

    public void OnIntroAnimationCompleted()
    {
        SoundManager.Instance.Stop("music_kingsman_intro");
        GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR, 1.5f);
    }

    public void OnSplashAnimationCompleted()
    {
    }
}
