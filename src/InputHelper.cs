/*
 * Wraps the Rewired player with id 0 as the game's one input source. The numeric action ids and
 * deadzones feed the public properties, which read buttons and axes through private helpers that
 * return false or zero while TutorialManager.InTutorial is set. A second path turns a mapped
 * action into an InputVisualData: it resolves the current controller type, takes the matching
 * ActionElementMap, and looks it up in a two-level dictionary loaded from the "AllInputVisualMaps"
 * resource. That path shares the _aems and _elementTargets buffers and the cached last-used
 * controller, so IsActionMapped reads whatever controller GetCurrentControllerType last stored.
 */
using UnityEngine;

using Rewired;
using System.Collections.Generic;

public static class InputHelper
{

	/// <summary>
	/// Loaded at most once by EnsureInputVisualDictionary, on the first visual lookup;
	/// _inputVisuals is the dictionary built from it, keyed by controller type and then element id.
	/// </summary>
	private static InputVisualCollection _loadedInputVisualCollection;

	#region Singleton Values
	///
	/// The Rewired Player
	/// 
	private static Player _rePlayer;
	/// <summary>
	/// Cache written only by GetCurrentControllerType; while the last active controller stays the
	/// same, the cached type is returned without classifying the controller again.
	/// </summary>
	private static Controller _lastUsedController;
	private static InputVisualMapData.ControllerType _lastUsedControllerType;
    private static Dictionary<InputVisualMapData.ControllerType, Dictionary<int, InputVisualData>> _inputVisuals;
	/// <summary>
	/// The first gamepad template found whose controller is a Joystick; once set, it is reused for
	/// every later gamepad lookup.
	/// </summary>
	private static IControllerTemplate _template;
    /// <summary>
    /// When the template gives no element target for this element identifier on a Playstation pad,
    /// PS4_TOUCHPAD_MAP is used as the dictionary key instead.
    /// </summary>
    private static int PS4_TOUCHPAD_IDENTIFIER = 15;
    private static int PS4_TOUCHPAD_MAP = -9999;
	public enum DirectionWeight
	{
		None,
		Vertical,
		Horizontal
	}

	public enum Direction
	{
		None,
		Left,
		Up,
		Right,
		Down
	}

	#endregion
	///
	/// The ID of our Player
	/// 
	private const	int		PLAYER_ID = 0;

	///
	/// Actions
	/// 
	private const	int		MOVE_HORIZONTAL = 0;
	private const	int		MOVE_VERTICAL = 1;
	private const 	int 	JUMP = 2;
	private const 	int 	ATTACK = 3;
	public const	int		COMPANIONATTACK = 25;
	private const	int		ATTACKHELD		= 8; // Unused
	private const 	int		SIDESTEP		= 22;
	private const 	int 	CHANGEAURANEXT 	= 23;
	private const 	int 	CHANGEAURAPREV 	= 24;
	private const 	int 	THROW			= 4;
	private const 	int 	CANCEL_THROW 	= 13;
	private const 	int 	PAUSE 			= 7;
	private const 	int 	PAUSE_ALT 		= 17;		// Alternate PAUSE
	private const 	int 	CYCLE_RIGHT		= 9;
	private const 	int 	CYCLE_LEFT 		= 10;
	private const 	int 	CYCLE_HORIZ    	= 11;
	private const	int		CYCLE_VERT  	= 12;
	private const	int		QUIT			= 16; 	// PC Only
	private const	int		OPEN_ITEM_WHEEL = 38; // PC Only
	private const 	int 	UI_HORIZONTAL 	= 26;
	private const 	int 	UI_VERTICAL 	= 27;
	private const 	int 	UI_SUBMIT 		= 28;
	private const 	int 	UI_CANCEL 		= 29;
	private const	int		ITEM_1			= 30;
	private const	int		ITEM_2			= 31;
	private const	int		ITEM_3			= 32;
	private const	int		ITEM_4			= 33;
	public const	int		INTERACT		= 39;
	private const   int     UI_NAV_UP       = 34;
	private const   int     UI_NAV_DOWN     = 37;
	private const   int     UI_NAV_LEFT     = 36;
	private const   int     UI_NAV_RIGHT    = 35;
	private const   int     UI_CYCLE_LEFT   = 40;
	private const   int     UI_CYCLE_RIGHT  = 41;
	private const   int     UI_INFO         = 42;
	private const   int     UI_CLEAR        = 43;
	private const   int     ALT_HELD        = 44;
	private const   int     MINIMAP_TOGGLE  = 45;
	private const   int     UI_ZOOMMAP      = 46;

