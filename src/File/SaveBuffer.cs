using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DalraDor.File
{
	/// <summary>
	/// Save data of one object: named values stored as bytes. A buffer can itself be stored as
	/// the value of another (ToByteArray / FromByteArray). A missing key reads as null or 0.
	/// </summary>
	public class SaveBuffer
	{
		public Dictionary<string, byte[]> DataBuffer { get; } = new Dictionary<string, byte[]>();

		public ICollection<string> Keys
		{
			get { return DataBuffer.Keys; }
		}

		/// <summary>
		/// Setting null removes the key.
		/// </summary>
		public byte[] this[string key]
		{
			get
			{
				byte[] data;
				return DataBuffer.TryGetValue(key, out data) ? data : null;
			}
			set
			{
				if (value == null)
				{
					DataBuffer.Remove(key);
				}
				else
				{
					DataBuffer[key] = value;
				}
			}
		}

		public void SetString(string key, string value)
		{
			this[key] = value == null ? null : Encoding.UTF8.GetBytes(value);
		}

		public string GetString(string key)
		{
			var data = this[key];
			return data == null ? null : Encoding.UTF8.GetString(data);
		}

		public void SetInt(string key, int value)
		{
			this[key] = BitConverter.GetBytes(value);
		}

		public int GetInt(string key)
		{
			var data = this[key];
			return data == null || data.Length != 4 ? 0 : BitConverter.ToInt32(data, 0);
		}

		public void SetFloat(string key, float value)
		{
			this[key] = BitConverter.GetBytes(value);
		}

		public float GetFloat(string key)
		{
			var data = this[key];
			return data == null || data.Length != 4 ? 0f : BitConverter.ToSingle(data, 0);
		}

		/// <summary>
		/// Entry count, then per entry: key, length, bytes.
		/// </summary>
		public byte[] ToByteArray()
		{
			using (var stream = new MemoryStream())
			{
				using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
				{
					writer.Write(DataBuffer.Count);
					foreach (var pair in DataBuffer)
					{
						writer.Write(pair.Key);
						writer.Write(pair.Value.Length);
						writer.Write(pair.Value);
					}
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Null when data is null or not a whole buffer.
		/// </summary>
		public static SaveBuffer FromByteArray(byte[] data)
		{
			if (data == null)
			{
				return null;
			}
			try
			{
				var buffer = new SaveBuffer();
				using (var reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8))
				{
					int count = reader.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						string key = reader.ReadString();
						int length = reader.ReadInt32();
						byte[] value = reader.ReadBytes(length);
						if (length < 0 || value.Length != length)
						{
							return null;
						}
						buffer.DataBuffer[key] = value;
					}
					return reader.BaseStream.Position == data.Length ? buffer : null;
				}
			}
			catch (Exception e) when (e is IOException || e is ArgumentException)
			{
				return null;
			}
		}

		/// <summary>
		/// Lets obj write into this buffer. With pack, only the keys obj lists in
		/// GetSavePackKeys are kept (all of them when it lists none).
		/// </summary>
		public void OnSaveDataProcess(ISaveData obj, bool pack = true)
		{
			obj.OnSaveData(this);
			var keys = pack ? obj.GetSavePackKeys() : null;
			if (keys != null)
			{
				foreach (var key in new List<string>(DataBuffer.Keys))
				{
					if (!keys.Contains(key))
					{
						DataBuffer.Remove(key);
					}
				}
			}
		}

		public bool OnLoadDataProcess(ISaveData obj)
		{
			return obj.OnLoadData(this);
		}

		public void OnDebugDataProcess(ISaveData obj, SaveDebugText text)
		{
			obj.OnDebugData(this, text);
		}
	}
}
