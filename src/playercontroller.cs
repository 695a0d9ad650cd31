/*
 * Turns player input into player state on each physics tick: movement, jump hold, item selection,
 * aura cycling, throw aiming, buffered and charged attacks, and sprint mode. Start caches the
 * throw-aim and sprint preferences, and onOptionChanged refreshes them when an option changes.
 * FixedUpdate runs nothing after its timers until a 0.35-second input lock ends. After that, it
 * either opens the item wheel or processes every other input that tick. Aim state flows through
 * the player component's fields, and DirectAimRangeMultiplier reads the stick peak recorded here.
 */
using Rewired;
using UnityEngine;
using Random = UnityEngine.Random;

// Token: 0x02000219 RID: 537
public class playercontroller : MonoBehaviour, IPausable {
	
	// Token: 0x060013FE RID: 5118 RVA: 0x000424B8 File Offset: 0x000406B8
	private void Start() {
		player = base.GetComponent<player>();
		FX = base.GetComponent<hit_script>();
		_keyboardAimSpeed = KeyboardMinAimSpeed;
		_attackBufferTimer = new Timer(AttackBufferWindow, false, true, null);
		// The buffer and aura timers are completed at once so they start idle. A running (not
		// completed) attack buffer means a press is waiting to fire.
		_attackBufferTimer.complete();
		_cycleAuraCooldown = new Timer(CycleAuraCooldown, false, true, null);
		_cycleAuraCooldown.complete();
		_initialInputLockTimer = new Timer(0.35f, false, true, null);
		_keyboardDirectAim = PlayerPrefs.GetInt("THROW_KEYBOARD", 0) == 1;
		_controllerDirectAim = PlayerPrefs.GetInt("THROW_CONTROLLER", 1) == 1;
		// SPRINT value 2 is the toggle mode in checkSideStepAndSprint. Here the toggle state saved
		// under TOGGLE_SPRINT is restored.
		if (PlayerPrefs.GetInt("SPRINT", 1) == 2) {
			if (PlayerPrefs.GetInt(TOGGLE_SPRINT_KEY, 0) == 0) {
				player.Sprinting = false;
			} else {
				player.Sprinting = true;
			}
		}
		GlobalEvents.Listen("OPTION", this, onOptionChanged);
	}
	
	// Token: 0x060013FF RID: 5119 RVA: 0x0004259E File Offset: 0x0004079E
	public void IgnoreItemSelect() {
		// Blocks item selection until AllowItemSelect is called. The block is lifted only at the
		// end of a later FixedUpdate.
		_ignoreItemSelect = true;
		_canEnableItemSelect = false;
	}
	
	// Token: 0x06001400 RID: 5120 RVA: 0x000425AF File Offset: 0x000407AF
	public void AllowItemSelect() {
		_canEnableItemSelect = true;
	}

	// Token: 0x17000302 RID: 770
	// (get) Token: 0x06001401 RID: 5121 RVA: 0x000425B8 File Offset: 0x000407B8
	public float DirectAimRangeMultiplier {
		get {
			// Returns the stick deflection, clamped to 0.25–1 with anything above 0.9 snapped to
			// 1. The peak is held until the deflection has stayed below it for
			// TimeToLowerDirectAim. Example: peak 1.0, stick eases to 0.5; after just over 0.167 s
			// of calls, the getter returns 0.5.
			float num = _directAimTargetPos.magnitude;
			
			if (num > 0.9f) {
				num = 1f;
			} else if (num < 0.25f) {
				num = 0.25f;
			}
			
			if (num < _maxDirectAimMultHit) {
				// Time is added once per getter call, so the hold period depends on how often the
				// property is read.
				_timeUnderMaxDirectAim += Time.fixedDeltaTime;
			}
			
			if (num > _maxDirectAimMultHit || _timeUnderMaxDirectAim > TimeToLowerDirectAim) {
				_maxDirectAimMultHit = num;
				_timeUnderMaxDirectAim = 0f;
			}
			
			return _maxDirectAimMultHit;
		}
	}

