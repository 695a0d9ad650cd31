/*
 * Slides a panel in from the right to show a still image, a video or both, and slides it out to
 * the left. Each LerpIn overload enables what it needs, then resets the panel offscreen and starts
 * the position lerper toward the origin.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class StillPanel : MonoBehaviour
{
	public Image StillImage;
	public RawImage VideoRawImage;
	public PositionLerper Lerper;
	public VideoPlayer VideoPlayer;
	public ControlsImage ConfirmButtonImage;
	private RectTransform _rectTransform;
	private const float OFFSCREEN_X = 640f;
	private void Awake()
	{
		_rectTransform = transform as RectTransform;
	}
	
	public void LerpIn(Sprite still, float duration)
	{
		setupImage(still);
		disableVideo();
		beginLerpIn(duration);
	}
	
	public void LerpIn(VideoClip video, Vector2 videoOffset, float duration)
	{
		disableImage();
		setupVideo(video, videoOffset);
		beginLerpIn(duration);
	}
	
	/// <summary>
	/// Both elements stay enabled, so the image and video show together.
	/// </summary>
	public void LerpIn(Sprite still, VideoClip video, Vector2 videoOffset, float duration)
	{
		setupImage(still);
		setupVideo(video, videoOffset);
		beginLerpIn(duration);
	}
	
	public void LerpOut(float duration)
	{
		Lerper.BeginLerp(Vector2.left * OFFSCREEN_X, duration);
		// Video stops as the slide out begins, not when it finishes.
		VideoPlayer.Stop();
	}
	
	private void setupImage(Sprite still)
	{
		StillImage.enabled = true;
		StillImage.sprite = still;
	}
	
	private void disableImage()
	{
		StillImage.enabled = false;
	}
	
	private void setupVideo(VideoClip video, Vector2 videoOffset)
	{
		VideoRawImage.enabled = true;
		(VideoRawImage.transform as RectTransform).anchoredPosition = videoOffset;
		VideoPlayer.clip = video;
		VideoPlayer.Play();
	}
	
	private void disableVideo()
	{
		VideoRawImage.enabled = false;
		VideoPlayer.Stop();
	}
	
	private void beginLerpIn(float duration)
	{
		if (ConfirmButtonImage != null)
		{
			ConfirmButtonImage.Configure();
		}
		// Snaps to the right edge first, so each slide in starts from the same offscreen spot
		// wherever the panel last ended.
		_rectTransform.SetAnchoredX(OFFSCREEN_X);
		Lerper.BeginLerp(Vector2.zero, duration);
	}
}
