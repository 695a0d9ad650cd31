using System.IO;
using UnityEngine;
using Xunit;

public class GameplayTests : World
{
	// The player as enemies find it: a PlayerReference told of the spawn.
	static GameObject Player(Vector2 at)
	{
		new GameObject("PlayerReference").AddComponent<PlayerReference>();
		var player = new GameObject("barbar");
		player.transform.position = at;
		GlobalEvents.SendEvent(new PlayerSpawnedEvent(player));
		return player;
	}

	/// <summary>A demon snail facing left checks its region (a HitboxFrame 4 ahead, 2x2, set up facing right and mirrored
	/// on a copy each step): the player behind it, just past the far edge, or at its feet starts nothing over several
	/// steps; on the region's corner (edges count) it starts its breath (ActionDelay set).</summary>
	[Fact]
	public void ANPCRegionCheckSeesThePlayerOnlyInsideItsHitboxFrame()
	{
		var player = Player(new Vector2(4f, 0f));
		NPCDemonSnailBrain snail = null;
		Engine.Build(() =>
		{
			var go = new GameObject("snail");
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			go.AddComponent<NPCID>().life = 10;
			go.AddComponent<NPCMoveForward>().dir = -1;
			go.AddComponent<NPCLookForward>().enabled = false;
			snail = go.AddComponent<NPCDemonSnailBrain>();
			snail.UsesAwareness = false;
			snail.ActionDelay = 0f;
			snail.breathParticles = new Transform[0];
			snail.PlayerCheckRegion = new GameObject("region").AddComponent<HitboxFrameVisualizer>();
			snail.PlayerCheckRegion.Data = new HitboxFrame { Offset = new Vector2(4f, 0f), Size = new Vector2(2f, 2f) };
		});
		foreach (var at in new[] { new Vector2(4f, 0f), new Vector2(-5.01f, 0f), new Vector2(0f, 0f) })
		{
			player.transform.position = at;
			Frames(6);
			Assert.True(snail.ActionDelay <= 0f, "seen at " + at);
		}
		player.transform.position = new Vector2(-5f, 1f);
		Frames(2);
		Assert.True(snail.ActionDelay > 0f);
		Assert.Empty(Errors);
	}

	/// <summary>A doppelganger keeps its blob collider shapes (HitboxFrames gathered in Awake), takes its hero frames when
	/// the player comes near, and gets the blob shapes back when the enemy is reset.</summary>
	[Fact]
	public void ADoppelgangerTakesItsHeroFramesAndItsBlobShapeBackOnReset()
	{
		var player = Player(new Vector2(20f, 0f));
		NPCDoppelgangerBrain blob = null;
		Engine.Build(() =>
		{
			var go = new GameObject("doppelganger");
			go.AddComponent<EventNotifier>();
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			go.AddComponent<NPCID>().life = 10;
			go.AddComponent<NPCMoveForward>();
			go.AddComponent<NPCLookForward>().enabled = false;
			blob = go.AddComponent<NPCDoppelgangerBrain>();
			blob.UsesAwareness = false;
			blob.PhysicalCollider = go.AddComponent<CapsuleCollider2D>();
			blob.PhysicalCollider.size = new Vector2(2f, 1f);
			blob.TriggerCollider = go.AddComponent<CapsuleCollider2D>();
			blob.GroundCollider = go.AddComponent<BoxCollider2D>();
			blob.GroundCollider.offset = new Vector2(0f, -0.5f);
			blob.WhipDamager = new GameObject("whip").AddComponent<BoxCollider2D>();
			blob.StabArm = new GameObject("arm").transform;
			blob.StabArmCloseCollider = new GameObject("arm close");
			blob.StabArmCap = new GameObject("arm cap").AddComponent<SpriteRenderer>();
			blob.HeroPhysicalHitbox = new HitboxFrame { Offset = new Vector2(0f, 0.5f), Size = new Vector2(0.8f, 2f) };
			blob.HeroGroundHitbox = new HitboxFrame { Offset = new Vector2(0f, -1f), Size = new Vector2(0.5f, 0.1f) };
		});
		Frames(2);
		player.transform.position = new Vector2(2f, 0f);
		Frames(2);
		Assert.Equal((new Vector2(0f, 0.5f), new Vector2(0.8f, 2f), new Vector2(0f, -1f)),
			(blob.PhysicalCollider.offset, blob.PhysicalCollider.size, blob.GroundCollider.offset));
		blob.GetComponent<EventNotifier>().SendEvent(new ResetEnemyEvent());
		Assert.Equal((Vector2.zero, new Vector2(2f, 1f), new Vector2(0f, -0.5f)),
			(blob.PhysicalCollider.offset, blob.PhysicalCollider.size, blob.GroundCollider.offset));
		Assert.Empty(Errors);
	}

