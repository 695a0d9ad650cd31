/*
 * Plays a save icon animation and polls SaveData each physics step, setting the animator's done
 * parameter once the asynchronous save has finished.
 */
using UnityEngine;

public class SaveIcon : MonoBehaviour
{
    public Animator Animator;

    public string DoneSavingParam = "done";

    private bool _waitingOnDone;

    public void Show()
    {
        if (base.gameObject.activeInHierarchy)
        {
            this.Animator.Reset();
        }
        else
        {
            base.gameObject.SetActive(true);
        }
        this._waitingOnDone = true;
    }

    private void FixedUpdate()
    {
        // Clearing the flag first means the done parameter is set only once per Show.
        if (this._waitingOnDone && !SaveData.IsWaitingForAsyncSaveToComplete())
        {
            this._waitingOnDone = false;
            this.Animator.SetBool(this.DoneSavingParam, true);
        }
    }
}
