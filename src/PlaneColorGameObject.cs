using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// The render child of a colour plane: one quad of the plane's size, from its top-left corner
	/// down, in the plane's colour and blend mode.
	/// </summary>
	public class PlaneColorGameObject : CsMeshRenderer
	{
		private CsColorPlane OwnerPlane = null;
		private Material material = null;
		private CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;

		protected override void Update()
		{
			// The plane keeps its blend mode; the quad follows it.
			if (OwnerPlane != null && OwnerPlane.Blend != blendMode)
			{
				SetBlendMode(OwnerPlane.Blend);
			}
			base.Update();
		}

		public void Initialize(CsColorPlane plane)
		{
			OwnerPlane = plane;
			this.transform.SetParent(plane.PlaneBaseGameObject.transform, false);

			material = Object.Instantiate(Resources.Load("Materials/PlaneMaterial") as Material);
			material.mainTexture = SingletonMonoBehaviour<DalraDorMain>.Instance.Resource.whiteSprite.texture;
			SetMaterials(new[] { material });
			SetBlendMode(blendMode);
		}

		public void SetName()
		{
			this.name = "PlaneColor : " + OwnerPlane.KeyName;
		}

		public void Dispose()
		{
			OwnerPlane = null;
			Destroy(this.gameObject);
		}

		public void SetSize(Vector2Int size)
		{
			SetVertices(new[] {
				new Vector3(0, -size.y, 0),
				new Vector3(0, 0, 0),
				new Vector3(size.x, 0, 0),
				new Vector3(size.x, -size.y, 0),
			});
			SetUVs(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) });
			SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
		}

		/// <summary>
		/// Source and destination factors for the shader, as the other plane renderers give them.
		/// </summary>
		public void SetBlendMode(CsPlaneBase.BlendMode mode)
		{
			UnityEngine.Rendering.BlendMode src, dst;
			switch (mode)
			{
			case CsPlaneBase.BlendMode.Add1:
				src = UnityEngine.Rendering.BlendMode.SrcAlpha;
				dst = UnityEngine.Rendering.BlendMode.One;
				break;
			case CsPlaneBase.BlendMode.Add2:
				src = UnityEngine.Rendering.BlendMode.One;
				dst = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
				break;
			case CsPlaneBase.BlendMode.Multiple:
				src = UnityEngine.Rendering.BlendMode.Zero;
				dst = UnityEngine.Rendering.BlendMode.SrcColor;
				break;
			case CsPlaneBase.BlendMode.Inversion:
				src = UnityEngine.Rendering.BlendMode.OneMinusDstColor;
				dst = UnityEngine.Rendering.BlendMode.Zero;
				break;
			case CsPlaneBase.BlendMode.Double:
				src = UnityEngine.Rendering.BlendMode.DstColor;
				dst = UnityEngine.Rendering.BlendMode.One;
				break;
			default:
				src = UnityEngine.Rendering.BlendMode.SrcAlpha;
				dst = UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
				break;
			}
			material.SetFloat("_SrcFactor", (float)src);
			material.SetFloat("_DstFactor", (float)dst);
			blendMode = mode;
		}
	}
}
