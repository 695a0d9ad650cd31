/*
 * Holds a root object and two paths for a small head, with no logic of its own.
 */
using UnityEngine;

public class LamaraSmallHead : MonoBehaviour, IPausable {
	public GameObject RootObject;
	public PathController AppearPath;
	public PathController DisappearPath;
}
