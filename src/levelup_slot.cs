using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//handles behavior for a single slot in a machine for the level up UI
public class levelup_slot : MonoBehaviour {
	public Stat StatIncreased {
		get;
		private set;
	}

	public enum Stat {
		STR, DEF, AWR
	}

	
	public List<RectTransform> StatIcons;
	public int SpaceBetweenIcons;

	//factor of icon closeness to center that determines how 'dark' the icon is
	public float MaxDarkDistance = 200.0f;

	//top spin speed for this slot
	public float MaxSpinSpeed = 100.0f;
	//min spin speed for this slot
	public float MinSpinSpeed = 100.0f;

	//max speed that the selection will allow slot to stop at
	public float MaxSpeedForSelectionFinish = 150.0f;

	//rate of slowdown when spinning
	public float Deceleration = 100.0f;

	public float SpeedIncreasePerLevel = 10.0f;

	public LevelUpPanel.UICallback SelectionFinalizedCallback;

	public AudioClip slotchoosesound;
	public AudioClip slotactivatesound;

	public TMP_Text StatAmountText;
	public TMP_Text StatTypeText;

	public string TextAppearAnimation;

	public AudioSource _audioSource;

	private bool _motionStarted;

	private bool _wasSelected;

	private float _speed;
	public float CurrentSpeed { get { return _speed; } }

	private RectTransform _selectedIcon;

	private bool _selectionFinalized;

	private List<Image> _iconImages;

	private const string STR_ANIM = "STR";
	private const string DEF_ANIM = "DEF";
	private const string AWR_ANIM = "AWR";

	private const string STR_VISUAL = "STR";
	private const string DEF_VISUAL = "DEF";
	private const string AWR_VISUAL = "AWR";

	/// <summary>
	/// Must run before StartMotion; it clears selection state and lays icons out in a random order.
	/// </summary>
	public void ResetSlot() {
		_motionStarted = false;
		_selectedIcon = null;
		_wasSelected = false;
		_selectionFinalized = false;

		//shuffle icons so the order feels random at the start
		StatIcons.Shuffle();

		//keep handle on icons
		_iconImages = new List<Image>( StatIcons.Count );
		for ( int i = 0; i < StatIcons.Count; i++ ) {
			_iconImages.Add( StatIcons[i].GetComponent<Image>() );
		}

		//scoot these icons up nicely so we've got even spacing
		int offsetLeader = ( StatIcons.Count - 1 ) / 2;

		//scoot icons and color them appropriately
		for ( int i = 0; i < StatIcons.Count; i++ ) {
			setIconPos( i, ( offsetLeader - i ) * SpaceBetweenIcons );
		}
	}

	private void setIconPos(int iconIndex, float yPos ) {
		//move icon
		StatIcons[iconIndex].SetAnchoredY( yPos );

		//set icon color according to how close to the center it is
		Image icon = _iconImages[iconIndex];
		Color iconColor = icon.color;

		// Brightness falls linearly from 1 at the centre to 0 at MaxDarkDistance and stays 0
		// beyond it; e.g. at distance 100 of 200 it is 0.5.
		float darkness = Easing.Linear( Mathf.Min( Mathf.Abs( yPos ), MaxDarkDistance ), 1.0f, -1.0f, MaxDarkDistance );

		iconColor.r = darkness;
		iconColor.g = darkness;
		iconColor.b = darkness;

		icon.color = iconColor;
	}

	public void StartMotion() {
		_motionStarted = true;
	}

	public void Select() {
		_wasSelected = true;

		_audioSource.PlayOneShot( slotactivatesound, 1.0f * AudioSfxController.GetSfxVolume() );

	}

