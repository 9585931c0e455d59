/*
 * SaveFile writes any object to a file with BinaryFormatter, replacing any existing file, and
 * LoadFile reads it back cast to T. A missing file returns default(T), and its error goes through
 * the project's Debug class.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
public static class DatUtility
{
	public static void SaveFile<T>(string path, T data)
	{
		BinaryFormatter bf = new BinaryFormatter();
		using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
		{
			bf.Serialize(fs, data);
			fs.Close();
		}
	}

	public static T LoadFile<T>(string path)
	{
		if (!File.Exists(path))
		{
			Debug.LogError(("[DATUtility] NotFound : " + path).Red());
			return default(T);
		}

		BinaryFormatter bf = new BinaryFormatter();
		using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
		{
			// The cast throws InvalidCastException if the file holds an object of a different
			// type.
			return (T)bf.Deserialize(fs);
		}
	}
}
