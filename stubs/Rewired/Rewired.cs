// Stand-in for the Rewired input package (namespace Rewired); only what the game calls. It maps input
// for real: player 0's actions read UnityEngine.Input through controller maps, loaded from the game's input settings
// (ProjectSettings/Input.txt beside the program, whose top describes its format). Maps can be remapped by setting an
// ActionElementMap's elementIdentifierId (a KeyCode for keyboard and mouse, a pad element id for the joystick).
// Controllers: the keyboard (keys below Mouse0), the mouse (Mouse0..Mouse6) and one gamepad, controller id 0, connected
// while Input.GetJoystickNames() lists one. The gamepad's elements: identifier id (also its template element id), name
// (as the settings file and elementIdentifierName give it) and the Input state it reads:
//    0 LeftStickX  Joystick1Axis1          1 LeftStickY  Joystick1Axis2 (up +1)   2 RightStickX  Joystick1Axis3
//    3 RightStickY Joystick1Axis4 (up +1)  11 LeftTrigger Joystick1Axis5 (0..1)   13 RightTrigger Joystick1Axis6 (0..1)
//    4 A  JoystickButton0   5 B  JoystickButton1   7 X  JoystickButton2   8 Y  JoystickButton3
//   10 LeftShoulder JoystickButton4   12 RightShoulder JoystickButton5   14 Back JoystickButton6   15 Start JoystickButton7
//   17 LeftStickButton JoystickButton8   18 RightStickButton JoystickButton9
//   19 DPadUp JoystickButton10   20 DPadRight JoystickButton11   21 DPadDown JoystickButton12   22 DPadLeft JoystickButton13
// An action takes the strongest value of its bindings in the enabled maps; a button is pressed beyond 0.5. GetAxis is
// not smoothed. Button timing runs on unscaled time: a short press is a hold of 0.25 s; repeating fires on the press,
// after 0.4 s, then every 0.1 s. Each update loop keeps its own samples, as Rewired's Update and FixedUpdate loops do:
// an element is sampled the first time it is asked for in a frame (in Update) or in a fixed step (in FixedUpdate), and
// its previous value is its value when that loop last sampled it, so a press is "down" once in each loop. Engine.Reset
// calls ReInput.Reset: input starts afresh from the default maps, with no last controller and no listeners.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick }
	public enum AxisRange { Full, Positive, Negative }

	public static class ReInput
	{
		internal static readonly (string name, string axis, KeyCode key)[] Pad =
		{
			("LeftStickX", "Joystick1Axis1", 0), ("LeftStickY", "Joystick1Axis2", 0), ("RightStickX", "Joystick1Axis3", 0),
			("RightStickY", "Joystick1Axis4", 0), ("A", null, KeyCode.JoystickButton0), ("B", null, KeyCode.JoystickButton1), default,
			("X", null, KeyCode.JoystickButton2), ("Y", null, KeyCode.JoystickButton3), default,
			("LeftShoulder", null, KeyCode.JoystickButton4), ("LeftTrigger", "Joystick1Axis5", 0),
			("RightShoulder", null, KeyCode.JoystickButton5), ("RightTrigger", "Joystick1Axis6", 0),
			("Back", null, KeyCode.JoystickButton6), ("Start", null, KeyCode.JoystickButton7), default,
			("LeftStickButton", null, KeyCode.JoystickButton8), ("RightStickButton", null, KeyCode.JoystickButton9),
			("DPadUp", null, KeyCode.JoystickButton10), ("DPadRight", null, KeyCode.JoystickButton11),
			("DPadDown", null, KeyCode.JoystickButton12), ("DPadLeft", null, KeyCode.JoystickButton13)
		};
		internal static readonly Controller Keyboard = new Controller(ControllerType.Keyboard, "Keyboard"),
			Mouse = new Controller(ControllerType.Mouse, "Mouse"), Joystick = new Controller(ControllerType.Joystick, "Joystick");
		internal static Controller LastActive;
		static InputSettings _settings;
		static Player _player;
		static int _frame = -1;
		static bool _joystickConnected;
		static readonly Dictionary<(KeyCode key, string axis, bool fixedLoop), (int tick, float now, float before)> _samples =
			new Dictionary<(KeyCode, string, bool), (int, float, float)>();

		public static PlayerHelper players { get; } = new PlayerHelper();
		public static MappingHelper mapping { get; } = new MappingHelper();
		public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

		internal static InputSettings Settings
		{
			get { return _settings ?? (_settings = new InputSettings(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Input.txt"))); }
		}

		internal static int ActionId(string name) { return Settings.Ids.TryGetValue(name, out int id) ? id : -1; }

		/// <summary>Called by Engine.Reset (the world is wiped): input starts afresh with the default maps, no samples, no
		/// last controller, the joystick not yet seen and no listeners.</summary>
		internal static void Reset()
		{
			_player?.Restore();
			_samples.Clear();
			LastActive = null;
			_joystickConnected = false;
			ControllerDisconnectedEvent = null;
			_frame = -1;
		}

		/// <summary>Once a frame: notices a joystick going away and which controller was used last.</summary>
		internal static void Refresh()
		{
			if (_frame == Time.frameCount) return;
			_frame = Time.frameCount;
			string[] joysticks = Input.GetJoystickNames();
			if (joysticks.Length > 0) Joystick.name = joysticks[0];
			else if (_joystickConnected)
			{
				if (LastActive == Joystick) LastActive = null;
				ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs());
			}
			_joystickConnected = joysticks.Length > 0;
			foreach (Controller c in new[] { Keyboard, Mouse, Joystick })
				if (c.GetAnyButtonDown() || c == Joystick && Pad.Any(e => e.axis != null && Mathf.Abs(Axis(e.axis, false)) >= 0.5f && Mathf.Abs(Axis(e.axis, true)) < 0.5f))
					LastActive = c;
		}

		/// <summary>A joystick axis now, or when this update loop last sampled it.</summary>
		internal static float Axis(string name, bool prev) { return Sample(KeyCode.None, name, prev, () => Input.GetAxisRaw(name)); }
		internal static bool Key(KeyCode key, bool prev) { return Sample(key, null, prev, () => Input.GetKey(key) ? 1f : 0f) > 0.5f; }

		static float Sample(KeyCode key, string axis, bool prev, Func<float> read)
		{
			bool fixedLoop = Time.inFixedTimeStep;
			int tick = fixedLoop ? Mathf.RoundToInt(Time.fixedTime / Time.fixedDeltaTime) : Time.frameCount;
			var element = (key, axis, fixedLoop);
			if (!_samples.TryGetValue(element, out var s) || s.tick != tick) _samples[element] = s = (tick, read(), s.now);
			return prev ? s.before : s.now;
		}

		public sealed class PlayerHelper
		{
			internal PlayerHelper() { }
			public Player GetPlayer(int playerId) { return playerId != 0 ? null : _player ?? (_player = new Player()); }
		}

		public sealed class MappingHelper
		{
			internal MappingHelper() { }
			public InputAction GetAction(int actionId) { return Settings.Actions.TryGetValue(actionId, out InputAction a) ? a : null; }
		}
	}

	public sealed class InputAction
	{
		internal bool isButton;
		internal int id;
		public string descriptiveName { get; internal set; }
		public string positiveDescriptiveName { get; internal set; }
		public string negativeDescriptiveName { get; internal set; }
	}

	public sealed class ControllerStatusChangedEventArgs : EventArgs { internal ControllerStatusChangedEventArgs() { } }

	public class Controller
	{
		static readonly KeyCode[] _keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
		internal readonly IGamepadTemplate _template;

		internal Controller(ControllerType type, string name)
		{
			this.type = type;
			this.name = name;
			if (type == ControllerType.Joystick) _template = new GamepadTemplate(this);
		}

		public string name { get; internal set; }
		public ControllerType type { get; }

		public bool GetAnyButtonDown()
		{
			foreach (KeyCode k in _keys)
				if (k != KeyCode.None && (k < KeyCode.Mouse0 ? ControllerType.Keyboard : k < KeyCode.JoystickButton0 ? ControllerType.Mouse : ControllerType.Joystick) == type && Input.GetKeyDown(k))
					return true;
			return false;
		}

		sealed class GamepadTemplate : IGamepadTemplate
		{
			internal GamepadTemplate(Controller controller) { this.controller = controller; }
			public Controller controller { get; }

			public int GetElementTargets(ActionElementMap actionElementMap, IList<ControllerTemplateElementTarget> results)
			{
				results.Clear();
				if (actionElementMap.controllerType == ControllerType.Joystick && actionElementMap.elementIdentifierName != null)
					results.Add(new ControllerTemplateElementTarget(actionElementMap.elementIdentifierId));
				return results.Count;
			}
		}
	}

	public interface IControllerTemplate
	{
		Controller controller { get; }
		int GetElementTargets(ActionElementMap actionElementMap, IList<ControllerTemplateElementTarget> results);
	}
	public interface IGamepadTemplate : IControllerTemplate { }
	public interface IControllerTemplateElement { int id { get; } }

	public struct ControllerTemplateElementTarget
	{
		internal ControllerTemplateElementTarget(int id) { element = new Element { id = id }; }
		public IControllerTemplateElement element { get; }
		sealed class Element : IControllerTemplateElement { public int id { get; set; } }
	}

	public sealed class ActionElementMap
	{
		static int _nextId;

		internal ActionElementMap(ControllerType controllerType, int actionId, int elementIdentifierId, AxisRange axisRange)
		{
			this.controllerType = controllerType;
			this.actionId = actionId;
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
		}

		internal readonly int actionId;
		internal readonly ControllerType controllerType;
		internal readonly AxisRange axisRange;
		public int id { get; } = ++_nextId;
		/// <summary>The bound key or pad element; setting it remaps the binding.</summary>
		public int elementIdentifierId { get; set; }
		public KeyCode keyCode { get { return controllerType == ControllerType.Joystick ? KeyCode.None : (KeyCode)elementIdentifierId; } }
		public string elementIdentifierName { get { return controllerType != ControllerType.Joystick ? keyCode.ToString() : pad.name; } }

		/// <summary>The gamepad element bound; default (no name) for the keyboard and mouse, or when the id names none.</summary>
		(string name, string axis, KeyCode key) pad
		{
			get { return controllerType == ControllerType.Joystick && elementIdentifierId >= 0 && elementIdentifierId < ReInput.Pad.Length ? ReInput.Pad[elementIdentifierId] : default; }
		}
		internal bool isButton { get { return pad.axis == null; } }

		internal float Value(bool prev)
		{
			var p = pad;
			bool joystick = controllerType == ControllerType.Joystick;
			if (joystick && p.name == null) return 0f;
			float v;
			if (p.axis != null)
			{
				v = ReInput.Axis(p.axis, prev);
				return axisRange == AxisRange.Positive ? Mathf.Max(v, 0f) : axisRange == AxisRange.Negative ? Mathf.Min(v, 0f) : v;
			}
			v = ReInput.Key(joystick ? p.key : keyCode, prev) ? 1f : 0f;
			return axisRange == AxisRange.Negative ? -v : v;
		}
	}

	public sealed class ControllerMap
	{
		internal readonly int categoryId, layoutId;
		internal bool enabled;
		internal readonly List<ActionElementMap> _maps = new List<ActionElementMap>();

		internal ControllerMap(ControllerType controllerType, int categoryId, int layoutId, bool enabled)
		{
			this.controllerType = controllerType;
			this.categoryId = categoryId;
			this.layoutId = layoutId;
			this.enabled = enabled;
		}

		public ControllerType controllerType { get; }

		public IEnumerable<ActionElementMap> ButtonMapsWithAction(int actionId) { return _maps.Where(m => m.actionId == actionId && m.isButton); }
		public IEnumerable<ActionElementMap> ButtonMapsWithAction(string actionName) { return ButtonMapsWithAction(ReInput.ActionId(actionName)); }

		internal ControllerMap Copy(bool enabled)
		{
			var copy = new ControllerMap(controllerType, categoryId, layoutId, enabled);
			copy._maps.AddRange(_maps.Select(m => new ActionElementMap(controllerType, m.actionId, m.elementIdentifierId, m.axisRange)));
			return copy;
		}
	}

	public sealed class Player
	{
		const float ShortPressTime = 0.25f, RepeatDelay = 0.4f, RepeatInterval = 0.1f;

		sealed class Track { public int frame = -1, ticks; public bool held, repeat; public float since; }
		readonly Dictionary<int, Track> _tracks = new Dictionary<int, Track>();

		internal Player()
		{
			controllers = new ControllerHelper();
			Restore();
		}

		internal void Restore()
		{
			_tracks.Clear();
			controllers.maps._maps.Clear();
			foreach (ControllerMap m in ReInput.Settings.Maps) controllers.maps._maps.Add(m.Copy(m.enabled));
		}

		public ControllerHelper controllers { get; }

		public bool GetButton(int actionId) { return Held(actionId, false); }
		public bool GetButton(string actionName) { return GetButton(ReInput.ActionId(actionName)); }
		public bool GetButtonDown(int actionId) { return Held(actionId, false) && !Held(actionId, true); }
		public bool GetButtonDown(string actionName) { return GetButtonDown(ReInput.ActionId(actionName)); }
		public bool GetButtonUp(int actionId) { return !Held(actionId, false) && Held(actionId, true); }
		/// <summary>True while the button has been held for the short-press time.</summary>
		public bool GetButtonShortPress(int actionId) { Track t = Tick(actionId); return t.held && Time.unscaledTime - t.since >= ShortPressTime; }
		public bool GetButtonRepeating(int actionId) { return Tick(actionId).repeat; }
		public bool GetAnyButtonDown() { return ReInput.Settings.Actions.Values.Any(a => a.isButton && GetButtonDown(a.id)); }
		public float GetAxis(int actionId) { return Value(actionId, false); }
		public float GetAxisRawPrev(int actionId) { return Value(actionId, true); }

		float Value(int actionId, bool prev)
		{
			ReInput.Refresh();
			float best = 0f;
			foreach (ControllerMap map in controllers.maps._maps)
				if (map.enabled)
					foreach (ActionElementMap m in map._maps)
						if (m.actionId == actionId)
						{
							float v = m.Value(prev);
							if (Mathf.Abs(v) > Mathf.Abs(best)) best = v;
						}
			return best;
		}

		bool Held(int actionId, bool prev) { return Mathf.Abs(Value(actionId, prev)) > 0.5f; }

		Track Tick(int actionId)
		{
			if (!_tracks.TryGetValue(actionId, out Track t)) _tracks[actionId] = t = new Track();
			if (t.frame == Time.frameCount) return t;
			t.frame = Time.frameCount;
			bool now = Held(actionId, false), pressed = now && !Held(actionId, true);
			float time = Time.unscaledTime;
			if (now && (pressed || !t.held)) { t.since = time; t.ticks = 0; }
			int ticks = now ? Math.Max(0, (int)Math.Floor((time - t.since - RepeatDelay) / RepeatInterval) + 1) : 0;
			t.repeat = pressed || ticks > t.ticks;
			t.ticks = ticks;
			t.held = now;
			return t;
		}

		public sealed class ControllerHelper
		{
			internal ControllerHelper() { }

			public MapHelper maps { get; } = new MapHelper();
			public bool hasKeyboard { get { return true; } }
			public bool hasMouse { get { return true; } }
			public Controller Keyboard { get { return ReInput.Keyboard; } }
			public Controller Mouse { get { return ReInput.Mouse; } }
			public IList<Controller> Joysticks { get { return Input.GetJoystickNames().Length > 0 ? new[] { ReInput.Joystick } : new Controller[0]; } }
			public int joystickCount { get { return Joysticks.Count; } }

			public Controller GetLastActiveController() { ReInput.Refresh(); return ReInput.LastActive; }

			public Controller GetController(ControllerType controllerType, int controllerId)
			{
				if (controllerId != 0) return null;
				return controllerType == ControllerType.Keyboard ? Keyboard : controllerType == ControllerType.Mouse ? Mouse : Joysticks.FirstOrDefault();
			}

			public IList<T> GetControllerTemplates<T>() where T : IControllerTemplate { return Joysticks.Select(j => j._template).OfType<T>().ToList(); }

			public sealed class MapHelper
			{
				internal readonly List<ControllerMap> _maps = new List<ControllerMap>();
				internal MapHelper() { }

				/// <summary>The player's maps, the enabled ones first: a lookup through them meets the bindings in use before
				/// those of a layout switched off.</summary>
				public IEnumerable<ControllerMap> GetAllMaps() { ReInput.Refresh(); return _maps.OrderBy(m => !m.enabled).ToList(); }

				/// <summary>Loads the settings' default map for the category and layout (nothing if it has none), replacing the
				/// player's map of that category and layout.</summary>
				public void LoadMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName, bool startEnabled)
				{
					ReInput.Refresh();
					InputSettings s = ReInput.Settings;
					int category = s.MapCategories.IndexOf(categoryName), layout = s.Layouts[(int)controllerType].IndexOf(layoutName);
					Func<ControllerMap, bool> same = m => m.controllerType == controllerType && m.categoryId == category && m.layoutId == layout;
					ControllerMap def = s.Maps.FirstOrDefault(same);
					if (def == null) return;
					int i = _maps.FindIndex(m => same(m));
					if (i >= 0) _maps[i] = def.Copy(startEnabled);
					else _maps.Add(def.Copy(startEnabled));
				}

				public int GetElementMapsWithAction(Controller controller, int actionId, bool skipDisabledMaps, List<ActionElementMap> results)
				{
					ReInput.Refresh();
					results.Clear();
					if (controller != null)
						foreach (ControllerMap map in _maps)
							if (map.controllerType == controller.type && (map.enabled || !skipDisabledMaps))
								results.AddRange(map._maps.Where(m => m.actionId == actionId));
					return results.Count;
				}

				public int GetElementMapsWithAction(Controller controller, string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
				{
					return GetElementMapsWithAction(controller, ReInput.ActionId(actionName), skipDisabledMaps, results);
				}
			}
		}
	}

	/// <summary>Manages input in a scene (the game finds it to hand to the control mapper).</summary>
	public class InputManager : MonoBehaviour { }

	/// <summary>The game's input settings file, read once.</summary>
	internal sealed class InputSettings
	{
		internal readonly Dictionary<int, InputAction> Actions = new Dictionary<int, InputAction>();
		internal readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
		internal readonly List<string> ActionCategories = new List<string>(), MapCategories = new List<string>();
		internal readonly List<string>[] Layouts = { new List<string>(), new List<string>(), new List<string>() };
		internal readonly List<ControllerMap> Maps = new List<ControllerMap>();

		internal InputSettings(string path)
		{
			ControllerMap map = null;
			foreach (string raw in File.ReadAllLines(path))
			{
				string[] f = raw.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (f.Length == 0 || f[0].StartsWith("#")) continue;
				if (f[0] == "action")
				{
					string[] names = string.Join(" ", f.Skip(5)).Split('|');
					var a = new InputAction { id = int.Parse(f[1]), isButton = f[3] == "Button", descriptiveName = names[0] };
					a.positiveDescriptiveName = names.Length > 1 ? names[1] : "";
					a.negativeDescriptiveName = names.Length > 2 ? names[2] : "";
					Index(ActionCategories, f[4]);
					Actions[a.id] = a;
					Ids[f[2]] = a.id;
				}
				else if (f[0] == "map")
				{
					var type = (ControllerType)Enum.Parse(typeof(ControllerType), f[1]);
					Maps.Add(map = new ControllerMap(type, Index(MapCategories, f[2]), Index(Layouts[(int)type], f[3]), f[4] == "enabled"));
				}
				else if (f[0] == "bind" && map != null && Ids.ContainsKey(f[1]))
				{
					int element = map.controllerType == ControllerType.Joystick ? Array.FindIndex(ReInput.Pad, e => e.name == f[2]) : (int)Enum.Parse(typeof(KeyCode), f[2]);
					if (element < 0) throw new FormatException(path + ": no gamepad element " + f[2]);
					AxisRange range = f.Length < 4 ? AxisRange.Full : f[3] == "positive" ? AxisRange.Positive : AxisRange.Negative;
					map._maps.Add(new ActionElementMap(map.controllerType, Ids[f[1]], element, range));
				}
				else throw new FormatException(path + ": can't read \"" + raw + "\"");
			}
		}

		static int Index(List<string> list, string name)
		{
			if (!list.Contains(name)) list.Add(name);
			return list.IndexOf(name);
		}
	}
}