	// Token: 0x17000303 RID: 771
	// (get) Token: 0x06001402 RID: 5122 RVA: 0x0004262C File Offset: 0x0004082C
	// (set) Token: 0x06001403 RID: 5123 RVA: 0x00042649 File Offset: 0x00040849
	public bool Interacting {
		get {
			// True for 0.05 s after being set true; FixedUpdate counts it down.
			return _interactCooldown > 0f;
		}
		set {
			if (value) {
				_interactCooldown = 0.05f;
			} else {
				_interactCooldown = -1f;
			}
		}
	}
	
	// Token: 0x06001404 RID: 5124 RVA: 0x0004265F File Offset: 0x0004085F
	public void SetInCutsceneControl() {
		// Stops charge-attack accumulation for 0.1 s.
		_inCutsceneNoControl = 0.1f;
	}

	// Token: 0x06001405 RID: 5125 RVA: 0x0004266C File Offset: 0x0004086C
	private void FixedUpdate() {
		// Cleared every tick, so moving holds only this tick's input. Its y is 1 only on the tick
		// jump begins.
		moving.x = (moving.y = 0f);
		_cycleAuraCooldown.update();
		
		if (attackdelay >= 0f) {
			// Falls at 5.8 per second, so the 0.95 set after an attack blocks the next one for
			// about 0.16 s.
			attackdelay -= Time.fixedDeltaTime * 5.8f;
		}

		// The return skips all later steps, including the interact countdown and lifting the
		// item-select block.
		if (!_initialInputLockTimer.Completed) {
			_initialInputLockTimer.update();
			return;
		}
		
		// While the wheel button is pressed, the else branch is skipped, so no movement, aiming or
		// attack input is read that tick.
		if (!_ignoreItemSelect && player.CanControlHero && InputHelper.OpenItemWheel && GameHudScreen.Instance.ChildScreen == null) {
			if (player.Inventory.DiscoveredItem("Stone") || player.Inventory.DiscoveredItem("Light Berry") || player.Inventory.DiscoveredItem("Sticky Fruit") || player.Inventory.DiscoveredItem("Pungent Fruit")) {
				GameHudScreen.Instance.PushScreen("Choose Item", null);
			}
		} else {
			bool directAim = false;
			bool useDirectAimOnThisDevice = (AllowDirectAim && (InputHelper.IsUsingController ? _controllerDirectAim : _keyboardDirectAim));
			if (player.CanControlHero) {
				if (InputHelper.CyclePrev) {
					// The first tick of a press selects at once unless selection is blocked. After
					// more than 40 held ticks, it repeats every 7 ticks (ticks 42, 49, 56…); that
					// repeat branch does not check _ignoreItemSelect.
					if (!_ignoreItemSelect && _leftSelectHeldTime == 0 || _leftSelectHeldTime > 40 && _leftSelectHeldTime % 7 == 0) {
						player.Inventory.SelectPreviousItem();
					}
					_leftSelectHeldTime++;
					_rightSelectHeldTime = 0;
				} else if (InputHelper.CycleNext) {
					if (!_ignoreItemSelect && _rightSelectHeldTime == 0 || _rightSelectHeldTime > 40 && _rightSelectHeldTime % 7 == 0) {
						player.Inventory.SelectNextItem();
					}
					_leftSelectHeldTime = 0;
					_rightSelectHeldTime++;
				} else {
					_leftSelectHeldTime = 0;
					_rightSelectHeldTime = 0;
				}
				
				if (InputHelper.Item1) {
					player.Inventory.SelectItem(0, false);
				} else if (InputHelper.Item2) {
					player.Inventory.SelectItem(1, false);
				} else if (InputHelper.Item3) {
					player.Inventory.SelectItem(2, false);
				} else if (InputHelper.Item4) {
					player.Inventory.SelectItem(3, false);
				}

				if (!useDirectAimOnThisDevice) {
					// Without direct aim, pushing the cycle axes past 0.75 opens the wheel, with
					// movement navigation turned off.
					if (InputHelper.CycleHorizontal > 0.75f || InputHelper.CycleHorizontal < -0.75f || InputHelper.CycleVertical > 0.75f || InputHelper.CycleVertical < -0.75f) {
						if (GameHudScreen.Instance.ChildScreen == null) {
							if (player.Inventory.DiscoveredItem("Stone") || player.Inventory.DiscoveredItem("Light Berry") || player.Inventory.DiscoveredItem("Sticky Fruit") || player.Inventory.DiscoveredItem("Pungent Fruit")) {
								(GameHudScreen.Instance.PushScreen("Choose Item", null) as ChooseItemScreen).NavigateWithMovementInputs = false;
							}
						}
					}
					directAim = InputHelper.ThrowBegin;
					_throwHeld = InputHelper.ThrowHeld;
				} else {
					_directAimTargetPos.x = InputHelper.DirectAimHorizontal;
					_directAimTargetPos.y = InputHelper.DirectAimVertical;
					directAim = _throwHeld;
					
					// Hysteresis: throw hold starts when the stick passes 0.25 and ends only when
					// it drops below 0.15, so small wobbles do not flicker it.
					if (!_throwHeld) {
						if (_directAimTargetPos.magnitude > 0.25f) {
							_throwHeld = true;
						}
					} else if (_directAimTargetPos.magnitude < 0.15f) {
						_throwHeld = false;
					}
					
					// directAim carries last tick's _throwHeld, so this is true only on the tick
					// the hold starts.
					directAim = !directAim && _throwHeld;
				}
			}
			
			if (directAim) {
				// A new throw resets the peak tracked by DirectAimRangeMultiplier.
				_maxDirectAimMultHit = 0f;
				_timeUnderMaxDirectAim = 0f;
			}
			
			bool sideStepping = player.IsSideStepping;
			bool sideStepFroze = player.IsSideStepFrozen;
			if (player.control) {
				// Aura cycling needs a live, non-striking companion, an idle cooldown and an
				// inactive HeadPip.
				if (PlayerReference.PipAlive && !PlayerReference.PipScript.strikestarted && _cycleAuraCooldown.Completed && !player.HeadPip.activeInHierarchy) {
					if (InputHelper.ChangeAuraNext) {
						PlayerReference.PipScript.ChangeAura(1);
						_cycleAuraCooldown.resetAndStart();
					} else if (InputHelper.ChangeAuraPrev) {
						PlayerReference.PipScript.ChangeAura(-1);
						_cycleAuraCooldown.resetAndStart();
					}
				}
				if (player.CanControlHero && !sideStepping && !sideStepFroze) {
					if (InputHelper.HorizontalAxis != 0) {
						moving.x = InputHelper.HorizontalAxis;
					}
					if (InputHelper.JumpBegin) {
						moving.y = 1f;
					}
					if (InputHelper.JumpHeld && player.headcollision && InputHelper.VerticalAxis >= 0) {
						player.timernoground = 18f;
					}
				}
			}
			// Computed outside the control checks so it is cleared whenever control is lost.
			holdingJump = player.CanControlHero && !sideStepping && !sideStepFroze && InputHelper.JumpHeld;
			_attackBufferTimer.update();
			if (player.CanControlHero) {
				float raw_vertical = InputHelper.VerticalAxisRaw;
				if (raw_vertical > KeyboardAimUpBoostCutoff) {
					isholding_up += Time.fixedDeltaTime;
				} else {
					isholding_up = 0f;
				}
				if (player.chargingthrow > 0f) {
					if (useDirectAimOnThisDevice && _throwHeld) {
						if (directAim) {
							_directAimCursorPos = _directAimTargetPos;
						}
						player.UsingDirectAim = true;
					}
					if (!player.UsingDirectAim) {
						if (Mathf.Abs(raw_vertical) > Mathf.Epsilon) {
							// On the first aiming tick with up held past the cutoff, the level
							// jumps to MinAimLevel × KeyboardAimUpBoostAmt (default −90 × 0.6 =
							// −54).
							if (!_isAiming && raw_vertical > KeyboardAimUpBoostCutoff) {
								player.CurrentAimLevel = MinAimLevel * KeyboardAimUpBoostAmt;
							} else {
								// Positive vertical input lowers the level toward MinAimLevel.
								// Speed ramps from KeyboardMinAimSpeed to KeyboardAimSpeed at
								// KeyboardAimAcceleration (20 to 50 in 0.6 s by default).
								player.CurrentAimLevel = Mathf.Clamp(player.CurrentAimLevel + _keyboardAimSpeed * -raw_vertical * Time.fixedDeltaTime, MinAimLevel, MaxAimLevel);
							}
							player.UsingDirectAim = false;
							DirectAimCursor.gameObject.SetActive(false);
							_keyboardAimSpeed = Mathf.Min(KeyboardAimSpeed, _keyboardAimSpeed + KeyboardAimAcceleration * Time.fixedDeltaTime);
						} else {
							_keyboardAimSpeed = KeyboardMinAimSpeed;
						}
					} else {
						// The direction uses last tick's cursor before it moves toward the stick
						// at DirectAimCursorSpeed.
						player.CurrentAimDirection = _directAimCursorPos.normalized;
						_directAimCursorPos = Vector2.MoveTowards(_directAimCursorPos, _directAimTargetPos, DirectAimCursorSpeed * Time.fixedDeltaTime);
						DirectAimCursor.gameObject.SetActive(true);
						DirectAimCursor.SetLocalPosition2D(_directAimCursorPos * DirectAimCursorPosMultiplier);
					}
					_isAiming = true;
				} else if (player.UsingDirectAim) {
					_isAiming = false;
					player.UsingDirectAim = false;
					_directAimCursorPos = Vector2.zero;
					_directAimTargetPos = Vector2.zero;
					DirectAimCursor.gameObject.SetActive(false);
				} else {
					_isAiming = false;
					_keyboardAimSpeed = KeyboardMinAimSpeed;
				}
				
				if (!sideStepping) {
					player.holdingkeydown = InputHelper.VerticalAxisRaw < -0.45f;
					// Attack fires on a press, on a still-running buffer, or on release of a
					// charge between 18 and 46 (0.36–0.92 s at 50 per second).
					if (attackdelay <= 0f && (InputHelper.Attack || !_attackBufferTimer.Completed || (!InputHelper.AttackHeld && player.charging_attack > 18f && player.charging_attack < 46f))) {
						FX.GetComponent<hit_script>().OnAttack();
						attackdelay = 0.95f;
					} else {
						// A release at full charge fires even though the previous condition
						// failed, and it resets the charge.
						if (!InputHelper.AttackHeld && player.charging_attack >= 46f) {
							player.charging_attack = 0f;
							FX.GetComponent<hit_script>().OnAttack();
							attackdelay = 0.95f;
						} else if (InputHelper.Attack) {
							// A press during attackdelay is buffered for AttackBufferWindow
							// instead of lost.
							_attackBufferTimer.resetAndStart();
						}
					}
					
					// Charge builds only while held, with the ChargeAttack upgrade for this world
					// and no cutscene lock.
					if (_inCutsceneNoControl <= 0f && InputHelper.AttackHeld && SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.ChargeAttack, RoomLoadingManager.GetCurrentWorldName()) > 0) {
						player.charging_attack += Time.fixedDeltaTime * 50f;
					} else if (player.charging_attack < 46f) {
						// A full charge of 46 or more is kept after release so the check above
						// fires on the next tick.
						player.charging_attack = 0f;
					}
				} else {
					player.holdingkeydown = false;
					// During a sidestep, presses are only buffered, so one can fire right after
					// the sidestep.
					if (InputHelper.Attack) {
						_attackBufferTimer.resetAndStart();
					}
				}
				
				if (directAim && !startchargethrow) {
					startchargethrow = true;
				}
				
				// A throw is held only while the selected item has quantity above zero.
				if (startchargethrow && _throwHeld && player.Inventory.SelectedItem.Quantity > 0 && !InputHelper.CancelThrow) {
					player.isholdingthrow = true;
				} else if (InputHelper.CancelThrow || GlobalStats.globstats.cutscene_is_ON) {
					startchargethrow = false;
					player.CurrentAimDirection = Vector2.zero;
					player.CurrentAimLevel = 0f;
					player.chargingthrow = 0f;
					player.isholdingthrow = false;
				} else {
					player.isholdingthrow = false;
					startchargethrow = false;
				}
				
				// Sprint handling needs the Dash upgrade in the current world.
				if (SaveData.GetUpgradeCountForWorld(UpgradeType.UpgradeCategory.Dash, RoomLoadingManager.GetCurrentWorldName()) > 0) {
					checkSideStepAndSprint(sideStepping, sideStepFroze);
				}
				
				if (_inCutsceneNoControl > 0f) {
					_inCutsceneNoControl -= Time.fixedDeltaTime;
				}
			}
		}
		
