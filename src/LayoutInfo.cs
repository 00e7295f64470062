using System.Collections.Generic;
using Newtonsoft.Json;

namespace DalraDor
{
	/// <summary>
	/// The layout of an ATX picture, read from the JSON part of the file.
	/// Every position is in picture pixels, origin at the top-left, y going down.
	/// </summary>
	public class LayoutInfo
	{
		/// <summary>
		/// The size of the whole picture.
		/// </summary>
		public class CanvasInfo
		{
			[JsonProperty("width")]
			public int Width;
			[JsonProperty("height")]
			public int Height;
		}

		/// <summary>
		/// One rectangle copied from a texture page into the picture. The source has the same
		/// size as the destination.
		/// </summary>
		public class PieceInfo
		{
			/// <summary>Index of the texture page, in file order from 0.</summary>
			[JsonProperty("page")]
			public int page;
			/// <summary>Top-left of the source rectangle in the page.</summary>
			[JsonProperty("srcX")]
			public int srcX;
			[JsonProperty("srcY")]
			public int srcY;
			/// <summary>Destination rectangle in the picture.</summary>
			[JsonProperty("x")]
			public int x;
			[JsonProperty("y")]
			public int y;
			[JsonProperty("width")]
			public int width;
			[JsonProperty("height")]
			public int height;
		}

		/// <summary>
		/// One named part of the picture (the base or a diff).
		/// </summary>
		public class BlockInfo
		{
			/// <summary>
			/// The key that picks the block: a diff key of a name such as "ch01,1,2", or an id
			/// written in decimal.
			/// </summary>
			[JsonProperty("name")]
			public string name;
			/// <summary>Layer order: 0 lies in front, higher values further back.</summary>
			[JsonProperty("priority")]
			public int priority;
			/// <summary>The block's origin in the picture.</summary>
			[JsonProperty("anchorX")]
			public float anchorX;
			[JsonProperty("anchorY")]
			public float anchorY;
			[JsonProperty("pieces")]
			public List<PieceInfo> Piece = new List<PieceInfo>();
		}

		/// <summary>
		/// A rectangle the scripts look up by id (button areas, text positions).
		/// </summary>
		public class AttributeInfo
		{
			[JsonProperty("id")]
			public int id;
			[JsonProperty("x")]
			public int x;
			[JsonProperty("y")]
			public int y;
			[JsonProperty("width")]
			public int width;
			[JsonProperty("height")]
			public int height;
			/// <summary>0xAABBGGRR, written as a signed 32-bit number.</summary>
			[JsonProperty("color")]
			public int color;
		}

		[JsonProperty("canvas")]
		public CanvasInfo Canvas = new CanvasInfo();

		[JsonProperty("blocks")]
		public List<BlockInfo> Block = new List<BlockInfo>();

		[JsonProperty("attributes")]
		public List<AttributeInfo> Attribute = new List<AttributeInfo>();

		/// <summary>
		/// Gets the block with the given name, or null.
		/// </summary>
		public BlockInfo GetBlock(string name)
		{
			foreach (var block in Block)
			{
				if (block.name == name)
				{
					return block;
				}
			}
			return null;
		}
	}
} // end of namespace DalraDor