	/// <summary>
	/// Values below these magnitudes read as zero in GetAxisRaw and GetAxisNormalized; direct aim
	/// uses a far smaller threshold than movement.
	/// </summary>
	private const	float	MOVEMENT_AXIS_DEADZONE	= 0.25f;
	private const	float	RAW_AXIS_DEADZONE		= 0.2f;
	private const	float	DIRECT_AIM_DEADZONE		= 0.005f;

	#region Public Members
	///
	/// Getters for raw/normalized horizontal and vertical axis
	/// 
	public static float 	HorizontalAxis 			{ get { return GetAxisRaw(MOVE_HORIZONTAL, MOVEMENT_AXIS_DEADZONE); } }
	/// <summary>
	/// Unlike HorizontalAxis this is collapsed to -1, 0 or 1; VerticalAxisRaw keeps the analog
	/// value with a smaller deadzone.
	/// </summary>
	public static int 	VerticalAxis 			{ get { return GetAxisNormalized(MOVE_VERTICAL, MOVEMENT_AXIS_DEADZONE); } }
	public static float 	VerticalAxisRaw			{ get { return GetAxisRaw(MOVE_VERTICAL, RAW_AXIS_DEADZONE); } }

	///
	/// Playery getters
	/// 
	public static bool 	JumpBegin		{ get { return GetButtonBegin(JUMP); } }
	public static bool 	JumpHeld		{ get { return GetButtonHeld(JUMP); } }
	public static bool	Attack			{ get { return GetButtonBegin(ATTACK); } }
	public static bool	CompanionAttack	{ get { return GetButtonBegin(COMPANIONATTACK); } }
	public static bool 	SideStepBegin	{ get { return GetButtonBegin(SIDESTEP); } }
	public static bool 	SideStepReleased { get { return GetButtonReleased(SIDESTEP); } }
	/// <summary>
	/// Side-step and sprint read the same action id, so SprintBegin and SideStepBegin always agree.
	/// </summary>
	public static bool 	SprintHeld		{ get { return GetButtonHeld(SIDESTEP); } }
	public static bool 	SprintBegin		{ get { return GetButtonBegin(SIDESTEP); } }
	public static bool 	ChangeAuraNext	{ get { return GetButtonBegin(CHANGEAURANEXT); } }
	public static bool 	ChangeAuraPrev	{ get { return GetButtonBegin(CHANGEAURAPREV); } }
	public static bool	AttackHeld		{ get { return GetButtonHeld(ATTACK); } }
	public static bool 	ThrowBegin		{ get { return GetButtonBegin(THROW); } }
	public static bool 	ThrowHeld		{ get { return GetButtonHeld(THROW); } }
	public static bool 	CancelThrow		{ get { return GetButtonBegin(CANCEL_THROW); } }
	public static bool 	Confirm			{ get { return GetButtonBegin(UI_SUBMIT); } }
	public static bool 	ConfirmHeld		{ get { return GetButtonHeld(UI_SUBMIT); } }
	public static bool 	Cancel			{ get { return GetButtonBegin(UI_CANCEL); } }
	public static bool 	CancelHeld		{ get { return GetButtonHeld(UI_CANCEL); } }
	/// <summary>
	/// A pause press is ignored while the ALT_HELD action is down.
	/// </summary>
	public static bool 	Pause			{ get { return GetButtonBegin(PAUSE) && !AltHeld; } }
	public static bool 	PauseAlt		{ get { return GetButtonBegin(PAUSE_ALT) && !AltHeld; } }
	public static bool  AltHeld			{ get { return GetButtonHeld(ALT_HELD); } }
	public static bool  PauseAltShortPress { get { return GetButtonShortPress(PAUSE_ALT); } }
	public static bool	Quit			{ get { return GetButtonBegin(QUIT); } }
	public static bool	OpenItemWheel	{ get { return GetButtonBegin(OPEN_ITEM_WHEEL); } }
	public static bool  ItemWheelHeld    { get { return GetButtonHeld(OPEN_ITEM_WHEEL); } }
	public static bool 	Item1			{ get { return GetButtonBegin(ITEM_1); } }
	public static bool 	Item2			{ get { return GetButtonBegin(ITEM_2); } }
	public static bool 	Item3			{ get { return GetButtonBegin(ITEM_3); } }
	public static bool 	Item4			{ get { return GetButtonBegin(ITEM_4); } }
	public static bool 	CycleNext		{ get { return GetButtonHeld(CYCLE_RIGHT); } }
	public static bool 	CyclePrev		{ get { return GetButtonHeld(CYCLE_LEFT); } }
	public static bool  CycleNextBegin  { get { return GetButtonBegin(CYCLE_RIGHT); } }
	public static bool  CyclePrevBegin  { get { return GetButtonBegin(CYCLE_LEFT); } }

