/*
 * A splash screen that closes itself DelayOnPopScreen seconds after StartPopScreen is called,
 * using a one-shot Timer ticked in FixedUpdate. Its closed callback fires the OnCloseDone
 * UnityEvent.
 */
using UnityEngine.Events;

public class AutosaveSplashScreen : AnimatedScreenState
{
    public UnityEvent OnCloseDone;

    public float DelayOnPopScreen = 0.25f;

    private Timer _popScreenDelay;

    protected override void Awake()
    {
        base.Awake();
        _popScreenDelay = new Timer(DelayOnPopScreen, loops: false, startsImmediately: false, PopScreen);
        if (OnCloseDone != null)
        {
            ClosedCallback = delegate
            {
                OnCloseDone.Invoke();
            };
        }
    }

    private void FixedUpdate()
    {
        _popScreenDelay.update();
    }

    public void StartPopScreen()
    {
        _popScreenDelay.start();
    }
}
