/*
 * Makes scenery react to colliders whose NPCID damage affinity matches its aura. The first contact
 * starts a fade-out and an optional animation, and each later contact restarts a short aura check;
 * if contact stays away for that long, the scenery fades back in. If the fade-out finishes first,
 * the children are deactivated and, depending on the reaction, the object is destroyed or
 * replaced. Both timers advance in FixedUpdate, and _fadeMode tells FixedUpdate and
 * OnFadeCompleted which way the fade runs. RemoveScenery forces a removal that the aura check
 * cannot undo.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class AuraReactiveScenery : MonoBehaviour, IPausable
{
	public enum ReactionType
	{
		DISAPPEAR,
		DESTROY,
		REPLACE,
		ANIMATE
	}

	/// <summary>
	/// Receives the scenery from destroyMe just before its GameObject is destroyed.
	/// </summary>
	public delegate void OnDestroyedDelegate(AuraReactiveScenery thorn);

	public NPCID.Affinity aura = NPCID.Affinity.Fire;

	public ReactionType reaction;

	/// <summary>
	/// Children listed here stay inactive when the scenery fades back in after the aura leaves;
	/// every other child is reactivated.
	/// </summary>
	public GameObject[] keepOffWhenReactivated;

	public GameObject replaceObject;

	public AudioClip replace_object_sound;

	public AudioClip animate_sound;

	public bool AnimateForDestroy;

	public UnityEvent ReplacedEvent;

	/// <summary>
	/// When set, a matching collider tagged "deadly" or "trap" ends the fade at once instead of
	/// waiting for fadeTime.
	/// </summary>
	public bool CollidesWithDeadlies;

	public float fadeTime = 1f;

	public bool Fades = true;

	/// <summary>
	/// With this set, a hero overlapping CastCheckBox when a fade completes is moved out to just
	/// below or above the box.
	/// </summary>
	public bool MovePlayerUp;

	public BoxCollider2D CastCheckBox;

	private Animator anim;

	private Timer _auraCheck;

	private Timer _fadeTimer;

	/// <summary>
	/// Set by RemoveScenery; it stops OnExitedAura from bringing the scenery back.
	/// </summary>
	private bool _forcedRemove;

	/// <summary>
	/// Guards Replace so a second call cannot spawn a second replacement.
	/// </summary>
	private bool _isReplacing;

	private float _alpha = 1f;

	/// <summary>
	/// Holds -1 while fading out, 1 while fading in and 0 when idle.
	/// </summary>
	private int _fadeMode;

	private SpriteRenderer[] _sprites;

	public OnDestroyedDelegate OnDestroyedCallback;

	private void Awake()
	{
		// Every matching contact restarts the 0.2 s aura check, so it completes only after contact
		// has been absent for 0.2 s. The fade timer takes its length from fadeTime as it stands
		// here.
		_auraCheck = new Timer(0.2f, loops: false, startsImmediately: false, OnExitedAura);
		_fadeTimer = new Timer(fadeTime, loops: false, startsImmediately: false, OnFadeCompleted);
		anim = GetComponentInChildren<Animator>();
		_sprites = GetComponentsInChildren<SpriteRenderer>();
	}

	private void FixedUpdate()
	{
		_auraCheck.update();
		_fadeTimer.update();
		if (Fades && _fadeMode != 0)
		{
			// Alpha is the elapsed fraction of the fade, inverted when fading out. With fadeTime 1
			// and 0.25 s remaining, a fade-in gives 0.75 and a fade-out gives 0.25.
			_alpha = (fadeTime - _fadeTimer.TimeRemaining) / fadeTime;
			if (_fadeMode < 0)
			{
				_alpha = 1f - _alpha;
			}
			SpriteRenderer[] sprites = _sprites;
			foreach (SpriteRenderer spriteRenderer in sprites)
			{
				Color color = spriteRenderer.color;
				color.a = _alpha;
				spriteRenderer.color = color;
			}
		}
	}

	private void OnFadeCompleted()
	{
		// The overlap test is centred on this transform plus the box offset, while the placement
		// below uses CastCheckBox's own transform.
		if (MovePlayerUp && Physics2D.OverlapBox((Vector2)base.transform.position + CastCheckBox.offset, CastCheckBox.size, 0f, GameLayers.GetLayerMask(GameLayers.Layer.HERO)) != null)
		{
			float x = PlayerReference.Transform.position.x;
			float y;
			// A hero more than 0.025 under the box's bottom edge is put 0.17 below that edge; any
			// other hero goes 0.85 above the top edge. With the box centred at y 2 and height 1, a
			// hero at 1.4 moves to 1.33 and one at 2 moves to 3.35.
			if (PlayerReference.Transform.position.y < CastCheckBox.transform.position.y + CastCheckBox.offset.y - CastCheckBox.size.y * 0.5f - 0.025f)
			{
				y = CastCheckBox.transform.position.y + CastCheckBox.offset.y - CastCheckBox.size.y * 0.5f - 0.17f;
			}
			else
			{
				y = CastCheckBox.transform.position.y + CastCheckBox.offset.y + CastCheckBox.size.y * 0.5f + 0.85f;
			}
			PlayerReference.Transform.SetPosition2D(x, y);
		}
		// Only a finished fade-out removes anything; a finished fade-in just resets _fadeMode.
		// DISAPPEAR and ANIMATE leave the object in place with its children hidden.
		if (_fadeMode < 0 && Fades)
		{
			foreach (Transform item in base.transform)
			{
				item.gameObject.SetActive(value: false);
			}
			if (reaction == ReactionType.DESTROY)
			{
				destroyMe();
			}
			else if (reaction == ReactionType.REPLACE)
			{
				Replace();
			}
		}
		_fadeMode = 0;
	}

	public void Replace()
	{
		if (!_isReplacing)
		{
			_isReplacing = true;
			if (replaceObject != null)
			{
				if (replace_object_sound != null)
				{
					AudioSfxController.PlayClipAtPoint(replace_object_sound, base.transform.position);
				}
				GameObject gameObject = UnityEngine.Object.Instantiate(replaceObject, base.transform.position, Quaternion.identity);
				// With a parent, the copy is reparented and inherits ReplacedEvent, so a chained
				// replacement fires it again; the event is invoked only on this branch. Without a
				// parent, Instantiate leaves the copy in the active scene, so it is moved into
				// this object's scene.
				if (base.transform.parent != null)
				{
					gameObject.transform.parent = base.transform.parent;
					AuraReactiveScenery component = gameObject.GetComponent<AuraReactiveScenery>();
					if (component != null)
					{
						component.ReplacedEvent = ReplacedEvent;
					}
					if (ReplacedEvent != null)
					{
						ReplacedEvent.Invoke();
					}
				}
				else
				{
					SceneManager.MoveGameObjectToScene(gameObject.gameObject, base.gameObject.scene);
				}
				// Copying the horizontal scale keeps a mirrored original mirrored in its
				// replacement.
				gameObject.transform.SetScaleX(base.transform.localScale.x);
			}
			else
			{
				Debug.LogWarning($"object {base.name} is attempting to replace with a null object for its component AuraReactiveScenery.cs");
			}
			// The object is destroyed even when no replacement was configured.
			destroyMe();
		}
	}

	/// <summary>
	/// Runs once no matching contact has restarted the aura check for 0.2 s. It starts a fade-in
	/// and reactivates the children that are not in keepOffWhenReactivated.
	/// </summary>
	private void OnExitedAura()
	{
		if (!_forcedRemove)
		{
			_fadeMode = 1;
			_fadeTimer.resetAndStart();
			if (_fadeMode > 0)
			{
				foreach (Transform item in base.transform)
				{
					item.gameObject.SetActive(!keepOffWhenReactivated.Contains(item.gameObject));
				}
			}
		}
	}

	private void OnAnimationCompleted()
	{
		destroyMe();
	}

	public void RemoveScenery()
	{
		_forcedRemove = true;
		// _fadeMode >= 0 skips a fade-out that is already running, and the null check covers calls
		// made before Awake. The restarted aura check then expires with no effect, because
		// _forcedRemove blocks OnExitedAura.
		if (_fadeMode >= 0 && _auraCheck != null)
		{
			remove(enableChildren: false);
			_auraCheck.resetAndStart();
		}
	}

	private void destroyMe()
	{
		// The callback runs before Destroy, which Unity defers to the end of the frame, so
		// listeners still see a live object.
		if (OnDestroyedCallback != null)
		{
			OnDestroyedCallback(this);
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		checkCollision(collision);
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		checkCollision(collision);
	}

	private void checkCollision(Collider2D collision)
	{
		NPCID component = collision.GetComponent<NPCID>();
		// Colliders without an NPCID, or with a different affinity, are ignored.
		if (component != null && component.DamageAffinity == aura)
		{
			if (CollidesWithDeadlies && (collision.gameObject.tag == "deadly" || collision.gameObject.tag == "trap"))
			{
				_auraCheck.Paused = false;
				instaCompleteFade();
			}
			else
			{
				// A matching collider tagged "finished" has no effect.
				if (collision.gameObject.tag == "finished")
				{
					return;
				}
				if (fadeTime != 0f)
				{
					// Only the first contact of a run starts the fade-out. Later contacts,
					// including OnTriggerStay every physics step, just keep the aura check from
					// expiring.
					if (!_auraCheck.IsRunning)
					{
						remove(enableChildren: true);
					}
					_auraCheck.resetAndStart();
				}
				else
				{
					// A fadeTime of zero skips the timed fade and completes the removal
					// immediately.
					instaCompleteFade();
				}
			}
		}
	}

	private void instaCompleteFade()
	{
		_fadeMode = -1;
		// The children are enabled here and then hidden again by OnFadeCompleted when Fades is
		// set. Without Fades they stay visible and nothing is destroyed or replaced.
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(value: true);
		}
		OnFadeCompleted();
	}

	private void remove(bool enableChildren)
	{
		// ANIMATE always fires the "animate" trigger; DESTROY fires it only when AnimateForDestroy
		// is set and an Animator is present.
		if (reaction == ReactionType.ANIMATE || (reaction == ReactionType.DESTROY && AnimateForDestroy && anim != null))
		{
			anim.SetTrigger("animate");
			if (animate_sound != null)
			{
				AudioSfxController.PlayClipAtPoint(animate_sound, base.transform.position, 2f);
			}
		}
		// Restarting the fade timer also reverses a fade-in in progress, so alpha jumps back to 1
		// and the fade-out begins from there.
		_fadeMode = -1;
		_fadeTimer.resetAndStart();
		_auraCheck.resetAndStart();
		if (enableChildren)
		{
			foreach (Transform item in base.transform)
			{
				item.gameObject.SetActive(value: true);
			}
		}
	}
}
