/*
 * Steps 2D physics by hand, one fixed time step per FixedUpdate.
 */
using UnityEngine;

public class PhysicsUpdater : MonoBehaviour, IPausable {

    void FixedUpdate() {
        Physics2D.Simulate(Time.fixedDeltaTime);
    }
}
