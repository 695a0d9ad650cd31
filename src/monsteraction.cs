/*
 * Holds data only, with no behavior: which monster kinds it affects, jump direction, speed and
 * power, and a linked dig point.
 */
using UnityEngine;

public class monsteraction : MonoBehaviour {

    public const string JUMPER_TAG = "jumper";

	public bool affectsblob,affectswolf,affectsstonefrog,affectsfireelemental;

	public int jump_direction;
	public float jumpspeed = 2.5f;    

    public bool mustjump,disable_lookbelow;

    public bool lamaradigpoint;

    public monsteraction connected_digpoint;

	public float jumppower;
}
