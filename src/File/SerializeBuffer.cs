using System.IO;
using ProtoBuf;

namespace DalraDor.File
{
	/// <summary>
	/// Ordered value store: Read gives back what Write wrote, in the same order and of the
	/// same type. Each value is one length-prefixed protobuf message.
	/// </summary>
	public class SerializeBuffer
	{
		[ProtoContract]
		private class Box<T>
		{
			[ProtoMember(1)]
			public T Value;
		}

		private readonly MemoryStream stream;

		public SerializeBuffer()
		{
			stream = new MemoryStream();
		}

		/// <summary>
		/// Reads from the start of data.
		/// </summary>
		public SerializeBuffer(byte[] data)
		{
			stream = new MemoryStream(data, false);
		}

		public void Write<T>(T value)
		{
			Serializer.SerializeWithLengthPrefix(stream, new Box<T> { Value = value }, PrefixStyle.Base128, 1);
		}

		/// <summary>
		/// Past the end this gives the type's default.
		/// </summary>
		public T Read<T>()
		{
			var box = Serializer.DeserializeWithLengthPrefix<Box<T>>(stream, PrefixStyle.Base128, 1);
			return box == null ? default(T) : box.Value;
		}

		public byte[] ToArray()
		{
			return stream.ToArray();
		}
	}
}
