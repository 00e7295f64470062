using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Motion;
using DalraDor.Status;

namespace DalraDor
{
	/// <summary>
	/// A node of the layer tree (a prototype object, not a MonoBehaviour): its status, its
	/// motions, its parent and inner layers, and the root GameObject that shows it. Subclasses
	/// apply the status to their objects in UpdateStatus and call the base last, which shows or
	/// hides the root object and records the status as shown.
	/// </summary>
	public class CsLayerBase : CsObject, IKeyName
	{
		private const string strStatus = "status";

		public LayerType LayerType { get; protected set; }
		public CsLayerId LayerId { get; protected set; }

		/// <summary>
		/// Name the layer is saved under in a LayerGroup.
		/// </summary>
		public string LayerName { get; set; }

		public string KeyName { get; protected set; }

		protected bool isDispose;
		public bool IsDispose
		{
			get { return isDispose; }
		}

		public GameObject BaseGameObject { get; protected set; }

		public CommonVisualStatusSet VisualStatusSet { get; protected set; } = new CommonVisualStatusSet();

		/// <summary>
		/// The status to show; commands and motions change it.
		/// </summary>
		public CommonVisualStatus Status
		{
			get { return VisualStatusSet.Now; }
		}

		protected CommonVisualStatus newVisualStatus
		{
			get { return VisualStatusSet.Now; }
		}

		protected CommonVisualStatus oldVisualStatus
		{
			get { return VisualStatusSet.Old; }
		}

		private CommonVisualStatus defaultStatus;
		private bool isTemporaryHide;

		public CsLayerBase ParentLayer { get; private set; }
		public List<CsLayerBase> InnerLayers { get; } = new List<CsLayerBase>();

		public void UpdateKeyName(string keyName)
		{
			KeyName = keyName;
			VisualStatusSet.Name = keyName;
			UpdateObjectName(keyName);
		}

		protected virtual void UpdateObjectName(string name)
		{
			if (BaseGameObject != null)
			{
				BaseGameObject.name = name;
			}
		}

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetPlaneMotion(VisualStatusSet, param);
		}

		/// <summary>
		/// Runs before the motions already held.
		/// </summary>
		public virtual bool InsertTopMotion(string[] param)
		{
			return MotionPlayer.InsertTopPlaneMotion(VisualStatusSet, param);
		}

		public override void InsertMotionList(List<CsMotion> list)
		{
			foreach (var motion in list)
			{
				motion.ChangeTargetStatus(VisualStatusSet);
			}
			base.InsertMotionList(list);
		}

		public void SetParentLayer(CsLayerBase parentLayer)
		{
			OnChangeParent(parentLayer);
		}

		/// <summary>
		/// Records the new parent; overrides then move their objects under it.
		/// </summary>
		protected virtual void OnChangeParent(CsLayerBase parentLayer)
		{
			ParentLayer?.InnerLayers.Remove(this);
			ParentLayer = parentLayer;
			parentLayer?.InnerLayers.Add(this);
		}

		/// <summary>
		/// Called once a frame while the layer is in a layer set.
		/// </summary>
		public virtual void Update()
		{
		}

		public virtual void UpdateStatus()
		{
			bool display;
			if (VisualStatusSet.GetUpdateDisplay(out display))
			{
				ApplyDisplay();
			}
			VisualStatusSet.Commit();
		}

		/// <summary>
		/// Hides the layer without changing its status, or shows it as its status says.
		/// </summary>
		public void TemporaryHide(bool hide)
		{
			isTemporaryHide = hide;
			ApplyDisplay();
		}

		private void ApplyDisplay()
		{
			if (BaseGameObject != null)
			{
				BaseGameObject.SetActive(Status.IsDisplay && !isTemporaryHide);
			}
		}

		public void SetStatusPosition(Vector3 position)
		{
			Status.Position = position;
		}

		public void SetStatusPosition(VectorMask position)
		{
			position.Copy(ref Status.Position);
		}

		public void SetStatusAnchor(Vector3 anchor)
		{
			Status.Anchor = anchor;
		}

		public void SetStatusAnchor(VectorMask anchor)
		{
			anchor.Copy(ref Status.Anchor);
		}

		public void SetStatusShift(Vector3 shift)
		{
			Status.Shift = shift;
		}

		public void SetStatusShift(VectorMask shift)
		{
			shift.Copy(ref Status.Shift);
		}

		public void SetStatusScale(Vector3 scale)
		{
			Status.Scale = scale;
		}

		public void SetStatusScale(VectorMask scale)
		{
			scale.Copy(ref Status.Scale);
		}

		public void SetStatusRotate(Vector3 rotate)
		{
			Status.Rotate = rotate;
		}

