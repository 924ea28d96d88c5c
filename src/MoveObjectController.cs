/*
 * Runs a short animation around a destination object, nudging it upward every frame until a
 * one-second timer tears the effect down. AnimateInit stores the destination, its animation type
 * and the base-builder flag. It then starts two timers: a 0.5 s coroutine that refreshes lockables
 * on the level's main driver, and a 1 s Invoke of destroyObject that stops the lift and destroys
 * this object's parent. The moveObjectN methods hand the same destination to one entry of the
 * serialized objects array, which starts that entry's curved flight. Start and OnDestroy switch
 * the main canvas render mode in and out of camera space, or refresh unlocked weapons.
 */
using UnityEngine;

public class MoveObjectController : MonoBehaviour
{
    [SerializeField]
    MoveObjectOnBezierCurve[] objects;

    GameObject destObject;
    ObjectAnimType objType;

    [SerializeField] Animator anim;
    bool isBaseBuilder;
    [SerializeField] AudioSource as_Aimation;

    bool canMove;
    private GameObject parentObj;

    public void Init(GameObject obj, ObjectAnimType type, bool isBase)
    {
        
    }

    /// <summary>
    /// The isBase flag only reaches Start if this method runs before Start does, for example in the
    /// same frame the object was instantiated.
    /// </summary>
    public void AnimateInit(GameObject obj, ObjectAnimType type, bool isBase = true)
    {   
        
        destObject = obj;
        objType = type;
        isBaseBuilder = isBase;
        canMove = true;

        // The method is named as a string, so renaming destroyObject silently stops the teardown.
        Invoke("destroyObject", 1f);
        StartCoroutine(OpenLockableMenu());
    }

    System.Collections.IEnumerator OpenLockableMenu()
    {
        yield return new WaitForSeconds(0.5f);
        // If LevelManager or its main driver is missing, the coroutine ends without refreshing
        // anything.
        if (LevelManager.Instance != null && LevelManager.Instance.mainDriver != null)
        {
            if (objType == ObjectAnimType.lockableObject)
            {
                LevelManager.Instance.mainDriver.refreshLockables(true);
            }
            else
            {
                LevelManager.Instance.mainDriver.refreshLockables(false);
            }
        }
    }
    void Update()
    {
        // canMove stays false until AnimateInit sets it, so destObject is not touched before it is
        // assigned. At 60 fps the 0.3-unit step adds about 18 units of height during the one
        // second before destroyObject stops it.
        if (canMove == true)
        {
            var pos = destObject.transform.localPosition;
            pos.y += 0.3f;
            destObject.transform.localPosition = pos;
        }
    }
    void Start()
    {
        if (isBaseBuilder)
        {
            MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
        }
        if (as_Aimation != null)
        {
            SoundManager.Instance.PlaySound(as_Aimation, as_Aimation.clip, false, 1f, 0f);
        }
    }

    public void moveObject1()
    {
        // Each moveObjectN method reads a fixed index (moveObject1 uses index 0, moveObject5 uses
        // index 4), so the array needs at least that many entries.
        objects[0].Init(destObject, isBaseBuilder);
    }

    public void moveObject2() {

        objects[1].Init(destObject, isBaseBuilder);
    

    }

    public void moveObject3()
    {
        objects[2].Init(destObject, isBaseBuilder);
    }

    public void moveObject4()
    {
        objects[3].Init(destObject, isBaseBuilder);
    }

    public void moveObject5()
    {
        objects[4].Init(destObject, isBaseBuilder);
    }

    public void destroyObject()
    {
        canMove = false;
        StartCoroutine(checkBeforeDestroy());
    }

    System.Collections.IEnumerator checkBeforeDestroy()
    {
        yield return new WaitForSeconds(0.01f);
        // Destroying the parent also destroys this child component, which is what triggers
        // OnDestroy below.
        Destroy(transform.parent.gameObject);
    }

    void OnDestroy()
    {
        if (isBaseBuilder)
        {
            // The canvas goes back to overlay only while a base-builder UI handler exists.
            if (MainCanvas.MainCanvasInstance.baseBuilderUiHandler != null)
            {
                MainCanvas.MainCanvasInstance.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            }
        }
        else
        {
            // Outside base-builder mode, weapons are refreshed only when the destination is one of
            // the canvas's three weapon animation objects.
            if (destObject == MainCanvas.MainCanvasInstance.Anim_GunObj || destObject == MainCanvas.MainCanvasInstance.Anim_UmbrellaObj || destObject == MainCanvas.MainCanvasInstance.Anim_ShoeKnifeObj)
            {
                LevelManager.Instance.mainDriver.UpdateUnlockedWeapons();
            }
        }
    }
}
