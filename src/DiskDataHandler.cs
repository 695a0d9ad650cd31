using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Reads and writes files under Application.persistentDataPath; every path given is relative to
/// it (e.g. "saveslots/AUTO.dat"). Data is stored with the binary formatter, so [Serializable]
/// types such as SaveData.DiskData read back whole, OptionalField and OnDeserialization included.
/// </summary>
public static class DiskDataHandler
{
	private static string fullPath(string path)
	{
		return Path.Combine(Application.persistentDataPath, path);
	}

	public static bool FileExists(string path)
	{
		return File.Exists(fullPath(path));
	}

	public static void GuaranteeDirectoryExists(string path)
	{
		Directory.CreateDirectory(fullPath(path));
	}

	/// <summary>
	/// Bare file names, without the folder; none when the folder does not exist.
	/// </summary>
	public static string[] GetAllFilesAtPath(string path)
	{
		string dir = fullPath(path);
		return Directory.Exists(dir) ? Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName) : new string[0];
	}

	public static void Copy(string fromPath, string toPath)
	{
		File.Copy(fullPath(fromPath), fullPath(toPath), true);
	}

	public static void Erase(string path)
	{
		if (FileExists(path))
			File.Delete(fullPath(path));
	}

	public static void Save<T>(string path, T data)
	{
		File.WriteAllBytes(fullPath(path), serialize(data));
	}

	/// <summary>
	/// The data is serialized before returning, so changes made to it afterwards are not written;
	/// only the file write runs in the background.
	/// </summary>
	public static Task SaveAsync<T>(string path, T data)
	{
		byte[] bytes = serialize(data);
		string full = fullPath(path);
		return Task.Run(() => File.WriteAllBytes(full, bytes));
	}

	/// <summary>
	/// A missing, damaged or foreign file gives default(T) with isValid false instead of throwing.
	/// </summary>
	public static T Load<T>(string path, out bool isValid)
	{
		isValid = false;
		try
		{
			using (FileStream stream = File.OpenRead(fullPath(path)))
			{
				object data = new BinaryFormatter().Deserialize(stream);
				if (data is T)
				{
					isValid = true;
					return (T)data;
				}
			}
		}
		catch (Exception)
		{
			// The callers report the failure.
		}
		return default(T);
	}

	private static byte[] serialize<T>(T data)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			new BinaryFormatter().Serialize(stream, data);
			return stream.ToArray();
		}
	}
}