	public static float DirectAimHorizontal	{ get {return GetAxisRaw(CYCLE_HORIZ, DIRECT_AIM_DEADZONE);} }
	public static float DirectAimVertical  	{ get {return GetAxisRaw(CYCLE_VERT, DIRECT_AIM_DEADZONE); 	} }
	public static bool 	Interact		{ get { return GetButtonBegin(INTERACT); } }
	/// <summary>
	/// True on the first frame of the press and again on each Rewired repeat tick while held, so
	/// holding a direction steps through menus.
	/// </summary>
	public static bool  MenuNavLeft     { get { return GetButtonBegin(UI_NAV_LEFT) || GetButtonRepeating(UI_NAV_LEFT);     } }
	public static bool  MenuNavRight    { get { return GetButtonBegin(UI_NAV_RIGHT) || GetButtonRepeating(UI_NAV_RIGHT);    } }
	public static bool  MenuNavDown     { get { return GetButtonBegin(UI_NAV_DOWN) || GetButtonRepeating(UI_NAV_DOWN);      } }
	public static bool  MenuNavUp       { get { return GetButtonBegin(UI_NAV_UP) || GetButtonRepeating(UI_NAV_UP);         } }

	public static int MenuHorizontal
    {
		get
		{
			// Left is tested first, so if left and right both fire in one frame the result is -1.
			if (MenuNavLeft)
				return -1;
			else if (MenuNavRight)
				return 1;
			else
				return 0;
		}
	}

	public static int MenuVertical
	{
		get
		{
			// Down maps to -1 and up to 1; down wins when both fire.
			if (MenuNavDown)
				return -1;
			else if (MenuNavUp)
				return 1;
			else
				return 0;
		}
	}

    public static float CycleHorizontal 	{ get { return GetAxisRaw(CYCLE_HORIZ, RAW_AXIS_DEADZONE); } }
	public static float CycleVertical 		{ get { return GetAxisRaw(CYCLE_VERT, RAW_AXIS_DEADZONE); } }
	public static bool MenuCycleLeft    	{ get { return GetButtonBegin(UI_CYCLE_LEFT); } }
	public static bool MenuCycleRight    	{ get { return GetButtonBegin(UI_CYCLE_RIGHT); } }
	public static bool MenuInfo    			{ get { return GetButtonBegin(UI_INFO); } }
	public static bool Clear    			{ get { return GetButtonBegin(UI_CLEAR); } }
	public static bool MinimapSizeToggle	{ get { return GetButtonBegin(MINIMAP_TOGGLE); } }
	public static bool ZoomMap				{ get { return GetButtonBegin(UI_ZOOMMAP); } } // This is also MinimapPanEnable
	#endregion

	/// <summary>
	/// Uses the unnormalized horizontal axis and the raw vertical axis, each already zeroed inside
	/// its own deadzone before GetAxisDirection applies its deadzone.
	/// </summary>
	public static Direction GetMovementAxisDirection(DirectionWeight weight, float weightAmt, float deadzone)
	{
		return GetAxisDirection(HorizontalAxis, VerticalAxisRaw, weight, weightAmt, deadzone);
	}
	
	public static Direction GetSecondaryAxisDirection(DirectionWeight weight, float weightAmt, float deadzone)
	{
		return GetAxisDirection(CycleHorizontal, CycleVertical, weight, weightAmt, deadzone);
	}

	/// <summary>
	/// Check if the player is using a controller right now.
	/// </summary>
	public static bool IsUsingController {
		get {
			// The last active controller decides; before any controller has been used, a connected
			// joystick is enough to count as using a controller.
			Controller lastActiveController = RewiredPlayer.controllers.GetLastActiveController ();
			if (lastActiveController != null)
				return lastActiveController.type == ControllerType.Joystick;
			return RewiredPlayer.controllers.joystickCount > 0;
		}
	}

