/*
 * Shows or hides one heart container and its heart_mask child, depending on whether HeartID is
 * within the hero's current heart count, polled every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UImaxheart : MonoBehaviour
{
	public int HeartID;

	private Image image;

	private void Start()
	{
		image = base.gameObject.GetComponent<Image>();
	}

	private void FixedUpdate()
	{
		// The image.enabled checks let each branch run only when visibility must change, so the
		// child lookup isn't repeated every step.
		if (HeartID > GlobalStats.globstats.HeroStats.NumHearts && image.enabled)
		{
			image.enabled = false;
			base.transform.Find("heart_mask").gameObject.SetActive(false);
		}
		else if (HeartID <= GlobalStats.globstats.HeroStats.NumHearts && !image.enabled)
		{
			image.enabled = true;
			base.transform.Find("heart_mask").gameObject.SetActive(true);
		}
	}
}
