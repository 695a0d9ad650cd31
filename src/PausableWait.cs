/*
 * Starts coroutines on a MonoBehaviour that wait for a delay, counting time only on frames or
 * fixed steps in which that behaviour is enabled. Unity keeps running a disabled component's
 * coroutines, so disabling the component works as a pause. Once the delay has built up, the wait
 * still holds until the owner is enabled again.
 */
using System.Collections;
using UnityEngine;

public static class PausableWait {
    /// <summary>
    /// One shared instance is yielded by every fixed-step wait, instead of a new one for each step.
    /// </summary>
    private static WaitForFixedUpdate _waitForFixedUpdate = new WaitForFixedUpdate();

    public static Coroutine WaitForSecondsPausable(this MonoBehaviour self, float delay,
            bool fixedTimeStep = false) {
        if (!fixedTimeStep) {
            return self.StartCoroutine(waitForSecondsPausable(delay, self));
        } else {
            return self.StartCoroutine(waitForSecondsPausableFixed(delay, self));
        }
    }

    static IEnumerator waitForSecondsPausable(float delay, MonoBehaviour owner) {
        // Time is added only after the first yield, so the starting frame never counts. A delay of
        // zero or less skips the loop and only waits for the owner to be enabled.
        float t = 0.0f;
        while (t < delay) {
            yield return null;
            if (owner.enabled) {
                t += Time.deltaTime;
            }
        }
        while (!owner.enabled) {
            yield return null;
        }
    }

    static IEnumerator waitForSecondsPausableFixed(float delay, MonoBehaviour owner) {
        float t = 0.0f;
        while (t < delay) {
            yield return _waitForFixedUpdate;
            if (owner.enabled) {
                t += Time.fixedDeltaTime;
            }
        }
        while (!owner.enabled) {
            yield return _waitForFixedUpdate;
        }
    }
}
