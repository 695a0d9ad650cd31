using UnityEngine;

/// <summary>
/// Pip's charge in the final fight: it fills from 0 to 1 over ChargeDuration seconds while this
/// component is enabled, and reports the fill to the pip charge meter. GetPercentFill reads the
/// active controller (0 when there is none).
/// </summary>
public class PipChargeUpController : MonoBehaviour, IPausable
{
    public float ChargeDuration = 60f;

    private static PipChargeUpController _instance;
    private float _fill;
    private PipChargeMeterScreen.UpdateEvent _updateEvent = new PipChargeMeterScreen.UpdateEvent(0f);

    public static float GetPercentFill()
    {
        return _instance != null ? _instance._fill : 0f;
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    private void FixedUpdate()
    {
        if (_fill >= 1f)
            return;

        _fill = Mathf.Min(1f, _fill + Time.fixedDeltaTime / ChargeDuration);
        _updateEvent.Percent = _fill;
        GlobalEvents.SendEvent(_updateEvent);
    }
}
