using System;
using UnityEngine;

/// <summary>
/// Timed bar shown over an object while it is being hacked: it fills over the given time, then
/// raises OnEventTriggered. It stands still while the level is paused, but for AR mode.
/// </summary>
public class HealthBar : MonoBehaviour
{
    public SpriteRenderer progressBar;
    public event Action<GameObject> OnEventTriggered;

    private float totalTime;
    private float loadingTime;
    private bool isLoading;

    public void ShowLoadingBar(float time)
    {
        totalTime = time;
        loadingTime = 0f;
        isLoading = true;
        gameObject.SetActive(true);
    }

    public void HideLoadingBar()
    {
        isLoading = false;
        gameObject.SetActive(false);
    }

    public void ResetBar()
    {
        HideLoadingBar();
        loadingTime = 0f;
        progressBar.material.SetFloat("_Cutoff", 0f);
    }

    void Update()
    {
        if (!isLoading || (LevelManager.Instance.timeManager.IsPaused && LevelManager.Instance.cameraController.GetState() != CameraController.CameraState.ARMode))
        {
            return;
        }
        loadingTime += Time.deltaTime;
        progressBar.material.SetFloat("_Cutoff", Mathf.Clamp01(loadingTime / totalTime));
        if (loadingTime >= totalTime)
        {
            isLoading = false;
            if (OnEventTriggered != null)
            {
                OnEventTriggered(gameObject);
            }
        }
    }
}
