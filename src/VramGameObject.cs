using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The VRAM's root object: its planes' graphics lie under it at their VRAM positions
	/// (x right, y down as -y), and its cameras, one for each square of TextureSize pixels,
	/// draw them into render textures that the planes show. A camera draws once after its
	/// square was invalidated.
	/// </summary>
	public class VramGameObject : MonoBehaviour
	{
		public int TextureSize { get; private set; } = 2048;

		private CsVram OwnerVram = null;
		private readonly List<VramCamera> cameras = new List<VramCamera>();
		private readonly List<RectInt> squares = new List<RectInt>();
		private readonly List<bool> invalid = new List<bool>();
		private readonly Dictionary<CsPlane, RectInt> planes = new Dictionary<CsPlane, RectInt>();

		public IList<VramCamera> Cameras
		{
			get { return cameras; }
		}

		public void Initialize(CsVram vram)
		{
			OwnerVram = vram;
		}

		/// <summary>
		/// Makes the cameras again: the size rounded up to whole squares.
		/// </summary>
		public void SetVramSize(Vector2Int size)
		{
			foreach (var camera in cameras)
			{
				Destroy(camera.gameObject);
			}
			cameras.Clear();
			squares.Clear();
			invalid.Clear();

			var squareSize = new Vector2Int(TextureSize, TextureSize);
			for (int y = 0; y < size.y; y += TextureSize)
			{
				for (int x = 0; x < size.x; x += TextureSize)
				{
					var offset = new Vector2Int(x, y);
					var cameraObject = OwnerVram.CameraBaseGameObject.CreateChild();
					cameraObject.name = string.Format("VramCamera ({0}, {1})", x, y);
					var camera = cameraObject.AddComponent<VramCamera>();
					camera.SetOffsetAndSize(ref offset, ref squareSize);
					camera.Initialize(this);
					cameras.Add(camera);
					squares.Add(new RectInt(offset, squareSize));
					invalid.Add(false);
				}
			}
		}

		/// <summary>
		/// The VRAM lies at its position from the world map area's corner.
		/// </summary>
		public void SetWorldMapPosition(Vector2 min)
		{
			var position = OwnerVram.VramPosition;
			this.transform.localPosition = new Vector3(min.x + position.x, -(min.y + position.y), 0);
		}

		/// <summary>
		/// The plane shows the area from position to endPosition: one texture for each camera
		/// square that the area crosses.
		/// </summary>
		public bool SetPlane(CsPlane plane, Vector2Int position, Vector2Int endPosition)
		{
			var area = new RectInt(position.x, position.y, endPosition.x - position.x, endPosition.y - position.y);
			planes[plane] = area;

			var render = plane.PlaneRenderGameObject;
			render.ClearVramTexture();
			for (int i = 0; i < cameras.Count; i++)
			{
				var square = squares[i];
				int xMin = System.Math.Max(area.xMin, square.xMin);
				int yMin = System.Math.Max(area.yMin, square.yMin);
				int xMax = System.Math.Min(area.xMax, square.xMax);
				int yMax = System.Math.Min(area.yMax, square.yMax);
				if (xMin >= xMax || yMin >= yMax)
				{
					continue;
				}
				var textureArea = new TextureArea(cameras[i].RenderTexture,
					new Vector2((float)(xMin - square.xMin) / TextureSize, (float)(yMin - square.yMin) / TextureSize),
					new Vector2((float)(xMax - xMin) / TextureSize, (float)(yMax - yMin) / TextureSize));
				render.AddVramTexture(new Vector2Int(xMin - area.xMin, yMin - area.yMin), new Vector2Int(xMax - xMin, yMax - yMin), ref textureArea);
			}
			InvalidateVramRect(plane, new[] { new RectInt(0, 0, area.width, area.height) });
			return true;
		}

		/// <summary>
		/// The cameras whose squares the rectangles (plane pixels) cross draw again.
		/// </summary>
		public void InvalidateVramRect(CsPlane plane, IList<RectInt> rects)
		{
			RectInt area;
			if (!planes.TryGetValue(plane, out area))
			{
				return;
			}
			foreach (var rect in rects)
			{
				int xMin = rect.xMin + area.xMin;
				int yMin = rect.yMin + area.yMin;
				for (int i = 0; i < squares.Count; i++)
				{
					var square = squares[i];
					invalid[i] |= xMin < square.xMax && square.xMin < xMin + rect.width
						&& yMin < square.yMax && square.yMin < yMin + rect.height;
				}
			}
		}

		/// <summary>
		/// Starts the cameras of the invalidated squares; each turns itself off after drawing.
		/// </summary>
		public void UpdateCamera()
		{
			for (int i = 0; i < cameras.Count; i++)
			{
				if (invalid[i])
				{
					cameras[i].gameObject.SetActive(true);
					invalid[i] = false;
				}
			}
		}
	}
}
