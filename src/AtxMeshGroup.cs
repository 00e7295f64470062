using System.Collections.Generic;

namespace DalraDor
{
	/// <summary>
	/// The textures that a picture's meshes draw with.
	/// </summary>
	public class AtxMeshGroup
	{
		/// <summary>
		/// Pages of one image, one per submesh in submesh order.
		/// </summary>
		public class TextureSet
		{
			public AtxImageBase AtxImage;
			public List<int> TextureIndexList = new List<int>();
		}
	}
} // end of namespace DalraDor
