/*
 * Shows a rectangle of VRAM as a plane object on the FeScript root layer. SetInitializeParam
 * collects size, VRAM offset, priority and colour from the definition heads. Initialize must run
 * after that: it creates the CsFesPlane, binds the VRAM region, turns the priority into the
 * anchor's z and applies the status. Dispose releases the plane before the base cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// プレーン (PLANE). VRAM の VRAM 位置から SIZE の範囲を、画面の POS (BASE が原点) に出す.
	/// PL でこれを指したオブジェクトはその範囲に描かれる. PRI は 0～65000 (大きいほど手前).
	/// </summary>
	public class FeScriptObjectPlane : FeScriptObject
	{
		protected CsFesPlane plane;
		private Vector2 size;
		private Vector2 vramPosition;
		private int priority;

		public FeScriptObjectPlane(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.PLANE;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			// Heads and params are paired by index, and extra entries on the longer list are
			// ignored. Heads not listed here were already handled by the base call above.
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				switch (head[i])
				{
					case InitializeHead.SIZE:
						size = param[i].paramVector2;
						break;
					case InitializeHead.VRAM:
						vramPosition = param[i].paramVector2;
						break;
					case InitializeHead.PRI:
						priority = param[i].paramInt;
						break;
					case InitializeHead.COLOR:
						Status.Color = param[i].paramColor;
						break;
				}
			}
		}

		public override void Initialize()
		{
			plane = new CsFesPlane();
			csObject = plane;
			plane.UpdateKeyName(finalObjectName);
			plane.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);
			// The system VRAM is used only when the player was set to System; otherwise the
			// default VRAM is used. If neither is found, the plane is left without a VRAM region.
			var vram = scriptPlayer.referenceVram == SystemData.ReferenceVram.System
				? SystemData.Instance.SystemVram : KeyManager<VramManager, CsVram>.Instance.GetDefault(null);
			if (vram != null)
			{
				// The int casts truncate fractional VRAM positions and sizes toward zero.
				plane.SetVram(vram, new Vector2Int((int)vramPosition.x, (int)vramPosition.y), new Vector2Int((int)size.x, (int)size.y));
			}
			var anchor = Status.Anchor;
			// Only z is overwritten, so anchor x and y set by the base parameters remain in place.
			anchor.z = PlanePriorityToZ(priority);
			Status.Anchor = anchor;
			ApplyStatus();
		}

		public override void Dispose()
		{
			plane?.Dispose();
			plane = null;
			base.Dispose();
		}

		public CsPlane GetPlane()
		{
			return plane;
		}

		public float GetPriority()
		{
			return priority;
		}

		public Vector3 GetVramPosition()
		{
			return vramPosition;
		}
	}
}
