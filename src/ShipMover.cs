/*
 * Bobs the ship 0.2 units up and down around its starting position and rocks it ±5 degrees about
 * z.
 */
using UnityEngine;

public class ShipMover : MonoBehaviour 
{
	private Vector3 _primaryPosition = Vector3.zero;

	void Start () 
	{
		_primaryPosition = transform.position;
	}
	
	void Update () 
	{
		transform.position = _primaryPosition + new Vector3(0, Mathf.Sin(Time.time * 2) * 0.2f);
		transform.eulerAngles = new Vector3(0, 0, Mathf.Cos(-Time.time * 2) * 5);
	}
}
