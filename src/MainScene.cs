/*
 * Menu button handlers: each plays the tap sound on the second shared audio source, hides the
 * panel and asks the game manager to load a scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScene : MonoBehaviour
{

    public Button control1Button;
    public GameObject panel;

    // Use this for initialization
    void Start()
    {

    }

    public void OnLevel1()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        panel.SetActive(false);
        GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE);
    }

    public void OnBaseBuilderClick()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap");
        panel.SetActive(false);
        // Opens the BaseBuilder scene with the base builder editor level type, while OnLevel1
        // loads the level map with level type NONE.
        GameManager.Instance.LoadScene("BaseBuilder", string.Empty, LOADED_LEVEL_TYPE.BASEB_UILDER_EDITOR);
    }
}
