/*
 * Keeps a per-key record of whether a world entity has ever loaded, is loaded now, or has been
 * consumed, and uses it to decide whether that entity may spawn again. Awake seeds the record from
 * the save data for the current world. The static wrappers then route spawn, unload and consume
 * calls to the single instance, each of which reads an EntityState copy, changes it and writes it
 * back. saveData copies the lasting flags back into the save data. A fixed list of chest keys is
 * checked against the same record to compute a consumed fraction and to unlock a collection
 * achievement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Tracks possibly-unique entities to prevent them from outlasting their usefulness.
/// Gives every such entity a unique key, tracks their availability.
/// </summary>
public class EntityTracker : MonoBehaviour
{
	/************************PUBLIC****************************/
	[System.Serializable]
	public struct EntityState
	{
		/// <summary>
		/// Set by spawn and never cleared by the methods here; it is persisted by saveData.
		/// </summary>
		public bool LoadedOnce;
		/// <summary>
		/// Runtime only: saveData never writes it, and the constructor resets it.
		/// </summary>
		public bool CurrentlyLoaded;
		/// <summary>
		/// While true, canSpawn refuses the key; only spawn sets it back to false.
		/// </summary>
		public bool Consumed;

		public EntityState(SaveData.EntityModel model)
		{
			LoadedOnce = model.LoadedOnce;
			Consumed = model.Consumed;
			// Nothing is in the scene when state is rebuilt from a save, so every restored entry
			// starts unloaded.
			CurrentlyLoaded = false;
		}
	}

	/// <summary>
	/// Chest state is found by exact string match against _entityStates, so an entry here only
	/// counts once the same key has been consumed. Entries follow the scene_object_index_x_y_suffix
	/// layout that generateKey builds.
	/// </summary>
	private static readonly string[] all_chest_entity_keys = new string[]
	{
		"RoomSwitch8_chest_15_-0.8_-6.1_0",
		"RoomSwitch9_chestrare_1_10.5_3.9_0",
		"RoomSwitch10_chest_1_-7.4_-6.1_0",
		"RoomSwitch12_chest_1_13.2_-0.6_0",
		"RoomSwitch14_chestrare_7_3.0_-0.1_0",
		"RoomSwitch15_chestrare_3_-7.9_-0.1_2",
		"RoomSwitch19_chestrare_29_11.2_-4.1_1",
		"RoomSwitch19_chest (1)_15_13.2_-4.1_1",
		"RoomSwitch22_chestrare (1)_1_-5.1_5.9_0",
		"RoomSwitch22_chestrare_1_6.3_-0.1_0",
		"RoomSwitch23_chest_1_-7.0_2.9_0",
		"RoomSwitch24_chestrare_1_11.4_1.9_0",
		"RoomSwitch26_chest_3_-11.5_-6.1_0",
		"RoomSwitch26_chestrare_35_-0.1_-6.1_1",
		"RoomSwitch28_chestrare_1_-7.2_-6.1_0",
		"RoomSwitch30_chestrare_1_-7.2_1.9_0",
		"RoomSwitch30_chest_2_-14.3_-0.1_0",
		"RoomSwitch34_chest_2_-13.3_3.9_0",
		"RoomSwitch36_chestrare_1_-4.3_3.9_0",
		"RoomSwitch37_chestrare_3_-3.8_-1.1_0",
		"RoomSwitch37_chest_1_-0.6_-1.1_0",
		"RoomSwitch39_chest_1_1.2_1.8_0",
		"RoomSwitch41_chest_2_12.5_-0.2_1",
		"RoomSwitch45_chestrare_1_13.3_-4.1_0",
		"RoomSwitch17_chest_1_11.2_-4.1_0",
		"RoomSwitch48_chestrare_7_-0.1_-0.1_3",
		"RoomSwitch48_chest_6_-0.2_-6.1_2",
		"RoomSwitch52_chestrare_1_13.1_-2.1_0",
		"RoomSwitch54_chestrare (1)_1_-10.7_-2.1_0",
		"RoomSwitch54_chestrare_9_-10.8_-2.1_0",
		"Roomswitch59_sanctuaryEastEntrance_chest_15_-3.1_1.9_3",
		"RoomSwitch62_sanctuaryRuins_entrance_chestrare_1_-2.9_1.9_0",
		"RoomSwitch65_ruins_merchant_enter_chestrare_1_11.7_-2.1_0",
		"RoomSwitch_ruins68_bigroompos2_chestrare (1)_1_-13.2_5.9_0",
		"RoomSwitch_ruins68_bigroompos2_chestrare_12_-13.4_5.9_0",
		"RoomSwitch_ruins72_chestrare (1)_1_-1.8_2.9_0",
		"RoomSwitch_ruins72_chest (1)_2_-11.4_0.9_0",
		"RoomSwitch_ruins72_chestrare_12_-12.7_0.9_7",
		"RoomSwitch_ruins73_chest_1_-6.8_3.9_0",
		"RoomSwitch_ruins77_preboss_chest_1_-1.8_-4.1_0",
		"RoomSwitch80_stinky_puzzle_chest_12_11.3_-6.1_1",
		"RoomSwitch_ruins83_chestrare_1_-13.4_3.9_0",
		"RoomSwitch_ruins85_chest_1_3.4_3.9_0",
		"RoomSwitch_ruins87_prison_entrance_chest_2_7.9_2.9_1",
		"RoomSwitch_ruins88_chestrare_1_-14.1_1.9_0",
		"RoomSwitch_ruins89_chestrare_1_-13.3_1.9_0",
		"RoomSwitch_ruins90_chest_2_6.8_-6.1_0",
		"RoomSwitch_ruins92_chestrare_6_10.9_2.8_4",
		"RoomSwitch_ruins93_chestrare_18_8.5_-4.1_0",
		"RoomSwitch_ruins97_chest_1_-11.4_-5.1_0",
		"RoomSwitch_ruins96_prison_inside2_chest_5_13.8_3.9_0",
		"RoomSwitch_ruins_99_chest_1_13.2_2.9_0",
		"RoomSwitch_ruins_99_chest (1)_36_-1.0_-4.1_1",
		"RoomSwitch_ruins100_chest_1_-9.3_-4.1_0",
		"RoomSwitch32_chestrare_1_1.1_-1.1_0",
		"RoomSwitch_ruins111_chestrare (1)_2_8.9_-4.1_0",
		"RoomSwitch_ruins111_chestrare_4_-12.8_-2.1_3",
		"RoomSwitch_drakeboss_chestrare_1_5.9_-6.1_0",
		"RoomSwitch_ruins115_chestrare_2_-2.5_3.9_1",
		"RoomSwitch_ruins120_chest_1_-10.2_3.9_0",
		"RoomSwitch_ruins121_chestrare_1_9.9_-7.1_0",
		"RoomSwitch_ruins122_chestrare_gravity_3_11.6_0.8_0",
		"RoomSwitch_ruins123_chestrare_1_-14.4_-6.1_0",
		"RoomSwitch_tunnel_124_chest_13_-7.3_-4.1_1",
		"RoomSwitch_tunnel_125_chestrare_4_-13.1_0.9_3",
		"RoomSwitch_tunnel_125_chestrare_gravity_2_-1.1_-5.3_0",
		"RoomSwitch_tunnel_127_chest_1_9.0_-7.1_0",
		"RoomSwitch_tunnel_128_chestrare_1_7.2_3.8_0",
		"RoomSwitch_tunnel_130_chestrare_1_14.5_1.9_0",
		"RoomSwitch_tunnel_131_chestrare_7_-9.3_-4.1_0",
		"RoomSwitch_tunnel_133_chest_1_9.2_-4.1_0",
		"RoomSwitch_tunnel_133_chestrare_5_11.4_-4.1_1",
		"Roomsanctuary_139_chestrare_1_11.6_-2.1_0",
		"Roomsanctuary_139_chest (1)_49_-11.5_-2.1_1",
		"RoomSwitch61_sanc_upwest_chestrare_1_-12.8_-4.1_0",
		"mournsalt_143_chestrare_2_-12.8_0.1_0",
		"mournsalt_144_chest_1_-8.7_-6.1_0",
		"mournsalt_146_chestrare_1_12.7_1.9_0",
		"mournsalt_146_chest_1_4.8_-7.1_0",
		"mournsalt_151_chest_1_-11.0_-6.1_0",
		"mournsalt_149_chest_1_-5.1_-6.1_0",
		"mournsalt_153_chestrare_1_9.7_3.9_0",
		"mournsalt_154_chestrare_1_-13.3_4.9_0",
		"mournsalt_155_chest_1_7.3_-3.1_0",
		"mournsalt_155_chestrare_2_11.3_-3.1_1",
		"mournsalt_157_chest_3_0.1_4.9_1",
		"mournsalt_158_chestrare_1_13.9_-6.2_0",
		"mournsalt_159_chest_1_-3.1_-6.1_0",
		"mournsalt_160_save_chest_1_-7.4_5.9_0",
		"mournsalt_160_save_chestrare_32_11.4_-0.1_3",
		"mournsalt_162_chestrare_3_-13.8_1.9_0",
		"mournsalt_163_chestrare_1_-12.7_-4.1_0",
		"mournsalt_165_chestrare_15_12.7_-0.2_0",
		"mournsalt_166_chest_8_7.0_1.9_2",
		"mournsalt_167_chestrare_1_13.3_-5.1_0",
		"mournsalt_168_chestrare_1_13.3_-6.1_0",
		"mournsalt_169_save_chestrare_8_13.0_3.9_0",
		"mournsalt_171_chestrare_2_6.7_3.9_1",
		"mournsalt_173_chestrare_2_6.2_-0.1_0",
		"mournsalt_174_chestrare_3_9.2_3.9_0",
		"mournsalt_177_chestrare_1_5.2_-2.1_0",
		"mournsalt_179_chest_1_-11.1_1.9_0",
		"palace_183_chestrare_7_4.4_-6.1_0",
		"palace_188_chestrare_2_-5.2_1.9_0",
		"palace_191_chest_1_12.9_1.8_0",
		"palace_191_chestrare_2_10.9_1.8_0",
		"palace_193_chest_3_3.0_-4.2_1",
		"palace_195_chestrare_5_5.1_-6.2_3",
		"palace_197_chestrare_1_12.5_1.8_0",
		"palace_199_chestrare_2_-9.0_-0.1_0",
		"palace_200_chestrare_9_5.4_-1.1_0",
		"palace_202_chest_46_-4.7_-6.2_0",
		"palace_204_chestrare_1_-14.4_2.9_0",
		"palace_207_chest_37_-14.4_-1.1_0",
		"zRoomSwitch_catacombs_210_chest_1_-12.0_-6.1_0",
		"catacombs_215_chest_3_7.5_-6.1_0",
		"catacombs_215_chestrare_1_8.2_2.9_0",
		"catacombs_216_chestrare_13_-14.2_1.9_4",
		"mournsalt_218_chestrare_3_-2.8_6.0_1",
		"eastcorruption_221_chestrare_gravity_2_10.0_4.3_0",
		"eastcorruption_221_chest_5_-5.3_5.9_0",
		"eastcorruption_223_chest_1_0.9_-2.1_0",
		"eastcorruption_223_chestrare_4_-6.2_-4.2_0",
		"eastcorruption_225_chestrare_1_-0.8_-2.1_0",
		"catacombs_218_chestrare_13_-13.2_-5.2_4",
		"catacombs_227_chestrare_1_10.6_4.9_0",
		"catacombs_230_chest_5_-14.3_0.9_3",
		"catacombs_232_chest_1_-13.3_4.4_0",
		"catacombs_233_chestrare_8_-13.1_-3.2_4",
		"catacombs_234_chestrare_3_11.2_-2.1_2",
		"catacombs_236_chest_1_12.1_-6.1_0",
		"catacombs_239_chestrare_9_14.1_2.9_0",
		"catacombs_240_chestrare_2_10.0_-7.2_0",
		"catacombs_241_chestrare_2_-14.1_0.9_1",
		"catacombs_242_chestrare_1_-14.3_-2.1_0",
		"catacombs_243_chest_3_9.0_3.9_0",
		"catacombs_244_chest_1_13.8_-5.1_0",
		"catacombs_245_chestrare_1_-13.3_3.9_0",
		"catacombs_248_chestrare_2_14.4_0.9_0",
		"catacombs_250_chestrare_10_9.0_3.9_2",
		"catacombs_255_chestrare_1_10.2_4.1_0",
		"catacombs_257 corrupt_chestrare_1_-11.0_4.9_0",
		"catacombs_259 corrupt_chestrare_1_13.3_0.9_0",
		"catacombs_260 corrupt_chest_1_-3.8_5.1_0",
		"catacombs_266_chest_1_-11.0_3.9_0",
		"RoomSwitch_tunnel_275_chestrare_6_-14.2_1.9_3",
		"RoomSwitch_tunnel_277_chestrare_1_-11.1_5.9_0",
		"RoomSwitch_tunnel_278_chestrare_2_11.2_1.9_1",
		"RoomSwitch_tunnel_278_chest_3_-11.0_3.9_0",
		"RoomSwitch_tunnel_279_chestrare_3_10.0_3.9_0",
		"RoomSwitch_Ogre_284_chest_1_-1.3_-6.1_0",
		"RoomSwitch_Ogre_287_chestrare_1_-4.5_3.9_0",
		"RoomSwitch_Ogre_288_chest_1_-12.7_-5.0_0",
		"RoomSwitch_cave_289_chestrare_2_5.1_-2.2_0",
		"RoomSwitch_cave_289_chestrare (1)_31_12.7_-3.1_0",
		"RoomSwitch_cave_289_chestrare (2)_34_12.8_1.9_0",
		"RoomSwitch_cave_289_chestrare (3)_43_6.1_3.9_1",
		"RoomSwitch_cave_289_chestrare (5)_52_-3.3_-2.1_0",
		"RoomSwitch_cave_289_chestrare (4)_53_-12.0_3.9_1",
		"RoomSwitch_cave_289_chestrare (6)_54_-12.5_-6.1_2",
		"RoomSwitch_cave_289_chestrare (7)_56_-1.4_1.9_3",
		"RoomSwitch_cave_290_chestrare_1_-8.4_-0.2_0",
		"RoomSwitch_Ogre_298_chestrare_1_-12.9_-6.1_0",
		"RoomSwitch_Ogre_299_save_chestrare_1_-13.1_-2.1_0",
		"RoomSwitch_Ogre_303_chestrare_7_8.5_-0.1_0",
		"RoomSwitch_Ogre_304_chest_6_8.5_-6.0_1",
		"RoomSwitch_Ogre_307_chest_1_0.0_-4.1_0",
		"RoomSwitch_Ogre_308_chest_4_-0.8_-6.1_0",
		"RoomSwitch_Ogre_311_chestrare_10_-13.2_-6.1_0",
		"RoomSwitch_Ogre_313_chestrare_3_-13.3_-4.1_0",
		"RoomSwitch_Ogre_315_chest_gravity_5_9.5_-6.1_0",
		"RoomSwitch_Ogre_315_chest (1)_1_-13.2_-4.1_0",
		"RoomSwitch_Ogre_318_chest_3_-9.6_3.9_0",
		"catacombs_321 corrupt 1_chestrare_4_1.1_-2.1_0",
		"mournsalt_323_chestrare_5_-10.4_-4.1_0",
		"FD_catacombs_212_chestrare_21_-1.0_-2.1_2",
		"FD_mournsalt_176_chest_2_7.7_1.9_0",
		"FD_mournsalt_179_chestrare_3_-10.8_1.9_1",
		"FD_mournsalt_179_chest_1_11.0_6.1_0",
		"FD_mournsalt_218_chest_8_11.9_-6.1_0",
		"FD_palace_198_chestrare_2_13.2_-3.1_0",
		"FD_palace_201 copy182_chest_1_6.9_-0.1_0",
		"FD_Roomsanctuary_139_chest_3_-11.4_-6.1_1",
		"FD_Roomsanctuary_139_chestrare_24_11.6_-2.1_4",
		"FD_RoomSwitch141_merchant_chestrare_2_-5.5_-6.1_0",
		"FD_RoomSwitch17b_chestrare_1_-10.6_5.8_0",
		"FD_RoomSwitch24_chestrare_1_11.0_1.8_0",
		"FD_RoomSwitch34_chestrare_1_-11.7_3.9_0",
		"FD_RoomSwitch36_chest_8_-13.0_-2.1_0",
		"FD_RoomSwitch48_chest_19_5.3_-0.1_1",
		"FD_RoomSwitch8_chest_20_-1.0_-6.1_0",
		"FD_RoomSwitch9_chestrare_1_-1.2_3.9_0",
		"FD_RoomSwitch9_chest_7_-1.3_-2.1_1",
		"FD_RoomSwitch_Ogre_317_chestrare_4_-14.3_-7.1_2",
		"FD_RoomSwitch_Ogre_317_chest_2_-8.7_3.9_0",
		"FD_RoomSwitch_Ogre_318_exit1_chest_15_-9.6_3.9_0",
		"FD_RoomSwitch_ruins109_chestrare_3_13.1_1.9_0",
		"FD_RoomSwitch_ruins120_chest_25_-10.2_3.9_0",
		"FD_RoomSwitch_ruins77_preboss_chest_1_9.9_4.3_0",
		"FD_RoomSwitch_ruins92_chest_1_-13.2_1.9_0",
		"FD_RoomSwitch_ruins98_chestrare_11_4.8_2.9_0",
		"FD_RoomSwitch_tunnel_126_chestrare_2_-11.2_-5.2_0",
		"FD_RoomSwitch_tunnel_126_chest_10_-11.8_-2.1_1",
		"FD_RoomSwitch_tunnel_281_chest_4_-13.0_-4.1_2"
	};

	/// <summary>
	/// Can we load the requested entity?
	/// </summary>
	public static bool CanSpawn(string entityKey)
	{
		// Like the wrappers below, this requires Awake to have set _instance; unlike
		// SaveEntityData and CheckChestsAchievement, it does not check for null.
		return _instance.canSpawn(entityKey);
	}

	/// <summary>
	/// Marks the entity as loaded as you first spawn it. 
	/// </summary>
	public static void Spawn(string entityKey)
	{
		_instance.spawn(entityKey);
	}

	/// <summary>
	/// Disable the entity when you are done with it, even though it should have unloaded normally already.
	/// </summary>
	public static void Unload(string entityKey)
	{
		_instance.unload(entityKey);
	}

	/// <summary>
	/// Consume the entitiy. 
	/// </summary>
	public static void Consume(string entityKey)
	{
		_instance.consume(entityKey);
	}

	/// <summary>
	/// Returns a fraction from 0 to 1, not a value from 0 to 100.
	/// </summary>
	public static float PercentOfChestsConsumed()
	{
		return _instance.percentOfChestsConsumed();
	}

	/// <summary>
	/// Feed me an entity key to get its assigned state.
	/// </summary>
	public static EntityTracker.EntityState GetState(string entityKey)
	{
		return _instance.getState(entityKey);
	}

	public static void AssignKeys()
	{
	}

	public static void SaveEntityData()
	{
		// When no tracker exists, saving is skipped instead of failing.
		if (_instance != null)
		{
			_instance.saveData();
		}
	}

	private const string UNDO_ACTION = "World Entity Name";
	/************************PRIVATE****************************/
	private static EntityTracker _instance;
	
	/// <summary>
	/// Holds only keys restored from the save or touched by spawn, unload or consume. getState
	/// treats any other key as all-false without adding it.
	/// </summary>
	private Dictionary<string, EntityState> _entityStates;

	private void Awake()
	{
		// If several trackers wake, the last one becomes the target of every static call.
		_instance = this;
		_entityStates = new Dictionary<string, EntityState>();
		// Without loaded save data the table starts empty, so every key may spawn.
		if (SaveData.DataLoaded)
		{
			Dictionary<string, SaveData.EntityModel> entityKeyStates = SaveData.GetEntityStatesForWorld(SaveData.CurrentWorldName);
			foreach (string key in entityKeyStates.Keys)
			{
				// Keys come from a dictionary, so they are unique and Add cannot hit a duplicate.
				_entityStates.Add(key, new EntityState(entityKeyStates[key]));
			}
		}
	}

	private static void generateKey(string sceneName, WorldEntity entity, int i, int suffix)
	{
		// N1 rounds to one decimal, e.g. x = -0.83 gives "-0.8", so positions that round to the
		// same tenth produce the same text.
		string x_pos = string.Format("{0:N1}", entity.transform.position.x);
		string y_pos = string.Format("{0:N1}", entity.transform.position.y);
		// For example, scene "RoomSwitch8", object "chest", i = 15, position (-0.83, -6.12) and
		// suffix 0 give "RoomSwitch8_chest_15_-0.8_-6.1_0".
		entity.EntityKey = sceneName + "_" + entity.gameObject.name + "_" + i + "_" + x_pos + "_" + y_pos + "_" + suffix;
	}

	/// <summary>
	/// Can we load the requested entity?
	/// </summary>
	private bool canSpawn(string entityKey) {
		// A key that has never been seen may always spawn.
		if (!_entityStates.ContainsKey(entityKey))
		{
			return true;
		}
		else
		{
			EntityState state = _entityStates[entityKey];
			// Both must be false: a loaded copy blocks a second spawn, and consumption blocks it
			// until spawn clears Consumed.
			return !state.CurrentlyLoaded && !state.Consumed;
		}
	}

	/// <summary>
	/// Marks the entity as loaded as you first spawn it. 
	/// </summary>
	private void spawn(string entityKey)
	{
		// EntityState is a struct, so getState hands back a copy; the store on the last line is
		// what makes these changes take effect.
		EntityState state = getState(entityKey);
		state.CurrentlyLoaded = true;
		state.LoadedOnce = true;
		// Spawning a consumed key clears its consumption, so after a later unload canSpawn returns
		// true for it again.
		state.Consumed = false;
		_entityStates[entityKey] = state;
	}

	/// <summary>
	/// Disable the entity when you are done with it, even though it should have unloaded normally already.
	/// </summary>
	private void unload(string entityKey)
	{
		// For an unknown key this adds an entry with LoadedOnce still false.
		EntityState state = getState(entityKey);
		state.CurrentlyLoaded = false;
		_entityStates[entityKey] = state;
	}

	private void consume(string entityKey)
	{
		EntityState state = getState(entityKey);
		// Clearing CurrentlyLoaded here does not reopen spawning, because Consumed now blocks
		// canSpawn.
		state.CurrentlyLoaded = false;
		state.Consumed = true;
		_entityStates[entityKey] = state;
	}

	/// <summary>
	/// Never adds an entry. An unknown key yields an all-false state, so lookups such as the chest
	/// checks leave the table unchanged.
	/// </summary>
	private EntityState getState(string entityKey)
	{
		EntityState state;
		if (_entityStates.ContainsKey(entityKey))
		{
			state = _entityStates[entityKey];
		}
		else
		{
			// Every field is assigned so the uninitialized local struct is definitely assigned
			// before the return, as C# requires.
			state.LoadedOnce = false;
			state.CurrentlyLoaded = false;
			state.Consumed = false;
		}
		return state;
	}

	private void saveData()
	{
		// Only LoadedOnce and Consumed are copied into the save models; CurrentlyLoaded is
		// dropped.
		Dictionary<string, SaveData.EntityModel> entityKeyStates = SaveData.GetEntityStatesForWorld(SaveData.CurrentWorldName);
		foreach (string key in _entityStates.Keys)
		{
			EntityState state = _entityStates[key];
			SaveData.EntityModel model;
			// Saved entries with no counterpart in _entityStates are not visited and stay as they
			// were.
			if (entityKeyStates.ContainsKey(key))
			{
				model = entityKeyStates[key];
			}
			else
			{
				model = new SaveData.EntityModel();
				entityKeyStates.Add(key, model);
			}
			model.LoadedOnce = state.LoadedOnce;
			model.Consumed = state.Consumed;
		}
	}

	private float percentOfChestsConsumed()
	{
		// len is a float so the division at the end is floating-point; for example, 4 consumed out
		// of 10 keys gives 0.4.
		float len = all_chest_entity_keys.Length;
		float n_consumed = 0;
		for (int i = 0; i < len; i += 1)
		{
			// A chest key that was never registered reads as not consumed.
			EntityState state = getState(all_chest_entity_keys[i]);
			if (state.Consumed)
			{
				n_consumed += 1;
			}
		}
		return n_consumed / len;
	}

	public static void CheckChestsAchievement()
	{
		// Unlike the other static entry points, this returns quietly when no tracker exists.
		if(_instance == null)
		{
			return;
		}
		float len = all_chest_entity_keys.Length;
		for (int i = 0; i < len; i += 1)
		{
			EntityState state = _instance.getState(all_chest_entity_keys[i]);
			// Stops at the first unconsumed chest, so the achievement unlocks only when every
			// listed key is consumed.
			if (!state.Consumed)
			{
				return;
			}
		}
		AchievementManager.UnlockAchievement("COLLECTION_CHESTS");
	}
}
