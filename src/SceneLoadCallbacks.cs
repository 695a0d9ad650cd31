/*
 * Counts finished loading-screen visuals and raises an event when enough are done, reveals the
 * loading bar, and wraps SceneManager loads in public methods.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class SceneLoadCallbacks : MonoBehaviour
{
    public int NumVisualsRequired = 2;

    public CanvasGroup BarCanvasGroup;

    public GameObject LoadingBar;

    public UnityEvent OnAllVisualsDone;

    private int _visualsDoneCount;

    public void MarkVisualDone()
    {
        this._visualsDoneCount++;
        // The event fires on every mark at or past NumVisualsRequired, since the count is never
        // reset here. With 2 required, both the second and a third mark invoke it.
        if (this._visualsDoneCount >= this.NumVisualsRequired && this.OnAllVisualsDone != null)
        {
            this.OnAllVisualsDone.Invoke();
        }
    }

    public void OnShowCanvasGroup()
    {
        if (this.BarCanvasGroup != null)
        {
            this.BarCanvasGroup.alpha = 1f;
        }
        if (this.LoadingBar != null)
        {
            this.LoadingBar.gameObject.SetActive(true);
        }
    }

    public void LoadSceneSingle(string sceneName)
    {
        // Single mode unloads the scenes already loaded; LoadSceneAdditive keeps them.
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
    }

    public void LoadSceneAdditive(string sceneName)
    {
        SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
    }

    public void LoadSceneSeamlessly(string sceneName)
    {
        // The returned AsyncOperation is not kept, so load progress cannot be followed from this
        // class.
        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
    }
}
