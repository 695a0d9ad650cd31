// Stand-in for the Rewired control mapper UI (namespace Rewired.UI.ControlMapper); only what the game calls. The mapper
// has no screens of its own here: it keeps whether it is open (and so focused) and its language; nothing raises
// ScreenClosedEvent, which the real mapper raises when its own close button shuts it.
using System;
using UnityEngine;

namespace Rewired.UI.ControlMapper
{
	public class ControlMapper : MonoBehaviour
	{
		bool _open;

		public InputManager rewiredInputManager { get; set; }
		public LanguageData language { get; set; }
		public bool IsFocused { get { return _open; } }
		public event Action ScreenClosedEvent;

		public void Open() { _open = true; }
		public void Close(bool save) { _open = false; }
	}

	/// <summary>Which binding a field of the mapper shows; -1 as actionElementMapId means the field is unbound.</summary>
	public class InputFieldInfo : MonoBehaviour
	{
		public int actionId { get; set; }
		public int actionElementMapId { get; set; } = -1;
		public int controllerId { get; set; }
		public ControllerType controllerType { get; set; }
	}

	/// <summary>The mapper's texts; by default the names the input settings give.</summary>
	public class LanguageData : ScriptableObject
	{
		public virtual string GetActionName(int actionId) { return ReInput.mapping.GetAction(actionId)?.descriptiveName ?? ""; }

		public virtual string GetActionName(int actionId, AxisRange axisRange) { return GetActionName(actionId); }

		public virtual string GetMapCategoryName(int id) { return Name(ReInput.Settings.MapCategories, id); }
		public virtual string GetActionCategoryName(int id) { return Name(ReInput.Settings.ActionCategories, id); }
		public virtual string GetLayoutName(ControllerType controllerType, int id) { return Name(ReInput.Settings.Layouts[(int)controllerType], id); }

		static string Name(System.Collections.Generic.List<string> names, int id) { return id >= 0 && id < names.Count ? names[id] : ""; }
	}
}
