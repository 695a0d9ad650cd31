using UnityEngine;

/// <summary>
/// A wind zone: pushes every non-kinematic body on AffectedLayers inside its trigger with Force
/// each physics step. Force is a field so owners can change one axis; OnReset restores it.
/// </summary>
public class wind : MonoBehaviour, IPausable
{
    public Vector2 Force;
    public LayerMask AffectedLayers = ~0;

    private Vector2 _initialForce;

    private void Awake()
    {
        _initialForce = Force;
    }

    public void OnReset()
    {
        Force = _initialForce;
    }

    private void OnTriggerStay2D(Collider2D target)
    {
        Rigidbody2D body = target.attachedRigidbody;
        if (enabled && body != null && !body.isKinematic && AffectedLayers.ContainsLayer(target.gameObject.layer))
            body.AddForce(Force);
    }
}
