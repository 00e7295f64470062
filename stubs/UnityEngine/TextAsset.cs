// Stand-in for the Unity engine: a text or binary asset; it holds the bytes of a file of an asset bundle.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] content = new byte[0];

		internal TextAsset( byte[] content )
		{
			this.content = content ?? new byte[0];
		}

		public byte[] bytes { get { return content; } }

		// The bytes read as UTF-8 (a byte order mark is skipped)
		public string text
		{
			get
			{
				using( var reader = new StreamReader( new MemoryStream( content ), Encoding.UTF8, true ) )
				{
					return reader.ReadToEnd();
				}
			}
		}

		public override string ToString()
		{
			return text;
		}
	}
}