	public static bool MouseClick() { return RewiredPlayer.controllers.hasMouse && RewiredPlayer.controllers.Mouse != null && RewiredPlayer.controllers.Mouse.GetAnyButtonDown(); }
	public static bool KeyboardPress() { return RewiredPlayer.controllers.hasKeyboard && RewiredPlayer.controllers.Keyboard != null && RewiredPlayer.controllers.Keyboard.GetAnyButtonDown(); }
	public static bool ControllerPress() {
		// Checks every connected joystick and returns on the first with a button pressed this
		// frame.
		if (RewiredPlayer.controllers.Joysticks.Count > 0)
			for (int i=0;i< RewiredPlayer.controllers.Joysticks.Count;i++)
				if (RewiredPlayer.controllers.Joysticks[i].GetAnyButtonDown())
					return true;
		return false;
	}

	/// <summary>
	/// Gets the input action's keyboard key name.
	/// </summary>
	/// <returns>The key name.</returns>
	/// <param name="actionName">Action name.</param>
	public static string GetKeyName (string actionName, bool usingController) {
		// Starts from the action name, so it is returned unchanged when no button map matches.
		// Keyboard and mouse maps count as non-controller maps; the first matching button map in
		// GetAllMaps order supplies its upper-cased element name.
		string keyName = actionName;
		foreach (ControllerMap controllerMap in RewiredPlayer.controllers.maps.GetAllMaps()) {
			if (usingController == (controllerMap.controllerType == ControllerType.Joystick)) {
				bool foundMap = false;
				foreach (ActionElementMap actionElementMap in controllerMap.ButtonMapsWithAction(actionName)) {
					foundMap = true;
					keyName = actionElementMap.elementIdentifierName.ToUpper();
					break;
				}
				if (foundMap)
					break;
			}
		}
		return keyName;
	}

	public static string GetKeyName (int actionId, bool usingController) {
		// Same search as the string overload, but an unmapped action yields its id as text, e.g.
		// 39 gives "39".
		string keyName = null;
		bool foundMap = false;
		foreach (ControllerMap controllerMap in RewiredPlayer.controllers.maps.GetAllMaps()) {
			if (usingController == (controllerMap.controllerType == ControllerType.Joystick)) {
				foreach (ActionElementMap actionElementMap in controllerMap.ButtonMapsWithAction(actionId)) {
					foundMap = true;
					keyName = actionElementMap.elementIdentifierName.ToUpper();
					break;
				}
				if (foundMap)
					break;
			}
		}
		if (!foundMap) keyName = actionId + "";
		return keyName;
	}