	/// <summary>Pip's strike dive as pip drives it (eight points set once, Begin over 0.56 s with sine in-out, FixedUpdate every
	/// physics step): it starts on the first point, is still on its way just before the duration, then rests on the last
	/// point and reports once; a dive cut short by a room switch (Complete) jumps to the last point and reports once.</summary>
	[Fact]
	public void APathTweenEndsOnItsLastPoint()
	{
		var pip = new GameObject("pip").transform;
		pip.position = new Vector3(3f, 3f, 0f);
		var strike = new BezierPathTweener();
		strike.SetLength(8);
		int completed = 0;
		strike.OnCompleteCallback += () => completed++;
		float[] xs = { 0f, 1f, 0f, -1f, -1f, 12.5f, 12f, 12.9f }, ys = { 0f, 0f, 0f, 2.5f, 1f, 6f, -3.2f, 5f };
		for (int i = 0; i < 8; i++) strike.SetPoint(i, xs[i], ys[i]);
		var last = new Vector3(12.9f, 5f, 0f);

		strike.Begin(0.56f, pip, Easing.Flow.InOut, Easing.Function.Sine, 0.01f);
		Assert.Equal(Vector3.zero, pip.position);
		for (int i = 0; i < 27; i++) strike.FixedUpdate();
		Assert.True(Vector3.Distance(pip.position, last) > 0.01f && completed == 0);
		for (int i = 0; i < 5; i++) strike.FixedUpdate();
		Assert.Equal(last, pip.position);
		Assert.Equal(1, completed);

		strike.Begin(0.56f, pip, Easing.Flow.InOut, Easing.Function.Sine, 0.01f);
		strike.FixedUpdate();
		strike.Complete();
		strike.Complete();
		strike.FixedUpdate();
		Assert.Equal(last, pip.position);
		Assert.Equal(2, completed);
	}

	/// <summary>A door whose SwitchListener holds a moving platform and lights, driven by cutscene steps: the first
	/// deactivation turns the (moving, lit) parts off, an activation turns them on, and once the listener is locked a
	/// deactivation leaves them on.</summary>
	[Fact]
	public void ASwitchListenerRelaysToItsPartsUnlessLocked()
	{
		SwitchListener door = null;
		MovingPlatform platform = null;
		GameObject light = null;
		Engine.Build(() =>
		{
			door = new GameObject("door").AddComponent<SwitchListener>();
			platform = door.gameObject.AddComponent<MovingPlatform>();
			platform.canMove = true;
			platform.rigi = door.gameObject.AddComponent<Rigidbody2D>();
			platform.pathPoints = new[] { new MovingPlatform.PathPoint { Position = new Vector2(4f, 0f), Speed = 1f } };
			door.gameObject.AddComponent<Animator>();
			var lights = door.gameObject.AddComponent<SwitchableLights>();
			lights.sublight1 = light = new GameObject("light");
			lights.SwitchOnAnim = "on";
			lights.SwitchOffAnim = "off";
		});
		var cut = new GameObject("cutscene step");
		var step = cut.AddComponent<Cutscene_steps>();
		var affect = cut.AddComponent<CutsceneAffectSwitchListener>();
		void Run(bool on)
		{
			affect.SwitchListenersToActivate = on ? new[] { door } : new SwitchListener[0];
			affect.SwitchListenersToDeactivate = on ? new SwitchListener[0] : new[] { door };
			step.RunStepCallback();
			Frames(1);
		}
		Run(false);
		Assert.False(platform.canMove || light.activeSelf);
		Run(true);
		Assert.True(platform.canMove && light.activeSelf);
		door.Locked = true;
		Run(false);
		Assert.True(platform.canMove && light.activeSelf);
		Assert.Empty(Errors);
	}

