/*
 * Drives the AnimComponent behaviours on the same GameObject from one timer. RunAnim collects the
 * components on first use, starts or restarts the timer and tells each component to start. Update
 * advances the timer every frame and passes each component a progress value t. The timer's
 * callback then tells them to complete and fires OnComplete or OnCompleteInverse.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UISimpleAnim : MonoBehaviour, IPausable
{
    public float Duration = 1f;

    public UnityEvent OnComplete;

    public UnityEvent OnCompleteInverse;

    private Timer _animTimer;

    /// <summary>
    /// Filled once, on the first RunAnim; components added to the GameObject later are not picked
    /// up.
    /// </summary>
    private List<UISimpleAnim.AnimComponent> _components;

    private bool _inverse;

    public bool IsRunning
    {
        get
        {
            return this._animTimer != null && this._animTimer.IsRunning;
        }
    }

    public void RunAnim()
    {
        this.RunAnim(1f, false);
    }

    public void RunAnimInverse()
    {
        this.RunAnim(1f, true);
    }

    public void RunAnim(float durationMult, bool inverse)
    {
        if (this._components == null)
        {
            this._components = new List<UISimpleAnim.AnimComponent>();
            base.GetComponents<UISimpleAnim.AnimComponent>(this._components);
        }
        if (this._animTimer == null)
        {
            this._animTimer = new Timer(this.Duration * durationMult, false, true, new Timer.TimerCallback(this.onComplete));
        }
        else
        {
            // For example, Duration 1 and durationMult 0.5 give a 0.5 second run.
            this._animTimer.reset(this.Duration * durationMult);
            this._animTimer.start();
        }
        this._inverse = inverse;
        this.runCommand(delegate (UISimpleAnim.AnimComponent component)
        {
            component.StartAnim(inverse);
        });
    }

    public void SetProgress(float percentProgress)
    {
        if (this.IsRunning)
        {
            // Maps progress to remaining time: with Duration 2, a progress of 0.25 leaves 1.5
            // seconds. Values outside 0..1 are clamped, and nothing happens unless the timer is
            // running.
            this._animTimer.UpdateToTimeRemaining((1f - Mathf.Clamp01(percentProgress)) * this._animTimer.Duration);
            this.updateHelper();
        }
    }

    private void Update()
    {
        if (this._animTimer != null)
        {
            this._animTimer.updateUnfixed();
            if (!this._animTimer.Completed)
            {
                this.updateHelper();
            }
        }
    }

    private void updateHelper()
    {
        float t;
        // Inverse runs feed t from 1 down to 0, so components follow the same curve backwards.
        // With 1 second in total and 0.2 remaining, forward t is 0.8 and inverse t is 0.2.
        if (this._inverse)
        {
            t = this._animTimer.TimeRemaining / this._animTimer.Duration;
        }
        else
        {
            t = (this._animTimer.Duration - this._animTimer.TimeRemaining) / this._animTimer.Duration;
        }
        this.runCommand(delegate (UISimpleAnim.AnimComponent component)
        {
            component.UpdateAnim(t);
        });
    }

    private void onComplete()
    {
        this.runCommand(delegate (UISimpleAnim.AnimComponent component)
        {
            component.CompleteAnim(this._inverse);
        });
        if (!this._inverse)
        {
            if (this.OnComplete != null)
            {
                this.OnComplete.Invoke();
            }
        }
        else if (this.OnCompleteInverse != null)
        {
            this.OnCompleteInverse.Invoke();
        }
    }

    private void runCommand(UISimpleAnim.ComponentCommand command)
    {
        // Relies on _components already being filled, which RunAnim does before it creates the
        // timer.
        for (int i = 0; i < this._components.Count; i++)
        {
            command(this._components[i]);
        }
    }

    public enum Axis
    {
        BothXY,
        X,
        Y,
        Z
    }

    public interface AnimComponent
    {
        void StartAnim(bool inverse);

        void UpdateAnim(float t);

        void CompleteAnim(bool inverse);
    }

    private delegate void ComponentCommand(UISimpleAnim.AnimComponent component);
}
