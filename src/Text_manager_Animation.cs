/*
 * TextHueCycler recolours a TMP text every frame while running, either rotating the hue or pulsing
 * saturation, and restores the original colour on Stop. UIActivateAndAnimateImage hides its image
 * at start and restarts its Animation on each Run.
 */
using NaughtyAttributes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextHueCycler : MonoBehaviour, SelectionIndicator
{
    public TMP_Text Text;
	public float Speed = 1;
	public float Saturation = 1;
	public bool run_on_start;
	public bool no_disco;

    private bool max_to_min;
	private Color _initialColor;
	private bool _running;

	void Start()
	{
		_initialColor = Text.color;

		if (run_on_start)
		{
			Run();
		}
	}

	public void Run()
	{
		_running = true;
	}

	public void Stop()
	{
		_running = false;
		Text.color = _initialColor;
    }

	void Update()
	{
		if (_running)
		{
			// The hue advances by Speed cycles per second and wraps at 1, with saturation fixed at
			// Saturation.
			Color.RGBToHSV(Text.color, out float hue, out float sat, out float val);

			Color rgb;

			if (no_disco == false)
			{
				hue = (hue + (Speed * Time.deltaTime)) % 1f;
				sat = Saturation;
			}
			else
			{
				// With no_disco, the hue stays locked to the initial colour while saturation
				// ping-pongs between 0 and 1, reversing at each end.
				Color.RGBToHSV(_initialColor, out hue, out _, out _);

				if (max_to_min == false)
				{
					sat += (Speed * Time.deltaTime);
					if (sat >= 1)
						max_to_min = true;
				}
				else
				{
					sat -= (Speed * Time.deltaTime);
					if (sat <= 0)
						max_to_min = false;
				}
				sat = Mathf.Clamp(sat, 0, 1);
			}

			rgb = Color.HSVToRGB(hue, sat, val);
			// Alpha always stays at the initial colour's alpha.
			rgb.a = _initialColor.a;
			Text.color = rgb;
		}
	}
}

public class UIActivateAndAnimateImage : MonoBehaviour
{
	public Image Image;
	public Animation Animation;
	
	void Start()
	{
		var imageColor = Image.color;
		// Starts fully transparent, so the image shows only once the animation raises its alpha.
		imageColor.a = 0;
		Image.color = imageColor;
	}

	public void Run()
	{
		// Stop so that it resets
		Animation.Stop();
		Animation.Play();
	}
}
