/*
 * Mission-failed screen: Start stops the level's looping sounds and the sounds on audio sources 0
 * and 5, and wires the button to return to the level map. OnClickedRestartButton reloads the
 * Mission scene with the current base name and level type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionFailed : MonoBehaviour
{
    public Button button;

    void Start()
    {
        SoundManager.Instance.Stop("sfx_music_combat");
        SoundManager.Instance.Stop("sfx_sneakwalk");
        SoundManager.Instance.Stop("CufflinkMineBeep");
        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[0]);
        SoundManager.Instance.Stop(AudioSources.Instance.audioSources[5]);
        // The listener is added in Start, so the button acts only after this component has
        // started.
        button.onClick.AddListener(delegate() {
            SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
            GameManager.Instance.LoadScene("LevelMapScene", string.Empty, LOADED_LEVEL_TYPE.NONE, 1.5f);

        });
    }

    public void OnClickedRestartButton()
    {
        SoundManager.Instance.PlaySound(AudioSources.Instance.audioSources[1], "sfx_button_tap", false, false, 1f);
        GameManager.Instance.LoadScene("Mission", GameManager.Instance.CurrentBaseName, GameManager.Instance.levelStates.LevelType, 2.5f);
    }
}