	/// <summary>
	/// Toggles between English and French keyboard work layout for a gamepad action
	/// <para/>Currently only supports keyboard remapping, not controller
	/// </summary>
	public static bool UseKeyboardLayout1 {
		set {
			// true loads the "Default" layouts enabled and the "WASD" layouts disabled, and false
			// does the reverse, for keyboard and mouse in both the "Default" and "UI" categories.
			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Keyboard, 0, "Default", "Default", value);
			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Keyboard, 0, "UI", "Default", value);

			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Mouse, 0, "Default", "Default", value);
			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Mouse, 0, "UI", "Default", value);

			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Keyboard, 0, "Default", "WASD", !value);
			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Keyboard, 0, "UI", "WASD", !value);

			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Mouse, 0, "Default", "WASD", !value);
			RewiredPlayer.controllers.maps.LoadMap (ControllerType.Mouse, 0, "UI", "WASD", !value);
		}
	}

	public static bool InputsUseSameKey(int firstButtonID, int secondButtonID) {
		// Both names come from the same controller class. Two unmapped actions compare as their id
		// strings, so they only match when the ids are equal.
		bool usingController = IsUsingController;
		string firstKeyName = GetKeyName (firstButtonID, usingController);
		string secondKeyName = GetKeyName (secondButtonID, usingController);
		return firstKeyName == secondKeyName;
	}


	public static InputVisualData GetVisualForElementMapId (int actionId, int actionElementMapId, ControllerType controllerType, int controllerId)
    {
		// Looks up the given controller, fills _aems with its maps for the action, and returns the
		// visual of the map whose id matches; null when none does. No action name is passed on, so
		// warnings show "[unspecified]".
		Controller controller = RewiredPlayer.controllers.GetController (controllerType, controllerId);
		RewiredPlayer.controllers.maps.GetElementMapsWithAction (controller, actionId, true, _aems);

		for (int i = 0; i < _aems.Count; i++)
        {
			if (_aems [i].id == actionElementMapId)
				return getVisualDataFromAem (_aems [i], translateControllerType (controller), null);
		}

		return null;
	}

	public static InputVisualData GetVisualForInput(string actionName)
	{
		// Must run before the lookup below, since it refreshes _lastUsedController, which the
		// lookup reads.
		InputVisualMapData.ControllerType currentControllerType = GetCurrentControllerType();

		RewiredPlayer.controllers.maps.GetElementMapsWithAction(_lastUsedController, actionName, true, _aems);
		if (_aems.Count == 0)
		{
			Debug.LogWarning("Unable to find input element types for action " + actionName);
			return null;
		}

		//  Make sure control with smallest identifierID is first (button instead of input style controls)
		_aems.Sort(delegate(ActionElementMap a, ActionElementMap b) { 
			return b == null ? (a == null ? 0 : -1) : (a == null ? 1 : (a.elementIdentifierId < b.elementIdentifierId ? -1 : 1)); });

		ActionElementMap aem = _aems [0];
		// After the sort this is null only when every entry is null.
		if (aem == null)
        {
			Debug.LogWarning("Missing input element type for action " + actionName);
			return null;
		}

		return getVisualDataFromAem (aem, currentControllerType, actionName);
	}

	public static bool IsActionMapped(string actionName)
	{
		// With no controller recorded yet, every action is reported as mapped.
		if (_lastUsedController == null)
			return true;

		RewiredPlayer.controllers.maps.GetElementMapsWithAction(_lastUsedController, actionName, true, _aems);
		return _aems.Count > 0;
	}

	private static InputVisualData getVisualDataFromAem (ActionElementMap aem, InputVisualMapData.ControllerType currentControllerType, string actionName)
	{
		// Keyboard, and also mouse, which translateControllerType reports as Keyboard, are looked
		// up by the map's key code cast to int; only gamepads go through the template.
		if (currentControllerType == InputVisualMapData.ControllerType.Keyboard)
			return VisualDataForInputData (currentControllerType, (int)aem.keyCode);

		// Gamepad elements are translated through the template so that one visual table per
		// controller type covers every device of that type.
		compileTemplateElements ();

		if (_template == null || _elementTargets == null) {
			Debug.LogWarning ("Unable to find controller template for controller type " + currentControllerType);
			return null;
		}

		_template.GetElementTargets (aem, _elementTargets);
		if (_elementTargets.Count == 0) {
			// Special case for an element with no template target on a Playstation pad; any other
			// element without a target is logged and gives null.
			if (currentControllerType == InputVisualMapData.ControllerType.Playstation && aem.elementIdentifierId == PS4_TOUCHPAD_IDENTIFIER)
				return InputHelper.VisualDataForInputData (InputVisualMapData.ControllerType.Playstation, InputHelper.PS4_TOUCHPAD_MAP);

			Debug.LogWarning ("Couldn't find element targets for action " + (actionName ?? "[unspecified]") + ", controller type " + currentControllerType + ", element map " + aem.elementIdentifierName);
			return null;
		}

		// Only the first target is used when the template maps an element to several.
		ControllerTemplateElementTarget elementTarget = _elementTargets [0];
		int elementId = elementTarget.element.id;
		return InputHelper.VisualDataForInputData (currentControllerType, elementId);
	}

	private static InputVisualMapData.ControllerType GetCurrentControllerType ()
	{
		Controller lastController = RewiredPlayer.controllers.GetLastActiveController ();
		InputVisualMapData.ControllerType controllerType;
		// Reuses the cached type when the last active controller is the one already classified.
		if (_lastUsedController != null && _lastUsedController == lastController)
        {
			controllerType = _lastUsedControllerType;
		} else
        {
			if (lastController == null)
            {
				// No controller active yet: tries joystick id 1, then id 0, and falls back to the
				// Xbox type if neither exists. With no joysticks at all, the keyboard is recorded
				// instead.
				if (RewiredPlayer.controllers.joystickCount > 0)
                {
					lastController = RewiredPlayer.controllers.GetController (ControllerType.Joystick, 1);
					if (lastController == null)
						lastController = RewiredPlayer.controllers.GetController (ControllerType.Joystick, 0);

					if (lastController == null)
                    {
						controllerType = InputVisualMapData.ControllerType.Xbox;
					} else
						controllerType = translateControllerType(lastController);
				} else
				{
					controllerType = InputVisualMapData.ControllerType.Keyboard;
					lastController = RewiredPlayer.controllers.Keyboard;
				}
			} else
				controllerType = translateControllerType (lastController);

			_lastUsedController = lastController;
			_lastUsedControllerType = controllerType;
		}
		return controllerType;
	}

	public static InputVisualData GetUnknownVisual() 
	{
		InputVisualMapData.ControllerType currentControllerType = GetCurrentControllerType();
		// Looks up the entry stored under key -1 for the current controller type.
		return InputHelper.VisualDataForInputData (currentControllerType, -1);
	}

	public static bool GetButtonHeld(string inputKey, bool forTutorial = false)
	{
		// Passing forTutorial true reads the button even while a tutorial is running.
		if (!forTutorial && TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButton(inputKey);
	}

	public static bool GetButtonBegin(string inputKey, bool forTutorial = false)
	{
		if (!forTutorial && TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButtonDown(inputKey);
	}

	public static bool AnyButtonBegin(bool forTutorial = false)
	{
		if (!forTutorial && TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetAnyButtonDown ();
	}

	private static Player RewiredPlayer
	{
		get
		{
			// Fetched from ReInput on first use and kept afterwards.
			if (_rePlayer == null)
				_rePlayer = ReInput.players.GetPlayer (PLAYER_ID);

			return _rePlayer;
		}
	}

	private static int GetAxisTapped(int axisID, float deadzone)
	{
		if (TutorialManager.InTutorial)
			return 0;

		// Nonzero only on a frame where the previous raw value sat inside the deadzone and the
		// current value is outside it, e.g. previous 0.1 and current 0.8 with deadzone 0.25 give
		// 1.
		var tapped = 0;
		var axisPrev = RewiredPlayer.GetAxisRawPrev(axisID);
		if (Mathf.Abs(axisPrev) < deadzone)
			tapped = GetAxisNormalized(axisID, deadzone);
		return tapped;
	}

	private static int GetAxisNormalized(int axisID, float deadZone)
	{
		if (TutorialManager.InTutorial)
			return 0;

		var axis = RewiredPlayer.GetAxis(axisID);
		// The sign of any value outside the deadzone, e.g. 0.3 gives 1 and -0.6 gives -1 with
		// deadzone 0.25.
		if (Mathf.Abs(axis) < deadZone)
			return 0;
		else
			return System.Math.Sign(axis);
	}
	private static float GetAxisRaw(int axisID, float deadZone)
	{
		if (TutorialManager.InTutorial)
			return 0;
		
		var axis = RewiredPlayer.GetAxis(axisID);
		// Keeps the analog value outside the deadzone, e.g. 0.2 gives 0 and 0.3 gives 0.3 with
		// deadzone 0.25.
		if (Mathf.Abs(axis) < deadZone)
			return 0;
		else
			return axis;
	}

	private static bool GetButtonBegin(int buttonID)
	{
		if (TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButtonDown(buttonID);
	}
	private static bool GetButtonHeld(int buttonID)
	{
		if (TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButton(buttonID);
	}
	private static bool GetButtonReleased(int buttonID)
	{
		if (TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButtonUp (buttonID);
	}

	private static bool GetButtonShortPress(int buttonID)
	{
		if (TutorialManager.InTutorial)
			return false;

		return RewiredPlayer.GetButtonShortPress (buttonID);
	}

	private static bool GetButtonRepeating(int buttonID)
	{
		if (TutorialManager.InTutorial)
			return false;
		
		return RewiredPlayer.GetButtonRepeating (buttonID);
	}

	private static Direction GetAxisDirection(float h, float v, DirectionWeight weight, float weightAmt, float deadzone)
	{
		// The weight favors one axis by shifting the vertical comparison. With h 0.5, v 0.4,
		// weightAmt 0.2 and deadzone 0.1, Vertical weight gives 0.6 > 0.5, so Up; Horizontal
		// weight gives 0.2, so Right. Equal magnitudes go to the horizontal axis.
		var verticalBoost = (weight == DirectionWeight.Vertical) ? weightAmt : (weight == DirectionWeight.Horizontal) ? -weightAmt : 0.0f;
		
		var axisV = Mathf.Abs(v);
		var axisH = Mathf.Abs(h);
		
		if (axisV > deadzone && axisV + verticalBoost > axisH)
			return (v > 0) ? Direction.Up : Direction.Down;
		else if (axisH > deadzone)
			return (h > 0) ? Direction.Right : Direction.Left;
		else
         	return Direction.None;
	}

	private static InputVisualMapData.ControllerType translateControllerType (Controller rewiredController)
    {
		// Only joysticks are split into pad families by name; every other controller type is
		// reported as Keyboard.
		ControllerType type = rewiredController.type;
		switch (type) {
		case ControllerType.Joystick:
        {
			InputVisualMapData.ControllerType jsType = joystickTypeFromHardwareName(rewiredController.name);
			return jsType;
        }
		default:
			return InputVisualMapData.ControllerType.Keyboard;
		}
	}

    private static InputVisualMapData.ControllerType joystickTypeFromHardwareName(string hardwareName)
    {
        // Case-insensitive substring match. Playstation terms are tested first, then Nintendo
        // terms, and any other name is treated as Xbox, e.g. "Wireless Controller" gives Xbox.
        hardwareName = hardwareName.ToLowerInvariant();
        if (hardwareName.Contains("sony") || hardwareName.Contains("dualshock") || hardwareName.Contains("ps4") || hardwareName.Contains("ps3") || hardwareName.Contains("ps2") || hardwareName.Contains("playstation"))
            return InputVisualMapData.ControllerType.Playstation;
        else if (hardwareName.Contains("nintendo") || hardwareName.Contains("switch") || hardwareName.Contains("wiiu") || hardwareName.Contains("pro controller") || hardwareName.Contains("joy con"))
            return InputVisualMapData.ControllerType.Switch;
        else
            return InputVisualMapData.ControllerType.Xbox;
    }

    /// <summary>
    /// Shared result buffers reused by the lookup methods above instead of allocating a list per
    /// call, so each lookup replaces what a previous one left in them.
    /// </summary>
    private static List<ControllerTemplateElementTarget> _elementTargets = new List<ControllerTemplateElementTarget> ();	// Avoid GC
	private static List<ActionElementMap> _aems = new List<ActionElementMap> ();									// Avoid GC

	private static void compileTemplateElements()
		{
			// Only searches while no template is cached; if no joystick gamepad template exists,
			// _template stays null and gamepad lookups log a warning.
			if (_template == null)
			{
				var gamepadTemplates = RewiredPlayer.controllers.GetControllerTemplates<IGamepadTemplate>();

				foreach (var gpTemplate in gamepadTemplates) {
					if (gpTemplate.controller.type == ControllerType.Joystick) {
						_template = gpTemplate;
						break;
					}
				}
			}
		}

	private static void EnsureInputVisualDictionary ()
    {
		if (_loadedInputVisualCollection == null || _inputVisuals == null)
        {
			// Reloads only when the collection or its dictionary is missing, so later lookups
			// reuse the built dictionary.
			_loadedInputVisualCollection = Resources.Load<InputVisualCollection> ("AllInputVisualMaps");
			_inputVisuals = _loadedInputVisualCollection.GetDictionaryCollection ();
		}
	}

	private static InputVisualData VisualDataForInputData (InputVisualMapData.ControllerType controllerType, int elementId)
    {
		EnsureInputVisualDictionary ();

		// Two-level lookup; a missing controller type or element id is logged and returns null
		// rather than throwing.
		if (!_inputVisuals.ContainsKey (controllerType))
		{
			Debug.LogWarning ("Couldn't find InputVisualDataMap for controller type '" + controllerType + "'.");
			return null;
		}

		Dictionary<int, InputVisualData> visualDict = _inputVisuals [controllerType];
		if (!visualDict.ContainsKey(elementId))
		{
			Debug.LogWarning ("Couldn't find InputVisualData for controller type '" + controllerType + "' and element id '" + elementId + "'.");
			return null;
		}

		return visualDict [elementId];
	}
		
}