		if (_interactCooldown > 0f) {
			_interactCooldown -= Time.fixedDeltaTime;
		}
		
		// Done last so a block set by IgnoreItemSelect covers this whole tick.
		if (_ignoreItemSelect && _canEnableItemSelect) {
			_ignoreItemSelect = false;
		}
	}
	
	// Token: 0x06001406 RID: 5126 RVA: 0x00042B64 File Offset: 0x00040D64
	private void checkSideStepAndSprint(bool sideStepping, bool sideStepFroze) {
		if (!player.Sprinting) {
			if (!sideStepping && !sideStepFroze) {
				// Mode 1 (the default) sprints unless the key is held; other non-2 values sprint
				// only while it is held.
				switch (PlayerPrefs.GetInt("SPRINT", 1)) {
					default:
						if (!(!InputHelper.SprintHeld))
						{
							player.Sprinting = true;
						}
						break;
					case 1:
						if (!InputHelper.SprintHeld)
						{
							player.Sprinting = true;
						}
						break;
					// Toggle mode flips on each press and saves the state so Start and
					// onOptionChanged can restore it.
					case 2:
						if (InputHelper.SprintBegin) {
							player.Sprinting = true;
							PlayerPrefs.SetInt(TOGGLE_SPRINT_KEY, 1);
						}
						break;
				}
			}
		} else {
			// Ending a sprint does not check sidestep state.
			switch (PlayerPrefs.GetInt("SPRINT", 1)) {
				default:
					if (!InputHelper.SprintHeld)
					{
						player.Sprinting = false;
					}
					break;
				case 1:
					if (InputHelper.SprintHeld)
					{
						player.Sprinting = false;
					}
					break;
				case 2:
					if (InputHelper.SprintBegin) {
						player.Sprinting = false;
						PlayerPrefs.SetInt(TOGGLE_SPRINT_KEY, 0);
					}
					break;
			}
		}
	}
	
	// Token: 0x06001407 RID: 5127 RVA: 0x00042CD3 File Offset: 0x00040ED3
	private void onOptionChanged(EventNotifier.Event e) {
		string optionName = ((OptionsValueChangedEvent)e).OptionName;
		if (optionName == "THROW_KEYBOARD") {
			_keyboardDirectAim = PlayerPrefs.GetInt("THROW_KEYBOARD", 0) == 1;
		} else if (optionName == "THROW_CONTROLLER") {
			_controllerDirectAim = PlayerPrefs.GetInt("THROW_CONTROLLER", 1) == 1;
		} else if (optionName == "SPRINT" && PlayerPrefs.GetInt("SPRINT", 1) == 2) {
			if (PlayerPrefs.GetInt(TOGGLE_SPRINT_KEY, 0) == 0) {
				player.Sprinting = false;
			} else {
				player.Sprinting = true;
			}
		}
	}
	
	// Token: 0x0400E16E RID: 57710
	public Vector2 moving;

	// Token: 0x0400E16F RID: 57711
	[HideInInspector]
	public bool holdingJump;

	// Token: 0x0400E170 RID: 57712
	public float attackdelay;

	// Token: 0x0400E171 RID: 57713
	public AudioClip emptyammo;

	// Token: 0x0400E172 RID: 57714
	public Transform DirectAimCursor;

	// Token: 0x0400E173 RID: 57715
	public float DirectAimCursorPosMultiplier;

	// Token: 0x0400E174 RID: 57716
	public float DirectAimCursorSpeed;

	// Token: 0x0400E175 RID: 57717
	public bool AllowDirectAim;

	// Token: 0x0400E176 RID: 57718
	public player player;
	
	// Token: 0x0400E177 RID: 57719
	public float KeyboardAimSpeed = 50f;

	// Token: 0x0400E178 RID: 57720
	public float KeyboardMinAimSpeed = 20f;

	// Token: 0x0400E179 RID: 57721
	public float KeyboardAimAcceleration = 50f;

	// Token: 0x0400E17A RID: 57722
	public float KeyboardAimUpBoostAmt = 0.6f;

	// Token: 0x0400E17B RID: 57723
	public float KeyboardAimUpBoostCutoff = 0.75f;

	// Token: 0x0400E17C RID: 57724
	public float MaxAimLevel = 90f;

	// Token: 0x0400E17D RID: 57725
	public float MinAimLevel = -90f;

	// Token: 0x0400E17E RID: 57726
	public float TimeToLowerDirectAim = 0.167f;

	// Token: 0x0400E17F RID: 57727
	public float CycleAuraCooldown = 0.1f;

	// Token: 0x0400E180 RID: 57728
	public float AttackBufferWindow = 0.3f;

	// Token: 0x0400E181 RID: 57729
	public const string STONE = "Stone";

	// Token: 0x0400E182 RID: 57730
	public const string LIGHT_BERRY = "Light Berry";

	// Token: 0x0400E183 RID: 57731
	public const string STICKY_FRUIT = "Sticky Fruit";

	// Token: 0x0400E184 RID: 57732
	public const string STINKY_FRUIT = "Pungent Fruit";

	// Token: 0x0400E185 RID: 57733
	private bool _controllerDirectAim = true;

	// Token: 0x0400E186 RID: 57734
	private hit_script FX;

	// Token: 0x0400E187 RID: 57735
	private int _leftSelectHeldTime;

	// Token: 0x0400E188 RID: 57736
	private int _rightSelectHeldTime;

	// Token: 0x0400E189 RID: 57737
	private bool startchargethrow;

	// Token: 0x0400E18A RID: 57738
	private Vector2 _directAimCursorPos;

	// Token: 0x0400E18B RID: 57739
	private Vector2 _directAimTargetPos;

	// Token: 0x0400E18C RID: 57740
	private float _keyboardAimSpeed;

	// Token: 0x0400E18D RID: 57741
	public bool _isAiming;

	// Token: 0x0400E18E RID: 57742
	public float isholding_up;

	// Token: 0x0400E18F RID: 57743
	private float _interactCooldown = -1f;

	// Token: 0x0400E190 RID: 57744
	private Timer _attackBufferTimer;

	// Token: 0x0400E191 RID: 57745
	private bool _throwHeld;

	// Token: 0x0400E192 RID: 57746
	private float _maxDirectAimMultHit;

	// Token: 0x0400E193 RID: 57747
	private float _timeUnderMaxDirectAim;

	// Token: 0x0400E194 RID: 57748
	private bool _ignoreItemSelect;

	// Token: 0x0400E195 RID: 57749
	private bool _canEnableItemSelect;

	// Token: 0x0400E196 RID: 57750
	private Timer _cycleAuraCooldown;

	// Token: 0x0400E197 RID: 57751
	private bool _keyboardDirectAim;

	// Token: 0x0400E198 RID: 57752
	private float _inCutsceneNoControl;

	// Token: 0x0400E199 RID: 57753
	private Timer _initialInputLockTimer;
	
	/// <summary>
	/// Same value as the 0.35 literal used for _initialInputLockTimer in Start.
	/// </summary>
	private const float INITIAL_INPUT_LOCK = 0.35f;
	
	/// <summary>
	/// Matches the 40-tick threshold for repeating item cycling.
	/// </summary>
	private const int HOLD_TIME = 40;

	private const int HOLD_INTERVAL = 7;

	/// <summary>
	/// Matches the 18 lower bound for a released charge attack.
	/// </summary>
	private const float MIN_CHARGE_ATTACK = 18f;

	private const string TOGGLE_SPRINT_KEY = "TOGGLE_SPRINT";

	/// <summary>
	/// Matches the 0.1 set by SetInCutsceneControl.
	/// </summary>
	private const float CUTSCENE_CHARGE_ATK_DELAY = 0.1f;
}
