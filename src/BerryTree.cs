/*
 * Grows one pickup of ItemToGenerate at a random spot while the player holds none of that item.
 * Start begins growing at once if the inventory is empty. After that, inventory change events
 * start a regrow delay, its completion runs the eased growth, and the player collects the grown
 * item by touch. _hasBerry and the two timers together keep a single item on the tree at a time.
 */
using UnityEngine;

public class BerryTree : MonoBehaviour, IPausable
{
	public ItemType ItemToGenerate;

	public SpriteRenderer ItemSprite;

	public Easing.Flow GrowthFlow;

	public Easing.Function GrowthFunction;

	public HitboxFrame ItemSpawnArea;

	public Collider2D PickupCollider;

	public AudioClip PickupSfx;

	public float RegrowDelay = 1f;

	public float TimeToGrow = 0.5f;

	public float TargetBerryScale = 1f;

	private Easing.EasingDelegate _growthEasingDelegate;

	private Timer _regrowDelayTimer;

	private Timer _growthTimer;

	private bool _hasBerry;

	private void Start()
	{
		_growthEasingDelegate = Easing.GetFunction(GrowthFunction, GrowthFlow);
		_regrowDelayTimer = new Timer(RegrowDelay, loops: false, startsImmediately: false, onRegrowDelayComplete);
		_growthTimer = new Timer(TimeToGrow, loops: false, startsImmediately: false, onGrowthComplete);
		if (needBerry())
		{
			beginGrowth();
		}
		else
		{
			ItemSprite.enabled = false;
		}
		GlobalEvents.Listen("ITEM_AMT_CHNG", this, onInventoryQuantityChange);
	}

	private void FixedUpdate()
	{
		_growthTimer.update();
		_regrowDelayTimer.update();
		if (_growthTimer.IsRunning)
		{
			// Scales the sprite through the easing function from 0 up to TargetBerryScale, based
			// on elapsed growth time.
			ItemSprite.transform.SetScaleXY(_growthEasingDelegate(_growthTimer.Duration - _growthTimer.TimeRemaining, 0f, TargetBerryScale, _growthTimer.Duration));
		}
	}

	private void OnTriggerEnter2D(Collider2D collider)
	{
		onCollision(collider);
	}

	private void OnTriggerStay2D(Collider2D collider)
	{
		onCollision(collider);
	}

	private void onCollision(Collider2D collider)
	{
		// Only a fully grown item can be taken, only by a collider on layer 10, and only if the
		// inventory accepts it.
		if (_hasBerry && collider.gameObject.layer == 10 && PlayerReference.PlayerScript.Inventory.CanPickup(ItemToGenerate.name))
		{
			// Clearing the berry first stops the OnTriggerStay calls that follow from granting a
			// second item.
			removeBerry();
			if (PickupSfx != null)
			{
				AudioSfxController.PlayClipAtPoint(PickupSfx, new Vector3(base.transform.position.x, base.transform.position.y - 0.05f, base.transform.position.z), 0.44f);
			}
			PlayerReference.PlayerScript.Inventory.AcquireItem(ItemToGenerate.name);
		}
	}

	private bool needBerry()
	{
		return PlayerReference.PlayerScript.Inventory.GetQuantity(ItemToGenerate.name) <= 0;
	}

	private void onRegrowDelayComplete()
	{
		beginGrowth();
	}

	private void beginGrowth()
	{
		// Called from Start or when the delay completes; pausing the delay keeps a pending regrow
		// from firing again.
		_regrowDelayTimer.Paused = true;
		if (!_hasBerry && !_growthTimer.IsRunning)
		{
			_growthTimer.resetAndStart();
			// Random.Range from offset to offset plus size, minus half the size, picks a spot in a
			// box centred on the offset. With offset 0 and size 2, x falls between -1 and 1.
			// OnDrawGizmosSelected draws the same box.
			float num = Random.Range(ItemSpawnArea.Offset.x, ItemSpawnArea.Offset.x + ItemSpawnArea.Size.x) - ItemSpawnArea.Size.x / 2f;
			float num2 = Random.Range(ItemSpawnArea.Offset.y, ItemSpawnArea.Offset.y + ItemSpawnArea.Size.y) - ItemSpawnArea.Size.y / 2f;
			PickupCollider.offset = new Vector2(num, num2);
			ItemSprite.transform.SetLocalPosition2D(num, num2);
			ItemSprite.transform.SetScaleXY(0f);
			ItemSprite.enabled = true;
			ItemSprite.sprite = ItemToGenerate.PickupSprite;
		}
	}

	private void onGrowthComplete()
	{
		_hasBerry = true;
		_regrowDelayTimer.Paused = true;
		// Sets the exact target scale, because the last eased frame may stop short of it.
		ItemSprite.transform.SetScaleXY(TargetBerryScale);
	}

	private void removeBerry()
	{
		_hasBerry = false;
		ItemSprite.enabled = false;
		_growthTimer.Paused = true;
		_regrowDelayTimer.Paused = true;
	}

	private void onInventoryQuantityChange(EventNotifier.Event e)
	{
		InventoryQuantityChangeEvent inventoryQuantityChangeEvent = e as InventoryQuantityChangeEvent;
		if (inventoryQuantityChangeEvent.ChangedItem.Type == ItemToGenerate)
		{
			// Events for other items are ignored, and so are all events while an item is grown or
			// growing. An empty inventory starts the regrow delay, and a restock cancels a pending
			// one.
			bool flag = inventoryQuantityChangeEvent.ChangedItem.Quantity <= 0;
			if (!_hasBerry && !_growthTimer.IsRunning)
			{
				if (flag)
				{
					if (!_regrowDelayTimer.IsRunning)
					{
						_regrowDelayTimer.resetAndStart();
					}
				}
				else if (_regrowDelayTimer.IsRunning)
				{
					_regrowDelayTimer.Paused = true;
				}
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireCube(base.transform.position + (Vector3)ItemSpawnArea.Offset, ItemSpawnArea.Size);
	}
}
