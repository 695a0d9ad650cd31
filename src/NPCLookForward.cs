/*
 * Each physics step, two sight lines are cast against a mask of ground, projectile-passthrough,
 * prop and enemy-blocker layers, and when either is blocked the NPC's NPCMoveForward.dir is
 * reversed or its speed zeroed, rate-limited by the decaying countbouncewall counter. After that,
 * the sprite, x scale and child collider offsets are mirrored from the separate direction field.
 * Awake builds the shared mask and snapshots collider offsets, Start finds the sibling components
 * and records direction, and a RESET_ENEMY event restores it.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCLookForward : MonoBehaviour, IPausable
{ public const string GROUND_LAYER = "Ground";
  public const string PROP_LAYER = "prop";
  public const string ENEMY_BLOCKER_LAYER = "enemy_blocker";
  public const string PROJECTILE_PASSTHROUGH_LAYER = "projectile_passthrough";
  public Transform sightstart, sightend;
  public Transform sightstart2, sightend2;
  public bool canflip,canflipscale;
  public bool canFlipMainColliders;
  public bool needscollision=true;
  public bool canchangedir=true;
  public monsterdirection direction;//<= this is the actual field that you can change from within another script
  public float countbouncewall;
  public float BounceWallCountFalloff = 3f;
  bool collision;
  public BoxCollider2D playerdetect1, playerdetect2;
  SpriteRenderer spriterenderer;
  NPCMoveForward moveforward;
  public bool OnlyCheckBlockWhenGrounded;
  public bool RequiresSpeedToFlip = true;

  public bool Blocked { get { return collision && needscollision; } }
  Collider2D[] _bodyColliders;
  List<Vector2> _bodyCollidersOrigOffsets;
  monsterdirection _initialDirection;

  /// <summary>
  /// Shared by every instance and built by the first Awake; zero means not built yet.
  /// </summary>
  private static int _collisionMask;

  void Awake()
  {if(_collisionMask == 0)
   { var env_layer = 1 << LayerMask.NameToLayer(GROUND_LAYER);
     var platform_layer = 1 << LayerMask.NameToLayer(PROJECTILE_PASSTHROUGH_LAYER);
     var prop_layer = 1 << LayerMask.NameToLayer(PROP_LAYER);
     var enemy_blocker_layer = 1 << LayerMask.NameToLayer(ENEMY_BLOCKER_LAYER);
     _collisionMask = env_layer | platform_layer | prop_layer | enemy_blocker_layer;
   }
   if(canFlipMainColliders)
     {_bodyColliders = GetComponentsInChildren<Collider2D>();
      // Kept in the same order as _bodyColliders so FixedUpdate can index both lists together and
      // always mirror from the untouched offset.
      _bodyCollidersOrigOffsets = new List<Vector2>();
      foreach (var bodyCollider in _bodyColliders)
        _bodyCollidersOrigOffsets.Add(bodyCollider.offset);
     }
  }

  void Start()
  {
        spriterenderer = GetComponentInChildren<SpriteRenderer>();
        moveforward = GetComponentInParent<NPCMoveForward>();
        _initialDirection = direction;

        var notifier = GetComponent<EventNotifier>();
        if(notifier != null)
          notifier.Listen("RESET_ENEMY", this, onEnemyReset);
    }

  void FixedUpdate()
  {countbouncewall-= Time.fixedDeltaTime*BounceWallCountFalloff;
   if(countbouncewall<0)
   {countbouncewall=0;
   }
    var hit = Physics2D.Linecast(sightstart.position, sightend.position, _collisionMask);
    // The RaycastHit2D converts to true on a hit, and the second line is cast only when the first
    // one misses.
    collision = hit;
    if (!collision)
    {var secondHit = Physics2D.Linecast(sightstart2.position, sightend2.position, _collisionMask);
      collision = secondHit;
    }
    Debug.DrawLine(sightstart.position, sightend.position, Color.green);
    Debug.DrawLine(sightstart2.position, sightend2.position, Color.green);
    // A dir of 0 means walls are ignored while idle.
    if (Blocked && moveforward.dir != 0)
    {if (!OnlyCheckBlockWhenGrounded || moveforward.grounded)
     {if (countbouncewall < 2)
      {if (Mathf.Abs(moveforward.speed) > 0.05f || !RequiresSpeedToFlip)
       {if (canchangedir)
        {moveforward.dir = -moveforward.dir;}
        else
        {moveforward.speed = 0;}
        countbouncewall+=2f;
       }
      }
      else if(countbouncewall >= 2.2f)
      {moveforward.speed = 0;
      }
     }
    }
    if (canflip)
    {spriterenderer.flipX = (direction != monsterdirection.right);
    }

    if (canflipscale)
    {transform.SetScaleX(direction == monsterdirection.right ? 1 : -1);
    }

    if(canFlipMainColliders)
    {for(int i=0; i<_bodyColliders.Length; ++i)
      {_bodyColliders[i].offset = new Vector2(_bodyCollidersOrigOffsets[i].x * (int)direction, _bodyCollidersOrigOffsets[i].y);
      }
    }


  }
  void onEnemyReset(EventNotifier.Event e)
  {
      // Restores the direction captured in Start.
      direction = _initialDirection;
  }
}
