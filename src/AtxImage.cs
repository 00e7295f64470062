using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The Unity version of the data converter.
	/// </summary>
	/// <seealso cref="DalraDor.AtxImageBase" />
	public class AtxImage : AtxImageBase
	{
		/// <summary>
		/// One texture is appended per AddImage call, kept in call order.
		/// </summary>
		public List<Texture2D> texture2D { get; private set; } = new List<Texture2D>();

		/// <summary>
		/// Adds the image.
		/// </summary>
		/// <param name="textureName">Name.</param>
		/// <param name="data">Data.</param>
		protected override bool AddImage(string textureName, byte[] data)
		{
			using (File.FileMem fileMem = new File.FileMem(textureName, data))
			{
				var tex = fileMem.ReadTexture2D(!IsTextureReadable);
				texture2D.Add(tex);
				// Counts four bytes per pixel: a 256 x 128 texture adds 131072.
				DataSize += tex.width * tex.height * 4;
			}
			return true;
		}
	}
} // end of namespace DalraDor
