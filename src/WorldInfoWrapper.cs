/*
 * Loads world layout data from a streaming-assets file and, in play mode, caches it in Info so
 * room lookups can query its level quads. GatherWorldInfo reads a binary-formatted string, passes
 * it through DataGatherer.GatherData and parses the result as JSON into a WorldInfo, falling back
 * to a default world when loading fails. The lookup methods scan Info.level_quads and so need a
 * load to have happened first during play. SaveToDisk writes a readable JSON copy and the .dat
 * file the loader reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using UnityEngine;

public static class WorldInfoWrapper
{
	public const string WORLD_INFO_PATH = "/World/";

	private static string _loadedWorldName;

	public static WorldInfo Info { get; private set; }

	/// <summary>
	/// BindToType throws for every type the formatter asks it to resolve, so deserialization stops
	/// with a SerializationException whenever the stream needs a type lookup.
	/// </summary>
	private sealed class StringOnlyBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			throw new SerializationException("Unexpected type '" + typeName + "' in world data");
		}
	}

	public static WorldInfo GatherWorldInfo(string worldName)
	{
		bool isPlaying = Application.isPlaying;
		// Outside play mode nothing is cached, so every editor call reads the file again.
		WorldInfo worldInfo = (isPlaying ? Info : null);
		if (worldInfo == null || _loadedWorldName != worldName)
		{
			string text = Application.streamingAssetsPath + WORLD_INFO_PATH + worldName + ".dat";
			bool loadedSuccessfully = false;
			if (File.Exists(text))
			{
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				binaryFormatter.Binder = new StringOnlyBinder();
				FileStream fileStream = File.Open(text, FileMode.Open);
				object obj = binaryFormatter.Deserialize(fileStream);
				if (obj is string)
				{
					string jsonData = DataGatherer.GatherData(obj as string);
					try
					{
						worldInfo = JsonConvert.DeserializeObject<WorldInfo>(jsonData);
						loadedSuccessfully = worldInfo != null;
					}
					catch (Exception ex)
					{
						Debug.LogError("Exception occurred when attempting to deserialize WorldInfo at '" + text + "':\n" + ex.Message);
					}
					// Set even when JSON parsing throws; the failure branch below then clears it.
					_loadedWorldName = worldName;
				}
				else
				{
					Debug.LogError("World data not seralized as string");
				}
				fileStream.Close();
			}
			if (!loadedSuccessfully)
			{
				Debug.LogError("Couldn't load world info for '" + worldName + "'!");
				// Callers still get a usable WorldInfo, and the cleared name makes the next call
				// retry the file.
				worldInfo = new WorldInfo(512, 512, 20);
				_loadedWorldName = "";
			}
			if (isPlaying)
			{
				Info = worldInfo;
			}
		}
		return worldInfo;
	}

	public static WorldInfo.LevelQuad GetLevelQuadForRoomName(string roomName)
	{
		if (Info != null)
		{
			return Info.GetLevelQuad(roomName);
		}
		Debug.LogError("No world info loaded when trying to get data for level quad '" + roomName + "'!");
		return null;
	}

	public static void GetNearbyMusicBrushes(string roomName, List<string> musicBrushes)
	{
		GetNearbyMusicBrushes(GetLevelQuadForRoomName(roomName), musicBrushes);
	}

	public static void GetNearbyMusicBrushes(WorldInfo.LevelQuad currentQuad, List<string> musicBrushes)
	{
		if (currentQuad == null)
		{
			return;
		}
		// The search area spans two quad sizes on each side. For example, x=10 and width=4 give a
		// horizontal span that starts at 2 with a width of 20.
		IntegerBounds nearbyBounds = new IntegerBounds(currentQuad.x - currentQuad.width * 2, currentQuad.y - currentQuad.height * 2, currentQuad.width * 5, currentQuad.height * 5);
		for (int i = 0; i < Info.level_quads.Length; i++)
		{
			WorldInfo.LevelQuad levelQuad = Info.level_quads[i];
			IntegerBounds bounds = new IntegerBounds(levelQuad.x, levelQuad.y, levelQuad.width, levelQuad.height);
			if (bounds.Overlaps(nearbyBounds))
			{
				musicBrushes.AddUnique(levelQuad.music_brush);
			}
		}
	}

	/// <summary>
	/// Returns the first other quad in array order whose bounds overlap this quad shifted by the
	/// offsets, or null if there is none. Info must already be loaded.
	/// </summary>
	public static WorldInfo.LevelQuad GetLevelQuadNeighbor(WorldInfo.LevelQuad currentLevelQuad, int xOffset, int yOffset)
	{
		IntegerBounds bounds = new IntegerBounds(currentLevelQuad.x + xOffset, currentLevelQuad.y + yOffset, currentLevelQuad.width, currentLevelQuad.height);
		for (int i = 0; i < Info.level_quads.Length; i++)
		{
			WorldInfo.LevelQuad levelQuad = Info.level_quads[i];
			if (levelQuad != currentLevelQuad)
			{
				IntegerBounds levelQuadBounds = new IntegerBounds(levelQuad.x, levelQuad.y, levelQuad.width, levelQuad.height);
				if (levelQuadBounds.Overlaps(bounds))
				{
					return levelQuad;
				}
			}
		}
		return null;
	}

	public static void SaveToDisk(WorldInfo info, string worldMapName)
	{
		string value = JsonConvert.SerializeObject(info, Formatting.Indented);
		string text = Application.streamingAssetsPath + WORLD_INFO_PATH + worldMapName;
		File.WriteAllText(text + ".json", value);
		// The .dat file stores compact JSON passed through DataGatherer.GatherData as a single
		// serialized string, which is the form GatherWorldInfo expects.
		string value2 = DataGatherer.GatherData(JsonConvert.SerializeObject(info));
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		text += ".dat";
		FileStream fileStream = (File.Exists(text) ? File.Open(text, FileMode.Open) : File.Create(text));
		binaryFormatter.Serialize(fileStream, value2);
		fileStream.Close();
	}
}
