using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Shows a captured screen: one quad of the capture texture's size, centred on the object,
	/// with the material of the effect (draw, wipe, mosaic, blur) and its alpha and level.
	/// </summary>
	public class PlaneCaptureGameObject : CsMeshRenderer
	{
		private CsCapturePlane OwnerPlane = null;
		private Material material = null;
		private Color32 color = new Color32(255, 255, 255, 255);

		public void Initialize(CsCapturePlane plane)
		{
			OwnerPlane = plane;
		}

		public void SetName()
		{
			this.name = "PlaneCapture : " + OwnerPlane.KeyName;
		}

		public void SetHierarchy()
		{
			var parent = OwnerPlane.ParentLayer?.BaseGameObject;
			if (parent != null)
			{
				this.transform.SetParent(parent.transform, false);
			}
		}

		public void Dispose()
		{
			material = null;
			OwnerPlane = null;
		}

		/// <summary>
		/// The effect's material ("Materials/Capture/" and the mode) over the captured texture;
		/// a wipe takes its shape from mask.
		/// </summary>
		public void SetTexture(CsCapturePlane.RenderMode mode, RenderTexture texture, Texture2D mask)
		{
			material = Object.Instantiate(Resources.Load("Materials/Capture/" + mode) as Material);
			material.mainTexture = texture;
			material.SetTexture("_MaskTex", mask);
			SetMaterials(new[] { material });

			float x = texture.width / 2f;
			float y = texture.height / 2f;
			SetVertices(new[] { new Vector3(-x, -y, 0), new Vector3(-x, y, 0), new Vector3(x, y, 0), new Vector3(x, -y, 0) });
			SetUVs(new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) });
			SetTriangles(new[] { 0, 1, 2, 2, 3, 0 }, 0);
			SetColor(color);
		}

		public override void SetColor(Color32 color)
		{
			this.color = color;
			base.SetColor(color);
			material?.SetColor("_Color", color);
		}

		/// <summary>
		/// 0 (clear) to 1 (opaque).
		/// </summary>
		public void SetAlpha(float alpha)
		{
			color.a = (byte)Mathf.Lerp(0f, 255f, alpha);
			SetColor(color);
		}

		/// <summary>
		/// How far the effect has gone (CsCapturePlane turns a level of 0 to 512 into 0 to 2).
		/// </summary>
		public void SetLevel(float level)
		{
			material?.SetFloat("_Level", level);
		}

		public void SetBlurLevel(float level)
		{
			material?.SetFloat("_BlurLevel", level);
		}

		public void SetActive(bool active)
		{
			this.gameObject.SetActive(active);
		}
	}
}