	private void FixedUpdate() {
		if ( !_motionStarted || _selectionFinalized ) {
			return;
		}

		//keep spinning until selected
		if ( !_wasSelected ) {
			// While unselected the speed is recomputed each tick, rising by SpeedIncreasePerLevel
			// for each hero level.
			_speed = MaxSpinSpeed + SpeedIncreasePerLevel * GlobalStats.globstats.HeroStats.Level;
		//slow down once selected
		} else {
			_speed = MathExtensions.Approach( _speed, MinSpinSpeed, Deceleration * Time.fixedDeltaTime );
		}

		//how far the icons will move this frame
		float motion = _speed * Time.fixedDeltaTime;

		//check if selected icon is close enough to the lock position to coast it to it, return early if so
		if ( _selectedIcon != null && _selectedIcon.anchoredPosition.y - motion <= 0.0f ) {
			finalizeSelection();

			return;
		}

		//spin
		for ( int i = 0; i < StatIcons.Count; i++ ) {
			float leftX = StatIcons[i].anchoredPosition.y - motion;

			//check if it would go off screen
			if ( leftX <= -SpaceBetweenIcons * ( StatIcons.Count / 2 + 1 ) ) {
				leftX += SpaceBetweenIcons * StatIcons.Count; //go back around
			}

			setIconPos( i, leftX );
		}

		//transition from spin to slowdown
		if ( _wasSelected && _selectedIcon == null && _speed <= MaxSpeedForSelectionFinish ) {
			//decide which icon we've stopped on
			for ( int i = 0; i < StatIcons.Count; i++ ) {
				//if last item, the last is all
				if ( i + 1 < StatIcons.Count ) {
					// The chosen icon is the one at or above the centre whose next icon in the
					// list is below it; if none matches, the last icon is taken.
					if ( StatIcons[i].anchoredPosition.y >= 0 && StatIcons[i + 1].anchoredPosition.y < 0 ) {
						_selectedIcon = StatIcons[i];

						break;
					}
				} else {
					_selectedIcon = StatIcons[i];
				}
			}
		}
	}

	//finalize the selection, show name and value, notify callback
	private void finalizeSelection() {
		_selectionFinalized = true;

		//scoot this slot up so the icon is centered
		alignToSelectedIcon();

		_audioSource.PlayOneShot( slotchoosesound, 1.0f * AudioSfxController.GetSfxVolume() );

		// The stat comes from the icon's object name: names with "STR" win, then "DEF", and
		// anything else counts as awareness.
		bool isStr = _selectedIcon.name.Contains( STR_ANIM );
		bool isDef = !isStr && _selectedIcon.name.Contains( DEF_ANIM );

		if ( isStr ) {
			StatTypeText.text = LocalizationManager.GetLocalizedText( STR_VISUAL, gameObject.name );
			// The +3 is written straight to the persistent hero stats as each slot finalizes.
			GlobalStats.globstats.HeroStats.PersistentStats.Strength += 3;

			StatIncreased = Stat.STR;
		} else if ( isDef ) {
			StatTypeText.text = LocalizationManager.GetLocalizedText( DEF_VISUAL, gameObject.name );
			GlobalStats.globstats.HeroStats.PersistentStats.Defense += 3;

			StatIncreased = Stat.DEF;
		} else {
			StatTypeText.text = LocalizationManager.GetLocalizedText( AWR_VISUAL, gameObject.name );
			GlobalStats.globstats.HeroStats.PersistentStats.Awareness += 3;

			StatIncreased = Stat.AWR;
		}
		StatAmountText.text = "+" + 3;

		//text shows animation
		StatAmountText.GetComponent<Animator>().Play( TextAppearAnimation );

		if ( SelectionFinalizedCallback != null ) {
			SelectionFinalizedCallback();
		}
	}

	//moving all the icons around to derive the correct icon positions
	private void alignToSelectedIcon() { 
		//find the origin first
		int selectedIndex = 0;
		for ( int i = 0; i < StatIcons.Count; i++ ) {
			if ( StatIcons[i] == _selectedIcon ) {
				selectedIndex = i;

				break;
			}
		}

		//derive everyone else's position by 1) their relative position to how far they'll need to move to be in their intended slot
		for ( int i = 0; i < StatIcons.Count; i++ ) {
			int moveAmount = selectedIndex - i;
			// Offsets are wrapped into the shortest way round the loop; with 3 icons, an offset of
			// 2 becomes -1, so every icon ends within one spacing of the centre.
			if ( Mathf.Abs( moveAmount ) > StatIcons.Count / 2 ) {
				if ( moveAmount < 0 ) {
					moveAmount += StatIcons.Count;
				} else {
					moveAmount -= StatIcons.Count;
				}
			}

			setIconPos( i, moveAmount * SpaceBetweenIcons );
		}
	}
}
