// Stand-in for the community BitMask inspector attribute ([BitMask(typeof(SomeFlags))], global namespace): a marker that
// names the flags enum the field is edited as.
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class BitMaskAttribute : PropertyAttribute
{
	public readonly Type propType;
	public BitMaskAttribute(Type aType) { propType = aType; }
}