	/// <summary>A wraith wandering right toward a centre straight above it turns by its steer speed on each move (a range
	/// of exactly 10 degrees, with no change per move): after its two moves in 0.75 s it heads 20 degrees up.</summary>
	[Fact]
	public void AWraithTurnsByItsSteerSpeedOnEachMove()
	{
		Player(new Vector2(100f, 0f));
		Rigidbody2D body = null;
		Engine.Build(() =>
		{
			var go = new GameObject("wraith");
			body = go.AddComponent<Rigidbody2D>();
			body.gravityScale = 0f;
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<Animator>();
			go.AddComponent<NPCID>().life = 10;
			var wraith = go.AddComponent<NPCAuraReactiveEnemyBrain>();
			wraith.UsesAwareness = false;
			wraith.ActionDelay = 0f;
			wraith.MoveCooldownRange = new Vector2(0.5f, 0.5f);
			wraith.SteerSpeedRange = new Vector2(10f, 10f);
			wraith.SteerSpeedDeltaRange = Vector2.zero;
			wraith.WanderCenters.Add(new GameObject("centre").transform);
			wraith.WanderCenters[0].position = new Vector2(0f, 50f);
		});
		body.velocity = Vector2.right;
		Frames(45);
		Assert.Equal(20f, Vector2.Angle(Vector2.right, body.velocity), 1);
		Assert.Empty(Errors);
	}

	/// <summary>A Lamara phase entered as its phase handler enters it (the brain's phase, then the glob drops started):
	/// its sequence's DisableDrops stops the drop spawners and, after a wait, EnableDrops starts them again.</summary>
	[Fact]
	public void ALamaraPhaseStopsAndStartsItsGlobDrops()
	{
		LamaraBossMainBrain lamara = null;
		Engine.Build(() =>
		{
			var core = new GameObject("core");
			core.AddComponent<SpriteRenderer>();
			core.AddComponent<NPCID>().life = 100;
			var coreBrain = core.AddComponent<LamaraBossCoreBrain>();
			coreBrain.enabled = false;
			var go = new GameObject("lamara");
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<NPCID>();
			lamara = go.AddComponent<LamaraBossMainBrain>();
			lamara.UsesAwareness = false;
			lamara.NewPhaseActionDelay = 0f;
			lamara.WaitDurationRange = new Vector2(1f, 1f);
			lamara.DropController = new GameObject("drops").AddComponent<LamaraGlobDropController>();
			lamara.DropController.Spawners = new[] { new GameObject("spawner").AddComponent<ProjectileSpawner>() };
			lamara.ActionStates = new[] { new LamaraBossMainBrain.LamaraActionState { Name = "Phase",
				ActionSequence = new[] { LamaraBossMainBrain.LamaraAction.DisableDrops, LamaraBossMainBrain.LamaraAction.Wait,
					LamaraBossMainBrain.LamaraAction.EnableDrops, LamaraBossMainBrain.LamaraAction.Wait },
				Cores = new[] { coreBrain } } };
		});
		lamara.EnterPhase("Phase");
		lamara.DropController.StartSpawning(new Vector2(0.5f, 0.5f));
		ProjectileSpawner spawner = lamara.DropController.Spawners[0];
		Assert.True(spawner.IsRunning);
		Frames(20);
		Assert.False(spawner.IsRunning);
		Frames(60);
		Assert.True(spawner.IsRunning);
		Assert.Empty(Errors);
	}

	/// <summary>A world saved by WorldInfoWrapper (JSON beside the .dat it reads) and gathered again: the room lookup finds
	/// a room by its name with all its fields, and gives null for a name no room has.</summary>
	[Fact]
	public void WorldInfoFindsARoomByNameFromTheSavedWorld()
	{
		string streaming = Path.Combine(DataFolder, "StreamingAssets"), world = "World" + System.Guid.NewGuid().ToString("N");
		Directory.CreateDirectory(Path.Combine(streaming, "World"));
		Engine.SetDataFolders(DataFolder, streaming);
		var info = new WorldInfo(64, 32, 20);
		info.level_quads = new[]
		{
			new WorldInfo.LevelQuad { name = "Forest_01", width = 2, height = 1 },
			new WorldInfo.LevelQuad { name = "Forest_02", x = 2, y = 1, width = 1, height = 3, save_point = true, save_point_id = 3, save_unlock_key = "fst", map_sprite = 5, map_color = 2, merchant = true, music_brush = "forest" },
		};
		WorldInfoWrapper.SaveToDisk(info, world);
		Assert.Contains("\"level_quads\"", File.ReadAllText(Path.Combine(streaming, "World", world + ".json")));

		Assert.Equal(64, WorldInfoWrapper.GatherWorldInfo(world).width);
		var room = WorldInfoWrapper.GetLevelQuadForRoomName("Forest_02");
		Assert.Equal((2, 1, 1, 3, true, 3, "fst", 5, 2, true, "forest"), (room.x, room.y, room.width, room.height, room.save_point,
			room.save_point_id, room.save_unlock_key, room.map_sprite, room.map_color, room.merchant, room.music_brush));
		Assert.Null(WorldInfoWrapper.GetLevelQuadForRoomName("Cave_01"));
		Assert.Empty(Errors);
	}
}