		public void SetStatusRotate(VectorMask rotate)
		{
			rotate.Copy(ref Status.Rotate);
		}

		public void SetStatusColor(Color32 color)
		{
			Status.Color = color;
		}

		public void SetStatusTone(Color tone)
		{
			Status.Tone = tone;
		}

		public void SetStatusDisplay(bool display)
		{
			Status.IsDisplay = display;
		}

		public bool GetUpdateAnchor(out Vector3 anchor)
		{
			return VisualStatusSet.GetUpdateAnchor(out anchor);
		}

		public bool GetUpdateColor(out Color32 color)
		{
			return VisualStatusSet.GetUpdateColor(out color);
		}

		public bool GetUpdateTone(out Color tone)
		{
			return VisualStatusSet.GetUpdateTone(out tone);
		}

		public bool GetUpdateDisplay(out bool display)
		{
			return VisualStatusSet.GetUpdateDisplay(out display);
		}

		/// <summary>
		/// Keeps the current status as the one ClearStatus goes back to.
		/// </summary>
		public void SetStatusDefault()
		{
			defaultStatus = new CommonVisualStatus();
			defaultStatus.Copy(Status);
		}

		/// <summary>
		/// Back to the default status (a new one before SetStatusDefault); all of it is applied
		/// at the next update.
		/// </summary>
		public void ClearStatus()
		{
			if (defaultStatus != null)
			{
				Status.Copy(defaultStatus);
			}
			else
			{
				Status.Clear();
			}
			VisualStatusSet.ForcedUpdate();
		}

		/// <summary>
		/// Leaves the tree; the inner layers are not disposed, they only lose their parent.
		/// </summary>
		public override void Dispose()
		{
			if (!isDispose)
			{
				isDispose = true;
				ParentLayer?.InnerLayers.Remove(this);
				ParentLayer = null;
				foreach (var layer in InnerLayers)
				{
					layer.ParentLayer = null;
				}
				InnerLayers.Clear();
			}
			base.Dispose();
		}

		//-----------------------------
		// Save Data
		//-----------------------------
		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);

			var status = Status;
			var buffer = new SerializeBuffer();
			buffer.Write(status.Position.ToArray());
			buffer.Write(status.Anchor.ToArray());
			buffer.Write(status.Shift.ToArray());
			buffer.Write(status.Scale.ToArray());
			buffer.Write(status.Rotate.ToArray());
			buffer.Write(new[] { status.Color.r, status.Color.g, status.Color.b, status.Color.a });
			buffer.Write(new[] { status.Tone.r, status.Tone.g, status.Tone.b, status.Tone.a });
			buffer.Write(status.IsDisplay);
			saveBuffer[strStatus] = buffer.ToArray();
		}

		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);

			var data = saveBuffer[strStatus];
			if (data != null)
			{
				var status = Status;
				var buffer = new SerializeBuffer(data);
				status.Position = status.Position.FromArray(buffer.Read<float[]>());
				status.Anchor = status.Anchor.FromArray(buffer.Read<float[]>());
				status.Shift = status.Shift.FromArray(buffer.Read<float[]>());
				status.Scale = status.Scale.FromArray(buffer.Read<float[]>());
				status.Rotate = status.Rotate.FromArray(buffer.Read<float[]>());
				var color = buffer.Read<byte[]>();
				var tone = buffer.Read<float[]>();
				if (color == null || color.Length != 4 || tone == null || tone.Length != 4)
				{
					return false;
				}
				status.Color = new Color32(color[0], color[1], color[2], color[3]);
				status.Tone = new Color(tone[0], tone[1], tone[2], tone[3]);
				status.IsDisplay = buffer.Read<bool>();
				VisualStatusSet.ForcedUpdate();
			}
			return result;
		}

		public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			base.OnDebugData(saveBuffer, text);

			var data = saveBuffer[strStatus];
			if (data != null)
			{
				var buffer = new SerializeBuffer(data);
				text.Add(string.Format("{0} : pos {1} anchor {2} shift {3} scale {4} rot {5}", strStatus,
					default(Vector3).FromArray(buffer.Read<float[]>()), default(Vector3).FromArray(buffer.Read<float[]>()),
					default(Vector3).FromArray(buffer.Read<float[]>()), default(Vector3).FromArray(buffer.Read<float[]>()),
					default(Vector3).FromArray(buffer.Read<float[]>())));
				text.Add(string.Format("color {0} tone {1} display {2}", string.Join(",", buffer.Read<byte[]>() ?? new byte[0]),
					string.Join(",", buffer.Read<float[]>() ?? new float[0]), buffer.Read<bool>()));
			}
		}

		public override List<string> GetSavePackKeys()
		{
			var keys = base.GetSavePackKeys();
			keys.Add(strStatus);
			return keys;
		}
	}
}
