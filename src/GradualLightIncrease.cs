using UnityEngine;

public class GradualLightIncrease : MonoBehaviour {
	public float Max_light_strength;
	public float increase;
	public Light light;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Grows with no upper clamp, so it can overshoot the max by one frame's increase.
		if(light.intensity < Max_light_strength)
		light.intensity += increase * Time.deltaTime;
	}
	
}
