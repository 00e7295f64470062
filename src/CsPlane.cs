using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Plane that shows an area of a VRAM: a base object for placement with a render child that
	/// draws the VRAM cameras' textures, and under the VRAM a container for its graphics, masked
	/// to the area.
	/// </summary>
	public class CsPlane : CsPlaneBase
	{
		public PlaneBaseGameObject PlaneBaseGameObject { get; protected set; }
		public PlaneRenderGameObject PlaneRenderGameObject { get; protected set; }
		public PlaneVramGameObject PlaneVramGameObject { get; protected set; }
		public PlaneVramMaskGameObject PlaneVramMaskGameObject { get; protected set; }

		/// <summary>
		/// The plane's area in its VRAM (y down).
		/// </summary>
		public RectInt VramRect { get; protected set; }

		public CsVram linkVram { get; private set; }

		private RelativeStatus relativeStatus;

		public CsPlane()
		{
			LayerType = LayerType.Plane;
			LayerId = new CsLayerId(this);
			VisualStatusSet.Clear();
			Initialize();
		}

		~CsPlane()
		{
			FinalizeQueue.Add(Dispose);
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				relativeStatus?.Unlink(VisualStatusSet);
				DestroyObject();
			}
			base.Dispose();
		}

		protected virtual void Initialize()
		{
			BaseGameObject = new GameObject();
			PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
			PlaneBaseGameObject.Initialize(this);

			// レンダーターゲット
			var renderParent = new GameObject();
			PlaneRenderGameObject = renderParent.AddComponent<PlaneRenderGameObject>();
			PlaneRenderGameObject.Initialize(this);

			// Vram
			var vramObject = new GameObject();
			PlaneVramGameObject = vramObject.AddComponent<PlaneVramGameObject>();
			PlaneVramGameObject.Initialize(this);

			// プレーンVram
			var planeVramMaskObject = new GameObject();
			PlaneVramMaskGameObject = planeVramMaskObject.AddComponent<PlaneVramMaskGameObject>();
			PlaneVramMaskGameObject.Initialize(this);
		}

		protected virtual void DestroyObject()
		{
			if (PlaneRenderGameObject != null)
			{
				PlaneRenderGameObject.Dispose();
				PlaneRenderGameObject = null;
			}
			if (PlaneBaseGameObject != null)
			{
				PlaneBaseGameObject.Dispose();
				PlaneBaseGameObject = null;
			}
			if (PlaneVramMaskGameObject != null)
			{
				PlaneVramMaskGameObject.Dispose();
				PlaneVramMaskGameObject = null;
			}
			if (PlaneVramGameObject != null)
			{
				PlaneVramGameObject.Dispose();
				Object.Destroy(PlaneVramGameObject.gameObject);
				PlaneVramGameObject = null;
			}
			if (BaseGameObject != null)
			{
				Object.Destroy(BaseGameObject);
				BaseGameObject = null;
			}
		}

		protected override void UpdateObjectName(string name)
		{
			PlaneBaseGameObject?.SetName();
			PlaneRenderGameObject?.SetName();
			PlaneVramGameObject?.SetName();
			PlaneVramMaskGameObject?.SetName();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			PlaneBaseGameObject?.SetHierarchy();
		}

		/// <summary>
		/// Puts the plane on an area of vram: its graphics go under that VRAM.
		/// </summary>
		public void SetVram(CsVram vram, Vector2Int vramPosition, Vector2Int size)
		{
			linkVram = vram;
			PlaneVramGameObject.SetHierarchy(vram);
			SetVramPosition(vramPosition, size);
		}

		/// <summary>
		/// Moves the graphics' container to the area, tells the linked VRAM, and resizes the mask.
		/// </summary>
		public virtual void SetVramPosition(Vector2Int vramPosition, Vector2Int size)
		{
			PlaneVramGameObject.transform.ChangeLocalPositionWithChildren((Vector2)vramPosition.FlipY());

			if (linkVram != null)
			{
				linkVram.SetPlane(this, vramPosition, size);
			}

			PlaneVramMaskGameObject.SetSize(size);
			VramRect = new RectInt(vramPosition, size);
			Invalidate();
		}

		/// <summary>
		/// The whole area is to be drawn again.
		/// </summary>
		public void Invalidate()
		{
			linkVram?.InvallidateVramRect(this, new[] { new RectInt(0, 0, VramRect.width, VramRect.height) });
		}

		/// <summary>
		/// Rectangles of the area (plane pixels) are to be drawn again.
		/// </summary>
		public void InvalidateVramRect(Vector3 position, List<RectInt> rects)
		{
			linkVram?.InvallidateVramRect(this, rects);
		}

		/// <summary>
		/// A graphic joined or left the plane.
		/// </summary>
		public void ChangeLinkGraphic()
		{
			Invalidate();
		}

		/// <summary>
		/// The plane moves with a relative status (the camera).
		/// </summary>
		public void LinkRelativeStatus(RelativeStatus status)
		{
			relativeStatus?.Unlink(VisualStatusSet);
			relativeStatus = status;
			relativeStatus?.Link(VisualStatusSet);
		}

		public override void SetBlendMode(BlendMode mode)
		{
			base.SetBlendMode(mode);
			PlaneRenderGameObject?.SetBlendMode(mode);
		}

		public override void UpdateStatus()
		{
			if (isDispose)
			{
				return;
			}
			var status = Status;

			// プレーンベース
			{
				var transform = PlaneBaseGameObject.transform;
				var resolutionOffset = (Vector3)SystemData.Instance.ResolutionOffset;
				transform.localPosition = (status.Position.FlipY() + status.Shift.FlipY()) + resolutionOffset;
				transform.rotation = status.Quaternion;
				transform.localScale = status.Scale;
			}

			// レンダーターゲット
			PlaneRenderGameObject.transform.localPosition = -status.Anchor.FlipY();

			Color32 color;
			if (VisualStatusSet.GetUpdateColor(out color))
			{
				PlaneRenderGameObject.SetColor(color);
			}

			base.UpdateStatus();
		}
	}
}
