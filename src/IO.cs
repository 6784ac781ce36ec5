using System;
using System.IO;
using ProtoBuf;
using UnityEngine;

namespace ProtoTest
{
	/// <summary>
	/// Reads and writes the player record as protocol buffers in Application.persistentDataPath.
	/// </summary>
	public class IO
	{
		public static void SavePlayerModel(string __fileName, PlayerVO __data)
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			using(FileStream file = File.Create(Path.Combine(Application.persistentDataPath, __fileName)))
			{
				Serializer.Serialize(file, __data);
			}
		}

		/// <summary>
		/// Hands the loaded PlayerVO to the callback, or null where there is no file.
		/// </summary>
		public static void LoadPlayerModel(string __fileName, Action<object> __callback)
		{
			string path = Path.Combine(Application.persistentDataPath, __fileName);
			PlayerVO data = null;
			if(File.Exists(path))
			{
				using(FileStream file = File.OpenRead(path))
				{
					data = Serializer.Deserialize<PlayerVO>(file);
				}
			}
			__callback(data);
		}
	}
}
