using System.Collections.Generic;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// Base of the planes, and itself the empty plane: a plane status and blend mode without
	/// objects. Registered in PlaneManager, it knows its key.
	/// </summary>
	public class CsPlaneBase : CsLayerBase
	{
		/// <summary>
		/// How a plane is laid over what is behind it.
		/// </summary>
		public enum BlendMode
		{
			Normal,
			Add1,
			Add2,
			Multiple,
			Inversion,
			Double,
		}

		private const string strBlend = "blend";

		public BlendMode Blend { get; private set; } = BlendMode.Normal;

		public CsPlaneBase()
		{
			LayerType = LayerType.PlaneBase;
			VisualStatusSet = new PlaneVisualStatusSet();
		}

		/// <summary>
		/// Gives the plane a layer id, for a plane that makes no objects.
		/// </summary>
		public void MakeLayerId()
		{
			LayerId = new CsLayerId(this);
		}

		public virtual void SetBlendMode(BlendMode mode)
		{
			Blend = mode;
		}

		/// <summary>
		/// Takes over the status and blend mode of the plane this one replaces, and its place in
		/// the layer tree when it has none of its own.
		/// </summary>
		public void CopyStatus(CsPlaneBase plane)
		{
			VisualStatusSet.Copy(plane.VisualStatusSet);
			VisualStatusSet.ForcedUpdate();
			SetBlendMode(plane.Blend);
			if (ParentLayer == null && plane.ParentLayer != null)
			{
				SetParentLayer(plane.ParentLayer);
			}
		}

		/// <summary>
		/// Stops the motions and goes back to the default status and blend mode.
		/// </summary>
		public void ClearPlane()
		{
			ClearMotion();
			ClearStatus();
			SetBlendMode(BlendMode.Normal);
		}

		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);
			saveBuffer.SetInt(strBlend, (int)Blend);
		}

		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);
			SetBlendMode((BlendMode)saveBuffer.GetInt(strBlend));
			return result;
		}

		public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			base.OnDebugData(saveBuffer, text);
			text.Add(string.Format("{0} : {1}", strBlend, (BlendMode)saveBuffer.GetInt(strBlend)));
		}

		public override List<string> GetSavePackKeys()
		{
			var keys = base.GetSavePackKeys();
			keys.Add(strBlend);
			return keys;
		}
	}
}
