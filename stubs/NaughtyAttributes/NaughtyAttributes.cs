// Stand-in for the NaughtyAttributes inspector package (namespace NaughtyAttributes): the attributes the game puts on
// fields and methods, as markers only (they shape the editor's inspector, which is not here).
using System;
using UnityEngine;

namespace NaughtyAttributes
{
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
	public class ShowIfAttribute : PropertyAttribute { public readonly string condition; public ShowIfAttribute(string condition) { this.condition = condition; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
	public class HideIfAttribute : PropertyAttribute { public readonly string condition; public HideIfAttribute(string condition) { this.condition = condition; } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method, AllowMultiple = true)]
	public class EnableIfAttribute : PropertyAttribute { public readonly string condition; public EnableIfAttribute(string condition) { this.condition = condition; } }
	[AttributeUsage(AttributeTargets.Field)]
	public class ReorderableListAttribute : PropertyAttribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public class SliderAttribute : PropertyAttribute { public readonly float min, max; public SliderAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)]
	public class DropdownAttribute : PropertyAttribute { public readonly string valuesName; public DropdownAttribute(string valuesName) { this.valuesName = valuesName; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HorizontalLineAttribute : PropertyAttribute { }
	/// <summary>Shows the method as a button in the inspector.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class ButtonAttribute : Attribute { public readonly string text; public ButtonAttribute(string text = null) { this.text = text; } }
}
