using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace DalraDor
{
	/// <summary>
	/// Reads an ATX picture: a JSON layout and its PNG texture pages.
	/// The engine flavour (AtxImage) turns each page into a texture in AddImage.
	/// </summary>
	public abstract class AtxImageBase
	{
		/// <summary>
		/// One texture page: its name (as given to AddImage) and pixel size.
		/// </summary>
		public class PageInfo
		{
			public string name;
			public int width;
			public int height;
		}

		// "ATX1"
		static readonly byte[] Magic = { 0x41, 0x54, 0x58, 0x31 };

		/// <summary>
		/// Bytes the decoded textures take, counted by the subclass.
		/// </summary>
		public int DataSize { get; protected set; }

		/// <summary>
		/// Whether the textures keep their pixels readable after upload.
		/// </summary>
		public bool IsTextureReadable { get; set; }

		/// <summary>
		/// The texture pages, in file order; a piece's page indexes this list.
		/// </summary>
		public List<PageInfo> Pages { get; private set; } = new List<PageInfo>();

		/// <summary>
		/// The layout: canvas size, blocks and attribute rectangles.
		/// </summary>
		public LayoutInfo layoutInfo { get; private set; } = new LayoutInfo();

		/// <summary>
		/// Adds one texture page. Called once per page, in page order.
		/// </summary>
		/// <param name="textureName">Name.</param>
		/// <param name="data">PNG data.</param>
		protected abstract bool AddImage(string textureName, byte[] data);

		/// <summary>
		/// Reads the whole stream as an ATX file. The stream is left open.
		/// </summary>
		public bool Load(Stream stream, string name)
		{
			if (stream == null)
			{
				return false;
			}
			using (var mem = new MemoryStream())
			{
				stream.CopyTo(mem);
				return Load(mem.ToArray(), name);
			}
		}

		/// <summary>
		/// Reads an ATX file. Returns false when the data is not a whole ATX file; the pages and
		/// the layout are empty then.
		/// </summary>
		public bool Load(byte[] data, string name)
		{
			Pages.Clear();
			layoutInfo = new LayoutInfo();
			LayoutInfo layout = Read(data, name);
			if (layout == null)
			{
				Pages.Clear();
				return false;
			}
			layoutInfo = layout;
			return true;
		}

		// Reads the layout and hands the pages to AddImage; null on failure.
		LayoutInfo Read(byte[] data, string name)
		{
			if (data == null || data.Length < Magic.Length)
			{
				return null;
			}
			for (int i = 0; i < Magic.Length; i++)
			{
				if (data[i] != Magic[i])
				{
					return null;
				}
			}
			int pos = Magic.Length;

			// Layout
			int jsonLength;
			if (!ReadInt(data, ref pos, out jsonLength) || jsonLength > data.Length - pos)
			{
				return null;
			}
			LayoutInfo layout;
			try
			{
				layout = JsonConvert.DeserializeObject<LayoutInfo>(Encoding.UTF8.GetString(data, pos, jsonLength));
			}
			catch (JsonException)
			{
				return null;
			}
			if (layout == null)
			{
				return null;
			}
			pos += jsonLength;
			layout.Canvas ??= new LayoutInfo.CanvasInfo();
			layout.Block ??= new List<LayoutInfo.BlockInfo>();
			layout.Attribute ??= new List<LayoutInfo.AttributeInfo>();

			int pageCount;
			if (!ReadInt(data, ref pos, out pageCount))
			{
				return null;
			}

			// Every piece must name a page that is there.
			foreach (var block in layout.Block)
			{
				if (block == null)
				{
					return null;
				}
				block.Piece ??= new List<LayoutInfo.PieceInfo>();
				foreach (var piece in block.Piece)
				{
					if (piece == null || piece.page < 0 || piece.page >= pageCount)
					{
						return null;
					}
				}
			}
			if (layout.Attribute.Contains(null))
			{
				return null;
			}

			// Pages
			for (int page = 0; page < pageCount; page++)
			{
				int length;
				if (!ReadInt(data, ref pos, out length) || length > data.Length - pos)
				{
					return null;
				}
				var png = new byte[length];
				Buffer.BlockCopy(data, pos, png, 0, length);
				pos += length;

				// The size stands in the PNG header (0, 0 when it is not a PNG).
				var size = File.File.GetPngCanvasSize(png);
				var info = new PageInfo();
				info.name = name + ":" + page;
				info.width = size.x;
				info.height = size.y;
				if (info.width <= 0 || info.height <= 0)
				{
					return null;
				}
				if (!AddImage(info.name, png))
				{
					return null;
				}
				Pages.Add(info);
			}
			// Nothing may follow the last page.
			if (pos != data.Length)
			{
				return null;
			}
			return layout;
		}

		/// <summary>
		/// Reads a plain PNG as a picture of one page and one block "0" that covers it, with its
		/// anchor at the top-left. False when the data is not a PNG.
		/// </summary>
		public bool LoadPng(byte[] data, string name)
		{
			Pages.Clear();
			layoutInfo = new LayoutInfo();
			var size = File.File.GetPngCanvasSize(data);
			var info = new PageInfo();
			info.name = name + ":0";
			info.width = size.x;
			info.height = size.y;
			if (info.width <= 0 || info.height <= 0 || !AddImage(info.name, data))
			{
				return false;
			}
			Pages.Add(info);

			var piece = new LayoutInfo.PieceInfo();
			piece.width = info.width;
			piece.height = info.height;
			var block = new LayoutInfo.BlockInfo();
			block.name = "0";
			block.Piece.Add(piece);
			layoutInfo.Canvas.Width = info.width;
			layoutInfo.Canvas.Height = info.height;
			layoutInfo.Block.Add(block);
			return true;
		}

		/// <summary>
		/// Gets the block that the id picks (the block named by the id in decimal), or null.
		/// The file is the name the picture was asked for; the block depends on the id only.
		/// </summary>
		public LayoutInfo.BlockInfo GetBlockInfo(string file, int id)
		{
			return layoutInfo.GetBlock(id.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Gets the size of the whole picture.
		/// </summary>
		public LayoutInfo.CanvasInfo GetCanvasInfo()
		{
			return layoutInfo.Canvas;
		}

		/// <summary>
		/// Drops the pages and the layout. A subclass that holds textures releases them too.
		/// </summary>
		public virtual void Dispose()
		{
			Pages.Clear();
			layoutInfo = new LayoutInfo();
			DataSize = 0;
		}

		static bool ReadInt(byte[] data, ref int pos, out int value)
		{
			value = 0;
			if (data.Length - pos < 4)
			{
				return false;
			}
			value = data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16) | (data[pos + 3] << 24);
			pos += 4;
			return value >= 0;
		}
	}
} // end of namespace DalraDor
