/*
 * Drives the aura selector HUD, with icons for the previous, current and next aura, plus a spare
 * icon that carries the outgoing sprite off screen. AURA_CHANGE and upgrade_pickup events feed
 * Configure, which swaps sprites. When the direction is non-zero, Configure also slides and fades
 * the icons in from neighbouring slots to stored rest positions. When the current icon's lerp
 * completes, onLerpDone snaps everything back and disables the helpers. Without followPip, the
 * icons appear only once the current world holds enough fire and ice aura upgrades. With
 * followPip, the panel follows the player, appears on each change and fades out after
 * fadeStayTime.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAuraSelection : MonoBehaviour, IPausable
{
	/// <summary>
	/// Update only moves the panel when the player is farther away than this.
	/// </summary>
	private const float MIN_DISTANCE = 0.008f;
	public RectTransform mainRectTransform;
	public CanvasGroup mainGroup;
	/// <summary>
	/// Seconds the panel stays fully visible before fading, measured by a pausable wait.
	/// </summary>
	public float fadeStayTime;
	
	public int MinAurasToDisplay = 1;

	public Image PrevImage;
	public Image NextImage;
	public Image CurrentImage;
	public Image AnimCycleImage;

	public RectTransform ItemCountsParent;
	/// <summary>
	/// X position of the item counts while the aura icons show; it is 0 while they are hidden.
	/// </summary>
	public float ItemCountsWithAuraPos;

	/// <summary>
	/// Resting alpha of the side icons. Without followPip, the current icon starts at this alpha
	/// and rises to 1.
	/// </summary>
	public float NextPrevFadeTargets = 1f;
	public float ChangeAnimDuration = 0.25f;
	public float FadeOutAnimDuration = 0.25f;

	public ControlsImage PrevControls;
	public ControlsImage NextControls;
	
	/// <summary>
	/// Off-screen anchors where an entering side icon starts and the leaving sprite ends.
	/// </summary>
	public RectTransform NextOffSidesTransform;
	public RectTransform PrevOffSidesTransform;

	public GameObject IconsParent;

	private PositionLerper _currentImageLerper;
	private PositionLerper _prevImageLerper;
	private PositionLerper _nextImageLerper;
	private PositionLerper _animCycleLerper;
	
	private RectTransform _currentImageTransform;
	private RectTransform _prevImageTransform;
	private RectTransform _nextImageTransform;
	private RectTransform _animCycleTransform;

	private ImageFader _currentImageFader;
	private ImageFader _prevImageFader;
	private ImageFader _nextImageFader;
	private ImageFader _animCycleFader;

	/// <summary>
	/// Rest positions, captured on the first animated Configure and restored by onLerpDone.
	/// </summary>
	private Vector2 _currentImagePos;
	private Vector2 _prevImagePos;
	private Vector2 _nextImagePos;

	public bool followPip = false;
	/// <summary>
	/// True only during the show-then-hide routine, so Update tracks the player only while the
	/// panel is meant to be visible.
	/// </summary>
	private bool uiShouldMove = false;
	private Coroutine showHideRoutine;

	void Awake()
	{
		GlobalEvents.Listen("AURA_CHANGE", this, onAuraChanged);
		GlobalEvents.Listen("upgrade_pickup", this, onUpgradePickedUp);
	}

	void Start()
	{
        // Sets icon visibility from save data before any aura event arrives.
        CheckAuraStatus(0);
	}

	///<summary>
	/// Receives the aura information when the aura is changed via scrolling through them with UpgradeManager
	///</summary>
	private void onAuraChanged(EventNotifier.Event e)
	{
        AuraChangedEvent auraEvent = e as AuraChangedEvent;
        PipAuraType currentAura = auraEvent.NewAura;
		PipAuraType prevAura = auraEvent.PrevAura;
		PipAuraType nextAura = auraEvent.NextAura;

		CheckAuraStatus(0);
		Configure(currentAura, prevAura, nextAura, auraEvent.DirChanged);
	}

	private void onUpgradePickedUp(EventNotifier.Event e)
	{
        UpgradePickupEvent upgradePickupEvent = e as UpgradePickupEvent;

        // Only fire and ice aura upgrades affect this HUD.
        if (upgradePickupEvent.UpgradeType.Type == UpgradeType.UpgradeCategory.FireAura
			|| upgradePickupEvent.UpgradeType.Type == UpgradeType.UpgradeCategory.IceAura)
		{
			// The offset of 1 adds the aura being picked up to the count read from save data.
			CheckAuraStatus(1);

			// Manually fetch the aura info since receiving the upgrade event happens
			// before the actual UpgradeManager receives it
			Configure(
				PlayerReference.PipScript.CurrentAura, // Current aura doesn't change when you acquire more auras
				PlayerReference.PipScript.AuraTypes[PlayerReference.PipScript.GetAuraInDir(-1)],
				PlayerReference.PipScript.AuraTypes[PlayerReference.PipScript.GetAuraInDir(1)],
				1);
		}
	}

	private void CheckAuraStatus(int auraCountOffset)
	{
		// With followPip the world count is skipped and the icons' active state is left alone.
		if (!followPip)
		{
			int count = auraCountOffset;
			string worldName = RoomLoadingManager.GetCurrentWorldName();
			count += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.FireAura, worldName);
			count += SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.IceAura, worldName);
			// For example, with MinAurasToDisplay 1, no saved auras and an offset of 1, the count
			// is 1 and the icons show.
			setHasAura(count >= MinAurasToDisplay);
		}
	}

	private void setHasAura(bool hasAura)
	{
		// Hide the buttons if no auras are acquired yet
		IconsParent.SetActive(hasAura);
		ItemCountsParent.SetAnchoredX(hasAura ? ItemCountsWithAuraPos : 0);
	}


	///<summary>
	/// Configures the UI to properly display the correct aura sprites depending on the
	/// current, previous, and next aura in the player's aura inventory
	///</summary>
	public void Configure(PipAuraType current, PipAuraType prev, PipAuraType next, int dirChanged)
	{
		// Runs only when IconsParent is unassigned or active in the hierarchy, so hidden icons are
		// neither updated nor animated.
		if (IconsParent == null || IconsParent.activeInHierarchy)
		{
			// Don't reconfigure if it's the same aura
			if (current != prev)
			{
				// Components and rest positions are cached on the first call that reaches this
				// point, which reads the layout as it stands then.
				if (_currentImageLerper == null)
				{
					// Cache some component references
					_currentImageLerper = CurrentImage.GetComponent<PositionLerper>();
					_prevImageLerper = PrevImage.GetComponent<PositionLerper>();
					_nextImageLerper = NextImage.GetComponent<PositionLerper>();
					_animCycleLerper = AnimCycleImage.GetComponent<PositionLerper>();

					_currentImageFader = CurrentImage.GetComponent<ImageFader>();
					_prevImageFader = PrevImage.GetComponent<ImageFader>();
					_nextImageFader = NextImage.GetComponent<ImageFader>();
					_animCycleFader = AnimCycleImage.GetComponent<ImageFader>();

					// Store initial positions for use with the lerpers
					_currentImageTransform = (RectTransform)CurrentImage.transform;
					_prevImageTransform = (RectTransform)PrevImage.transform;
					_nextImageTransform = (RectTransform)NextImage.transform;
					_animCycleTransform = (RectTransform)AnimCycleImage.transform;

					_currentImagePos = _currentImageTransform.anchoredPosition;
					_prevImagePos = _prevImageTransform.anchoredPosition;
					_nextImagePos = _nextImageTransform.anchoredPosition;

					// All icons share ChangeAnimDuration, so the current icon's lerp finishing
					// ends the whole change.
					_currentImageLerper.LerpCompleteCallback = onLerpDone;
				}

				// The outgoing side sprites are kept so the spare icon can show the one leaving.
				Sprite prevSprite = PrevImage.sprite;
				Sprite nextSprite = NextImage.sprite;
				CurrentImage.sprite = current.UISprite;
				PrevImage.sprite = prev.UISprite;
				NextImage.sprite = next.UISprite;

				if (PrevControls != null)
				{
					PrevControls.Configure();
				}

				if (NextControls != null)
				{
					NextControls.Configure();
				}

				// A zero direction plays no animation: the current lerp is halted and everything
				// snaps to rest.
				if (dirChanged != 0)
				{
					_currentImageLerper.enabled = true;
					_prevImageLerper.enabled = true;
					_nextImageLerper.enabled = true;
					_prevImageFader.enabled = true;
					_nextImageFader.enabled = true;
					AnimCycleImage.gameObject.SetActive(true);
					_animCycleLerper.enabled = true;
					_animCycleFader.enabled = true;

					if (followPip)
					{
						ShowThenHideUI();
					}

					// Right: the new current icon comes from the next slot and the old current
					// moves to the previous slot. The new next icon slides in from the off-screen
					// right and fades up, while the old previous sprite slides off past the left
					// and fades out. With followPip, the current icon fades from 1 to 0 instead.
					if (dirChanged == 1) // Right
					{
						_currentImageTransform.anchoredPosition = _nextImagePos;
						_currentImageLerper.BeginLerp(_currentImagePos, ChangeAnimDuration);

						if (followPip)
						{
							_currentImageFader.SetAlpha(1);
							_currentImageFader.BeginFade(0, ChangeAnimDuration);
						}
						else
						{
							_currentImageFader.SetAlpha(NextPrevFadeTargets);
							_currentImageFader.BeginFade(1, ChangeAnimDuration);
						}

						_prevImageTransform.anchoredPosition = _currentImagePos;
						_prevImageLerper.BeginLerp(_prevImagePos, ChangeAnimDuration);

						_nextImageTransform.anchoredPosition = NextOffSidesTransform.anchoredPosition;
						_nextImageLerper.BeginLerp(_nextImagePos, ChangeAnimDuration);

						_nextImageFader.SetAlpha(0);
						_nextImageFader.BeginFade(NextPrevFadeTargets, ChangeAnimDuration);

						AnimCycleImage.sprite = prevSprite;
						_animCycleTransform.anchoredPosition = _prevImagePos;
						_animCycleLerper.BeginLerp(PrevOffSidesTransform.anchoredPosition, ChangeAnimDuration);

						_animCycleFader.SetAlpha(NextPrevFadeTargets);
						_animCycleFader.BeginFade(0, ChangeAnimDuration);
					}
					else // Left
					{
						// Left mirrors the right case, with the roles of the previous and next
						// slots swapped.
						_currentImageTransform.anchoredPosition = _prevImagePos;
						_currentImageLerper.BeginLerp(_currentImagePos, ChangeAnimDuration);

						if (followPip)
						{
							_currentImageFader.SetAlpha(1);
							_currentImageFader.BeginFade(0, ChangeAnimDuration);
						}
						else
						{
							_currentImageFader.SetAlpha(NextPrevFadeTargets);
							_currentImageFader.BeginFade(1, ChangeAnimDuration);
						}

						_prevImageTransform.anchoredPosition = PrevOffSidesTransform.anchoredPosition;
						_prevImageLerper.BeginLerp(_prevImagePos, ChangeAnimDuration);

						_nextImageTransform.anchoredPosition = _currentImagePos;
						_nextImageLerper.BeginLerp(_nextImagePos, ChangeAnimDuration);

						_prevImageFader.SetAlpha(0);
						_prevImageFader.BeginFade(NextPrevFadeTargets, ChangeAnimDuration);

						AnimCycleImage.sprite = nextSprite;
						_animCycleTransform.anchoredPosition = _nextImagePos;
						_animCycleLerper.BeginLerp(NextOffSidesTransform.anchoredPosition, ChangeAnimDuration);

						_animCycleFader.SetAlpha(NextPrevFadeTargets);
						_animCycleFader.BeginFade(0, ChangeAnimDuration);
					}
				}
				else
				{
					_currentImageLerper.Halt();
					onLerpDone();
				}
			}
		}
	}

    void ShowThenHideUI()
    {
        // Restarting means every change keeps the panel visible for a full fadeStayTime.
        this.EnsureCoroutineStopped(ref showHideRoutine);
        showHideRoutine = StartCoroutine(_showThenHideUI());
    }

    System.Collections.IEnumerator _showThenHideUI()
    {
        mainGroup.alpha = 1f;
        uiShouldMove = true;

        yield return PausableWait.WaitForSecondsPausable(this, fadeStayTime);

        float elapsedTime = 0;
        float progress = 0;

        // Alpha is written before progress advances, so the first frame still shows 1. Time is
        // unscaled and counts only while the component is enabled. For example, with 0.25 s the
        // fade ends after about 0.25 s of enabled frames, and alpha is then forced to 0.
        while (progress <= 1)
        {
            if (this.enabled)
            {
                mainGroup.alpha = 1f - progress;
                progress = elapsedTime / FadeOutAnimDuration;
                elapsedTime += Time.unscaledDeltaTime;
            }

            yield return null;
        }

        mainGroup.alpha = 0f;
        uiShouldMove = false;
    }

	void onLerpDone()
	{
		// Snaps all three icons to their rest positions and stops the side lerps, so a change
		// interrupted by a new one never leaves icons mid-slide.
		_currentImageTransform.anchoredPosition = _currentImagePos;
		_prevImageTransform.anchoredPosition = _prevImagePos;
		_nextImageTransform.anchoredPosition = _nextImagePos;

		_prevImageLerper.Halt();
		_nextImageLerper.Halt();
		_animCycleLerper.Halt();

		_currentImageLerper.enabled = false;
		_prevImageLerper.enabled = false;
		_nextImageLerper.enabled = false;
		_animCycleLerper.enabled = false;

		// Completes the side and spare fades before disabling them; the current icon's fader is
		// left as it is.
		_prevImageFader.Complete();
		_nextImageFader.Complete();
		_animCycleFader.Complete();

		_prevImageFader.enabled = false;
		_nextImageFader.enabled = false;
		_animCycleFader.enabled = false;

		// The spare icon stays hidden between changes, and Configure reactivates it.
		AnimCycleImage.gameObject.SetActive(false);
	}

	void Update()
    {
		// The panel follows the player only with followPip, during the show window, while the
		// player is alive and farther than MIN_DISTANCE away.
		if (followPip && uiShouldMove && PlayerReference.PipAlive && Vector3.Distance(PlayerReference.PipTransform.position, mainRectTransform .position) > MIN_DISTANCE) {
			mainRectTransform.position = PlayerReference.PipTransform.position;
		}
    }
}
