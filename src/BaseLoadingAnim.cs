using UnityEngine;
using System.Collections;

/// <summary>
/// A class which handles all the events which are raised by [Level Load Scene] BaseLoadingAnim prefab. 
/// This prefab we use while shifting between user interface scenes.e.g[ Main Menu-LevelMap,LevelMap-BaseBuilder]
/// </summary>

public class BaseLoadingAnim : MonoBehaviour
{
    public GameObject animContainer;    //Container shown while the door animation plays
    public Animator anim;               //Animator to animate door open close animation

    /// <summary>
    /// The door container starts hidden; only PlayCloseDoorAnimation shows it.
    /// </summary>
    void Start()
    {
        animContainer.SetActive(false);
    }

    public void OnDestroy()
    {

    }

    //Raised by clicking [Level Load Scene] prefab when we switch between [LevelMap-BaseBuilder]
    public void PlayCloseDoorAnimation()
    {  
        animContainer.SetActive(true);
        MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        anim.Play("EditorLoad_Open_anim");
    }

    //Raised after close animation is completed and we open door animation
    public void PlayOpenDoorAnimation()
    {
        StartCoroutine(PlayOpenDoorAnimationOnDelay());       
    }

    /// <summary>
    /// The second door animation starts 0.8 seconds after the call, and the canvas is restored 0.3
    /// seconds after that, 1.1 seconds in total.
    /// </summary>
    IEnumerator PlayOpenDoorAnimationOnDelay()
    {
        yield return new WaitForSeconds(0.8f);
        anim.Play("EditorLoad_Close_anim");
        // Invoke finds the method by its string name, so renaming OnLogoDoorOpenAnimDidCompleted
        // stops the canvas from being restored, with no compile error.
        Invoke("OnLogoDoorOpenAnimDidCompleted", 0.3f);       //delay acccording to close animation time
    }

    //Raised after open door animation
    public void OnLogoDoorOpenAnimDidCompleted()
    {
        MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        animContainer.SetActive(false);
    }
}
