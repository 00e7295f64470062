/*
 * A solid colour plane. SetInitializeParam collects its size, priority, colour and alpha from the
 * definition columns, and Initialize builds the CsColorPlane under the script's root layer,
 * turning the priority into the anchor's Z.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// 色のプレーン (CPLANE). COLOR の色で SIZE の大きさの板を画面の POS (BASE が原点) に出す.
	/// </summary>
	public class FeScriptObjectCPlane : FeScriptObject
	{
		private CsColorPlane plane;
		/// <summary>
		/// Used only in Initialize, to derive the Z.
		/// </summary>
		private int priority;

		public Vector2 Size { get; private set; }

		public FeScriptObjectCPlane(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			objectType = ObjectType.CPLANE;
		}

		public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
		{
			base.SetInitializeParam(head, param);
			for (int i = 0; i < head.Count && i < param.Count; i++)
			{
				switch (head[i])
				{
					case InitializeHead.SIZE:
						Size = param[i].paramVector2;
						break;
					case InitializeHead.PRI:
						priority = param[i].paramInt;
						break;
					case InitializeHead.COLOR:
						Status.Color = param[i].paramColor;
						break;
					// Only alpha changes here. A COLOR column that comes later in the row replaces
					// the whole colour, alpha included.
					case InitializeHead.BLEND:
						var color = Status.Color;
						color.a = (byte)param[i].paramInt;
						Status.Color = color;
						break;
				}
			}
		}

		public override void Initialize()
		{
			// Assigning csObject lets the base class apply the status and run motions on this
			// plane.
			plane = new CsColorPlane();
			csObject = plane;
			plane.UpdateKeyName(finalObjectName);
			plane.SetSize(Size);
			plane.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);
			var anchor = Status.Anchor;
			// For example, PRI 64000 gives a Z of -10.
			anchor.z = PlanePriorityToZ(priority);
			Status.Anchor = anchor;
			ApplyStatus();
		}

		public override void Dispose()
		{
			// Runs before base.Dispose, which only drops the reference.
			plane?.Dispose();
			plane = null;
			base.Dispose();
		}

		public Vector3 GetPosition()
		{
			return Status.Position;
		}
	}
}
