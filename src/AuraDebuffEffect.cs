/*
 * Pulses the Animator's debuffed bool. ActivateEffect sets it true and FixedUpdate clears it 0.1
 * seconds later unless it is called again; DeactivateEffect clears it at once. The parameter
 * wrapper is created lazily on first use, so either method works first.
 */
using UnityEngine;

public class AuraDebuffEffect : MonoBehaviour, IPausable
{
    public Animator Animator;

    private AnimParams.Bool _debuffed;
    private float _debuffFxCooldown;

    public void ActivateEffect()
    {
		initialize();
        _debuffFxCooldown = 0.1f;
        _debuffed.Value = true;
    }

	public void DeactivateEffect()
	{
		initialize();
		_debuffFxCooldown = 0f;
		_debuffed.Value = false;
	}

    private void FixedUpdate()
    {
        if (_debuffFxCooldown > 0f)
        {
            _debuffFxCooldown -= Time.fixedDeltaTime;
            if (_debuffFxCooldown <= 0f)
            {
                _debuffed.Value = false;
            }
        }
    }

    private void initialize()
    {
        if (_debuffed == null)
        {
            _debuffed = new AnimParams.Bool(Animator, "debuffed");
        }
    }
}
