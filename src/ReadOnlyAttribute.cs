using UnityEngine;

/// <summary>
/// ReadOnly attribut to show unput field as read-only (but visible). Usage of this attribute:
/// [ReadOnly] public string foo = "bar"
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
