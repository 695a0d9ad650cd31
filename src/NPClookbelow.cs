/*
 * Keeps a walking NPC from stepping off ledges. Each physics step the avoidgap child moves to the
 * side it travels toward, and a line is cast downward-facing from sightstart to sightend against
 * ground, platform, prop and passthrough layers. When nothing is hit while grounded and neither
 * jumping nor stunned, it reverses dir or stops. Trigger zones whose monsteraction sets
 * disable_lookbelow switch the check off so it can walk off.
 */
using UnityEngine;

public class NPClookbelow : MonoBehaviour, IPausable
{ public Transform sightstart, sightend;
  public bool overlook_collision;
  public bool canfall = true;
  public bool CanChangeDirection = true;
  public float avoidGapXOffset = 0.5f;
  public bool FlipWithMoveDir = true;
  bool collision;
  /// <summary>
  /// True when the ledge line finds no floor, so it means a gap lies ahead.
  /// </summary>
  public bool Blocked { get { return !collision && moveforward.grounded && npcid.state != State.jump && npcid.state != State.stun; } }
  NPCMoveForward moveforward;
  Transform avoidgap;
  Vector3 avoidgapright;
  Vector3 avoidgapleft;
  NPCID npcid;

  /// <summary>
  /// Built by the first Awake and shared by every instance.
  /// </summary>
  private static int _combinedMask;

  void Awake()
  {if(_combinedMask == 0)
   {var collision_layer = 1 << LayerMask.NameToLayer("Ground");
    var platform_layer = 1 << LayerMask.NameToLayer("platform");
    var prop_layer = 1 << LayerMask.NameToLayer("prop");
    var passthrough_layer = 1 << LayerMask.NameToLayer("projectile_passthrough");
    _combinedMask = collision_layer | platform_layer | prop_layer | passthrough_layer;
   }
  }
  // Use this for initialization
  void Start()
  {npcid = GetComponent<NPCID>();
   moveforward = GetComponentInParent<NPCMoveForward>();
   avoidgap = transform.Find("avoidgap");
   // Both positions are precomputed once from the child's start position, offset by
   // avoidGapXOffset, with z set to 1.
   avoidgapright = new Vector3(avoidgap.transform.localPosition.x + avoidGapXOffset, avoidgap.transform.localPosition.y, 1);
   avoidgapleft = new Vector3(avoidgap.transform.localPosition.x - avoidGapXOffset, avoidgap.transform.localPosition.y, 1);

  }

  void FixedUpdate()
  { UpdateCalculations();
    # region Fixed Update Code
    if (!overlook_collision)
    { if (Blocked)
      {
        if (CanChangeDirection && moveforward.grounded)
        { moveforward.dir = -moveforward.dir;
        }
        else
        {moveforward.speed = 0;
        }
      }
    }
    #endregion
  }

  public void UpdateCalculations()
  {
    if(FlipWithMoveDir)
    { int multiplier = moveforward.dir;
      if(moveforward.speed<0)
      {multiplier*=-1;
      }
      avoidgap.transform.localPosition = multiplier == -1 ? avoidgapleft : avoidgapright;
    }
    else
    { avoidgap.transform.localPosition = (moveforward.speed < 0 ? avoidgapleft : avoidgapright);
    }

    if (overlook_collision)
    {collision = true;}
    else
    {
      collision = Physics2D.Linecast(sightstart.position, sightend.position, _combinedMask);
      Debug.DrawLine(sightstart.position, sightend.position, Color.red);
    }
  }
  void OnTriggerStay2D(Collider2D target)
  {monsteraction bb = target.GetComponent<monsteraction>();

   if(bb!=null)
   {if (bb.disable_lookbelow && canfall)
     {overlook_collision = true;
     }
   }
  }

  void OnTriggerExit2D(Collider2D target)
  {monsteraction bb = target.GetComponent<monsteraction>();

   if(bb!=null)
   {if (bb.disable_lookbelow)
     {overlook_collision = false;
     }
   }

  }
}
