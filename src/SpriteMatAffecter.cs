/*
 * Sets the float shader property named PropertyName on Renderer's material to PropertyValue times
 * Multiplier, either every frame while AutoUpdate is true or once per UpdateValue call.
 */
using UnityEngine;

public class SpriteMatAffecter : MonoBehaviour, IPausable
{
	public SpriteRenderer Renderer;
	public float PropertyValue;
	public string PropertyName = "_LerpAmount";
	public float Multiplier = 1f;

	public bool AutoUpdate { get; set; }
	
	private void Update()
	{
		if (AutoUpdate)
        {
			updateValue();
        }
	}

	public void UpdateValue(float value)
    {
		PropertyValue = value;
		updateValue();
    }

	void updateValue()
    {
		Renderer.material.SetFloat(PropertyName, PropertyValue * Multiplier);
	}
}
