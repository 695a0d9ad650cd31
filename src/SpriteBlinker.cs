/*
 * Toggles every renderer in Renderers, showing them for BlinkOnDuration seconds and hiding them
 * for BlinkOffDuration, with _t timing both phases. DelayBlink makes them visible and freezes
 * blinking for BlinkDelayOnAction seconds, after which the cycle restarts from the visible phase.
 */
using UnityEngine;

public class SpriteBlinker : MonoBehaviour, IPausable
{
	public float BlinkOnDuration = 0.8f;
	public float BlinkOffDuration = 0.2f;
	public float BlinkDelayOnAction = 0.4f;
	public SpriteRenderer[] Renderers;

	private float _t;
	private bool _off;
	private float _delay;

	private void Update()
	{
		if(_delay > 0)
        {
			_delay -= Time.deltaTime;
			return;
        }

		if(timeToBlink())
        {
			_t = 0f;
			_off = !_off;
			blink(!_off);
        }
        else
        {
			_t += Time.deltaTime;
        }
	}

	public void DelayBlink()
    {
		_delay = BlinkDelayOnAction;
		_t = 0f;
		_off = false;
		blink(true);
    }

	bool timeToBlink()
    {
        if (_off)
        {
			return _t > BlinkOffDuration;
        }
        else
        {
			return _t > BlinkOnDuration;
		}
    }

	void blink(bool on)
    {
        for (int i = 0; i < Renderers.Length; i++)
        {
			Renderers[i].enabled = on;
        }
    }
}
