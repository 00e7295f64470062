/*
 * Holds one image or solid colour box as a layer, places it under a plane, and saves and restores
 * its settings. Setters such as SetStatusFileName, SetStatusColorBox and ReloadFile only raise the
 * IsLoaded or IsCreated flags on the GraphicVisualStatusSet. On the next UpdateStatus, UpdateImage
 * consumes those flags and calls ReadFile or CreateColorBox, then UpdatePosition2D applies
 * position, shift, anchor and scale to the GameObjects. Each visible change invalidates both the
 * old and the new status, so the parent plane's VRAM redraws the area left and the area entered. A
 * saved link plane name is only stored by OnLoadData; OnAfterLoad relinks by that name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using RenderTextureFormat = UnityEngine.RenderTextureFormat;
using DalraDor.Motion;
using DalraDor.Status;
using DalraDor.File;

namespace DalraDor
{
	[System.Serializable]
	public class CsGraphic : CsLayerBase, IKeyName
	{
		/// <summary>
		/// Graphicの処理を行うUnityLayer
		/// </summary>
		public GraphicBaseGameObject GraphicBaseGameObject { get; private set; }
		public GameObject GraphicImageGameObject { get; protected set; }

		/// <summary>
		/// The plane this graphic is attached to; GetLinkPlane, GetLinkPlaneSize and
		/// GetLinkPlaneRect read it, and MakeClone copies it.
		/// </summary>
		private CsPlaneBase linkPlane;
		/// <summary>
		/// Plane name set by every SetLinkPlane overload and by OnLoadData; OnAfterLoad uses it to
		/// find the plane again.
		/// </summary>
		private string linkPlaneName;
		public int orderPriority { get; protected set; }
		/// <summary>
		/// -1 until assigned; saved, loaded and cloned as it stands.
		/// </summary>
		public int referenceId { get; set; } = -1;

		protected ColorMode colorMode;
		protected float blurLevel = 1f;
		/// <summary>
		/// Set back to true by both Initialize and DestroyObject.
		/// </summary>
		public bool enableAutoTone = true;

		private Dictionary<int, AttributeInfo> Attribute;
		/// <summary>
		/// While true, UpdateImage returns at once and leaves IsLoaded and IsCreated pending, so
		/// the load or colour box waits until this is cleared.
		/// </summary>
		public bool stayUpdate;
		/// <summary>
		/// Key that ResetLinkPlane returns to; ClearGraphic uses it through ResetLinkPlane.
		/// </summary>
		protected string defaultLinkPlane;

		/// <summary>
		/// Returns null, and ignores writes, when VisualStatusSet is not a GraphicVisualStatusSet.
		/// </summary>
		public string FileName
		{
			get
			{
				string result = null;
				GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
				if (status != null)
				{
					result = status.FileName;
				}
				return result;
			}
			protected set
			{
				GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
				if (status != null)
				{
					status.FileName = value;
				}
			}
		}

		public class AttributeInfo
		{
			public int x;
			public int y;
			public int width;
			public int height;
			public int color;
		}

		public enum ColorMode
		{
			Normal,
			Mono,
			Sepia,
			NP
		}

		/// <summary>
		/// VisualStatusSet and LayerId are assigned before Initialize, which creates the
		/// GameObjects and passes this layer to the component.
		/// </summary>
		public CsGraphic()
		{
			LayerType = LayerType.Graphic;

			VisualStatusSet = new GraphicVisualStatusSet();
			LayerId = new CsLayerId(this, -1);
			Initialize();
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				DestroyObject();
			}
			base.Dispose();
		}

		/// <summary>
		/// The finalizer hands the same Dispose path to the main loop; the isDispose check stops the
		/// objects from being destroyed twice.
		/// </summary>
		~CsGraphic()
		{
			FinalizeQueue.Add(Dispose);
		}

		/// <summary>
		/// SetName is called only after KeyName and LayerName change, and is skipped once the
		/// component is destroyed.
		/// </summary>
		public void UpdateKeyName(string keyName)
		{
			KeyName = keyName;
			LayerName = keyName;

			GraphicBaseGameObject?.SetName();
			VisualStatusSet.Name = keyName;
		}

		/// <summary>
		/// BaseGameObject is created first because the GraphicBaseGameObject component is added to
		/// it.
		/// </summary>
		protected virtual void Initialize()
		{
			BaseGameObject = new GameObject();
			GraphicBaseGameObject = BaseGameObject.AddComponent<GraphicBaseGameObject>();
			GraphicBaseGameObject.Initialize(this);
			newVisualStatus.Tone = Color.white;
			enableAutoTone = true;
		}

		/// <summary>
		/// Graphicレイヤの破棄
		/// </summary>
		void DestroyObject()
		{
			if (BaseGameObject != null)
			{
				UnityEngine.Object.Destroy(BaseGameObject);
				BaseGameObject = null;
			}

			if (GraphicBaseGameObject != null)
			{
				GraphicBaseGameObject.Dispose();
				UnityEngine.Object.Destroy(GraphicBaseGameObject);
				GraphicBaseGameObject = null;
			}
			enableAutoTone = true;
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			// Uses GraphicBaseGameObject without a null check, so the parent must not change after
			// DestroyObject.
			GraphicBaseGameObject.SetHierarchy();
		}

		public override void InsertMotionList(List<CsMotion> list)
		{
			foreach (CsMotion motion in list)
			{
				// Each motion is pointed at this layer's status set before the base inserts the
				// list.
				motion.ChangeTargetStatus(VisualStatusSet);
			}
			base.InsertMotionList(list);
		}

		/// <summary>
		/// Invalidates the old area only when it was displayed. The tone is read before ClearMotion
		/// and ClearStatus and written back to the same status object afterwards. The file name and
		/// all flags are cleared, so UpdateImage then has nothing to load, and the link plane, blur
		/// and colour mode return to their defaults.
		/// </summary>
		public virtual void ClearGraphic()
		{
			CommonVisualStatus  status = oldVisualStatus;

			if (status.IsDisplay)
			{
				Invalidate(oldVisualStatus);
			}

			Color tone_color = status.Tone;
			ClearMotion();
			ClearStatus();

			GraphicVisualStatusSet statusSet = VisualStatusSet as GraphicVisualStatusSet;
			if (statusSet != null)
			{
				statusSet.FileName = "";
				statusSet.IsCreated = false;
				statusSet.IsLoaded = false;
				statusSet.IsManualUpdate = false;
			}
			status.Tone = tone_color;
			ResetLinkPlane();
			blurLevel = 1f;
			colorMode = ColorMode.Normal;
		}

		public string GetFilename()
		{
			string result = null;
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null)
			{
				result = status.FileName;
			}
			return result;
		}

		public void SetStatusLoaded(bool value)
		{
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null)
			{
				status.IsLoaded = value;
			}
		}

		/// <summary>
		/// Marks a file load for the next UpdateStatus. IsCreated is cleared so UpdateImage takes
		/// the file branch and not the colour box branch.
		/// </summary>
		public void SetStatusFileName(string fileName, ImageFlipAttribute attribute)
		{
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null)
			{
				status.FileName = fileName;
				status.IsLoaded = true;
				status.Attribute = attribute;
				status.IsCreated = false;
				status.IsManualUpdate = true;
			}
		}
		
		/// <summary>
		/// The reverse of SetStatusFileName: IsCreated is raised and IsLoaded cleared, so the next
		/// UpdateStatus calls CreateColorBox with this colour and size.
		/// </summary>
		public void SetStatusColorBox(Color32 color, Vector2 size)
		{
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null)
			{
				status.Color = color;
				status.BoxSize = size;
				status.IsCreated = true;
				status.IsLoaded = false;
			}
		}

		public void SetStatusAttribute(ImageFlipAttribute attribute)
		{
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null)
			{
				status.Attribute = attribute;
			}
		}

		/// <summary>
		/// Does nothing when there is no file name, so a colour box or empty graphic is never
		/// turned into a file load.
		/// </summary>
		public virtual void ReloadFile()
		{
			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;
			if (status != null && !string.IsNullOrEmpty(status.FileName))
			{
				status.IsLoaded = true;
				status.IsCreated = false;
			}
		}

		public override bool SetMotion(string[] param)
		{
			return MotionPlayer.SetGraphicMotion(VisualStatusSet, param);
		}

		public override bool InsertTopMotion(string[] param)
		{
			return MotionPlayer.InsertTopGraphicMotion(VisualStatusSet, param);
		}

		/// <summary>
		/// 画像の更新処理
		/// </summary>
		private bool UpdateImage(GraphicVisualStatus status)
		{
			if (stayUpdate)
				return true;

			GraphicVisualStatusSet visualStatusSet = (GraphicVisualStatusSet)VisualStatusSet;

			if (!visualStatusSet.IsLoaded && !visualStatusSet.IsCreated)
				return true;

			// Marks the area the current image occupies before it is replaced.
			Invalidate(oldVisualStatus);

			bool isLoaded = visualStatusSet.IsLoaded;
			bool isCreated = visualStatusSet.IsCreated;
			visualStatusSet.IsLoaded = false;
			visualStatusSet.IsCreated = false;

			if (isLoaded)
			{
				if (!string.IsNullOrEmpty(visualStatusSet.FileName))
				{
					if (ReadFile(visualStatusSet.FileName))
					{
						Invalidate(newVisualStatus);

						VisualStatusSet.ForcedUpdate();
						return true;
					}
					else if(visualStatusSet.FileName.Contains("_"))
					{
						string path = visualStatusSet.FileName.Replace('_', ',');
						if (ReadFile(path))
						{
							Invalidate(newVisualStatus);

							VisualStatusSet.ForcedUpdate();
							return true;
						}
					}
				}
			}
			else if(isCreated)
			{
				if (CreateColorBox(visualStatusSet.Color, visualStatusSet.BoxSize))
				{
					Invalidate(newVisualStatus);

					VisualStatusSet.ForcedUpdate();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A disposed layer skips the base update as well. Position is applied only when
		/// UpdateImage succeeds, so after a failed load the transform stays as it was for that
		/// frame.
		/// </summary>
		public override void UpdateStatus()
		{
			if(VisualStatusSet.IsForcedUpdate && KeyName == "bg 0") Debug.Log($"[{KeyName}] : ForcedUpdate ({DalraDorMain.Instance.FrameCount})");

			if (isDispose)
				return;

			GraphicVisualStatusSet graphicStatusSet = VisualStatusSet as GraphicVisualStatusSet;

			if (UpdateImage(graphicStatusSet.newGraphicStatus))
			{
				UpdatePosition2D(graphicStatusSet);
			}
			base.UpdateStatus();
		}

		/// <summary>
		/// Returns early unless at least one of anchor, shift, position, scale or display reports a
		/// change. The base object goes to position plus shift, each passed through FlipY, with z
		/// taken from the anchor. The image child is moved by the negated anchor with z zeroed. For
		/// example, with position (100,50), shift (10,0) and anchor (20,30,5), the base gets
		/// FlipY(100,50)+FlipY(10,0) at z 5, and the image gets -FlipY(20,30,0).
		/// </summary>
		void UpdatePosition2D(GraphicVisualStatusSet status)
		{
			bool isUpdateAnchor = status.GetUpdateAnchor(out Vector3 anchor);
			bool isUpdateShift = status.GetUpdateShift(out Vector3 shift);
			bool isUpdatePosition = status.GetUpdatePosition(out Vector3 position);
			bool isUpdateScale = status.GetUpdateScale(out Vector3 scale);
			bool isUpdateDisplay = status.GetUpdateDisplay(out var display);

			if (!(
				isUpdateAnchor ||
				isUpdateShift ||
				isUpdatePosition ||
				isUpdateScale ||
				isUpdateDisplay
				))
				return;

			Invalidate(oldVisualStatus);
			Invalidate(newVisualStatus);

			if (GraphicBaseGameObject != null)
			{
				var transform = GraphicBaseGameObject.transform;
				var pos = position.FlipY() + shift.FlipY();
				pos.z = anchor.z;
				transform.localPosition = pos;
				transform.localScale = scale;
			}

			if (GraphicImageGameObject != null)
			{
				var transform = GraphicImageGameObject.transform;
				anchor.z = 0f;
				transform.localPosition = -anchor.FlipY();
			}
		}

		void UpdatePosition3D(GraphicVisualStatusSet status)
		{
		}

		/// <summary>
		/// Works only when the parent is a CsPlane and Status is a GraphicVisualStatus. Each
		/// rectangle is moved by Status's position truncated to int, so position (100.7,40) and a
		/// rect from (0,0) to (64,32) give RectInt(100,40,64,32). Nothing is sent to the plane for
		/// an empty list.
		/// </summary>
		void InvalidateVramRect(List<RectInt> srcRects)
		{
			if (!(ParentLayer is CsPlane parentPlane))
				return;

			if (!(Status is GraphicVisualStatus graphicStatus))
			{
				return;
			}

			bool IsDisplay = graphicStatus.IsDisplay;
			bool isUpdateVram = graphicStatus.isUpdateVram;

			graphicStatus.isUpdateVram = false;

			Vector3 Position = graphicStatus.Position;
			int posX = (int)graphicStatus.Position.x;
			int posY = (int)graphicStatus.Position.y;

			List<RectInt> rectList = new List<RectInt>();

			foreach (RectInt rect in srcRects)
			{
				int left = posX + rect.xMin;
				int top = posY + rect.yMin;
				int right = posX + rect.xMax;
				int bottom = posY + rect.yMax;
				rectList.Add(new RectInt(left, top, right - left, bottom - top));
			}

			if (rectList.Count > 0)
				parentPlane?.InvalidateVramRect(Position, rectList);
		}

		/// <summary>
		/// Statuses that are hidden or not graphic statuses invalidate nothing.
		/// </summary>
		public virtual void Invalidate(CommonVisualStatus visualStatus)
		{
			if (visualStatus is GraphicVisualStatus graphicStatus)
			{
				if (graphicStatus.IsDisplay)
				{
					InvalidateVramRect(graphicStatus.RectangleList);
				}
			}
		}

		/// <summary>
		/// Graphic全体を再描画するように設定
		/// </summary>
		public void Invalidate()
		{
			Invalidate(newVisualStatus);
		}

		/// <summary>
		/// 現在のリンク先の関連付け
		/// </summary>
		public void SetDefaultLinkPlane(string key)
		{
			defaultLinkPlane = key;
			ResetLinkPlane();
		}

		/// <summary>
		/// 現在のリンク先の関連付けを初期化
		/// </summary>
		public void ResetLinkPlane()
		{
			SetLinkPlane(defaultLinkPlane);
		}

		string preLinkPlaneKey;
		/// <summary>
		/// 次レイヤーを追加した際にリンクプレーンを設定命令
		/// </summary>
		public void PresetLinkPlane(string key)
		{
			preLinkPlaneKey = key;
		}

		/// <summary>
		/// Consumes the key stored by PresetLinkPlane and clears it, so a second call without a new
		/// preset returns false.
		/// </summary>
		public bool SetLinkPlane()
		{
			string key = preLinkPlaneKey;
			preLinkPlaneKey = null;
			return SetLinkPlane(key);
		}

		/// <summary>
		/// リンク先の関連付け（基本的にはBeforeRenderingEventより後に行う）
		/// </summary>
		public bool SetLinkPlane(string key)
		{
			if (key == null)
				return false;

			// A colour or video plane goes to its own overload; another entry that is not a CsPlane
			// comes out as null here, so the call returns false.
			CsPlaneBase plane = KeyManager<PlaneManager, CsPlaneBase>.Instance[key];
			if (plane is CsColorPlane colorPlane)
				return SetLinkPlane(colorPlane);
			if (plane is CsVideoPlane videoPlane)
				return SetLinkPlane(videoPlane);
			return SetLinkPlane(plane as CsPlane);
		}

		/// <summary>
		/// リンク先の関連付け（基本的にはBeforeRenderingEventより後に行う）
		/// </summary>
		public virtual bool SetLinkPlane(CsPlane plane)
		{
			if (plane == null)
				return false;

			if (ParentLayer == plane)
				return true;

			linkPlane = plane;
			linkPlaneName = plane.KeyName;

			Invalidate(oldVisualStatus);
			SetParentLayer(plane);
			Invalidate(newVisualStatus);
			plane.ChangeLinkGraphic();
			return true;
		}

		/// <summary>
		/// Same steps as the CsPlane overload, without the ChangeLinkGraphic call.
		/// </summary>
		public virtual bool SetLinkPlane(CsColorPlane plane)
		{
			if (plane == null)
				return false;

			if (ParentLayer == plane)
				return true;

			linkPlane = plane;
			linkPlaneName = plane.KeyName;

			Invalidate(oldVisualStatus);
			SetParentLayer(plane);
			Invalidate(newVisualStatus);
			return true;
		}

		public virtual bool SetLinkPlane(CsVideoPlane plane)
		{
			if (plane == null)
				return false;

			if (ParentLayer == plane)
				return true;

			linkPlane = plane;
			linkPlaneName = plane.KeyName;

			Invalidate(oldVisualStatus);
			SetParentLayer(plane);
			Invalidate(newVisualStatus);
			return true;
		}

		/// <summary>
		/// 現在のリンク先のPlaneレイヤーを取得する
		/// </summary>
		public CsPlaneBase GetLinkPlane()
		{
			return linkPlane;
		}
		
		/// <summary>
		/// 画像の読み込みを行う
		/// </summary>
		public virtual bool ReadFile(string fileName)
		{
			return false;
		}

		public virtual bool CreateColorBox(Color32 color, Vector2 size)
		{
			return false;
		}
		
		/// <summary>
		/// リンク先のサイズを取得する
		/// </summary>
		public Vector2 GetLinkPlaneSize()
		{
			CsPlane plane = linkPlane as CsPlane;
			if (plane == null)
				return Vector2.zero;

			return new Vector2(plane.VramRect.width, plane.VramRect.height);
		}

		/// <summary>
		/// Uses the mask object's world origin as its centre and its localScale as its size, and
		/// returns the rectangle from the bottom-left corner. For example, origin (0,0) and scale
		/// (200,100) give Rect(-100,-50,200,100). With no mask object the result is Rect(0,0,0,0),
		/// and it is Rect.zero when the link is not a CsPlane.
		/// </summary>
		public Rect GetLinkPlaneRect()
		{
			CsPlane plane = linkPlane as CsPlane;
			if (plane == null)
				return Rect.zero;

			Vector3 origin = Vector3.zero;
			Vector2 planeVramMaskSize = Vector2.zero;

			if (plane.PlaneVramMaskGameObject != null)
			{
				origin = plane.PlaneVramMaskGameObject.gameObject.transform.localToWorldMatrix.MultiplyPoint(origin);
				planeVramMaskSize = plane.PlaneVramMaskGameObject.gameObject.transform.localScale;
			}
			else if (plane is CsFesPlane fesPlane && fesPlane.PlaneFesVramMaskGameObject != null)
			{
				origin = fesPlane.PlaneFesVramMaskGameObject.gameObject.transform.localToWorldMatrix.MultiplyPoint(origin);
				planeVramMaskSize = fesPlane.PlaneFesVramMaskGameObject.gameObject.transform.localScale;
			}

			origin.x -= planeVramMaskSize.x / 2f;
			origin.y += planeVramMaskSize.y / 2f;

			return new Rect(origin.x, origin.y - planeVramMaskSize.y, planeVramMaskSize.x, planeVramMaskSize.y);
		}

		public void ChangeGameObjectSibling(int sibling)
		{
			if (GraphicBaseGameObject != null)
			{
				GraphicBaseGameObject.transform.SetSiblingIndex(sibling);
			}
		}

		public virtual void SetColorMode(ColorMode mode)
		{
			colorMode = mode;
		}

		public ColorMode GetColorMode()
		{
			return colorMode;
		}

		public virtual void SetBlurLevel(float level)
		{
			blurLevel = level;
		}

		public float GetBlurLevel()
		{
			return blurLevel;
		}

		public virtual Rect GetBoundingBox()
		{
			return Rect.zero;
		}

		public virtual AttributeInfo GetAttribute(int id)
		{
			return null;
		}

		/// <summary>
		/// いわゆる複製処理
		/// </summary>
		public virtual CsGraphic MakeClone()
		{
			// The clone is of this graphic's type. Only the link and render settings are copied; the
			// file name and status are not, and the clone is not attached to any plane.
			CsGraphic cloneGraphic = (CsGraphic)Activator.CreateInstance(GetType());
			cloneGraphic.linkPlane = linkPlane;
			cloneGraphic.linkPlaneName = linkPlaneName;
			cloneGraphic.orderPriority = orderPriority;
			cloneGraphic.colorMode = colorMode;
			cloneGraphic.blurLevel = blurLevel;
			cloneGraphic.referenceId = referenceId;

			if (Attribute != null)
			{
				foreach (var pair in Attribute)
				{
					cloneGraphic.Attribute.Add(pair.Key, pair.Value);
				}
			}
			return cloneGraphic;
		}

		public virtual void SetRenderingOrder(int order)
		{
			orderPriority = order;
		}

		/// <summary>
		/// These keys must match in OnSaveData, OnLoadData, OnDebugData and GetSavePackKeys.
		/// </summary>
		const string strFilename = "filename";
		const string strLinkPlane = "linkPlane";
		const string strOrderPriority = "priority";
		const string strColorMode = "colorMode";
		const string strBlurLevel = "blurLevel";
		const string strReferenceID = "referenceID";

		public override void OnSaveData(SaveBuffer saveBuffer)
		{
			base.OnSaveData(saveBuffer);

			saveBuffer.SetString(strFilename, FileName);
			// With no link plane the key is not written, and the name read back on load is
			// whatever the buffer returns for a missing key. The name is the plane manager's key,
			// which a colour or video plane's KeyName ("pl pl 0 (color)") is not.
			if (linkPlane != null)
			{
				string planeKey = KeyManager<PlaneManager, CsPlaneBase>.Instance.KeyOf(linkPlane) ?? linkPlane.KeyName;
				saveBuffer.SetString(strLinkPlane, planeKey);
			}
			saveBuffer.SetInt(strOrderPriority, orderPriority);
			saveBuffer.SetInt(strColorMode, (int)colorMode);
			saveBuffer.SetInt(strReferenceID, referenceId);
			saveBuffer.SetFloat(strBlurLevel, blurLevel);
		}

		/// <summary>
		/// An empty or missing file name clears the graphic. Otherwise IsLoaded is raised so the
		/// next UpdateStatus reads the file again. The link plane name is only stored here;
		/// relinking waits for OnAfterLoad.
		/// </summary>
		public override bool OnLoadData(SaveBuffer saveBuffer)
		{
			bool result = base.OnLoadData(saveBuffer);

			GraphicVisualStatusSet status = VisualStatusSet as GraphicVisualStatusSet;

			if (status != null)
			{
				string read_filename = saveBuffer.GetString(strFilename);
				if (string.IsNullOrEmpty(read_filename))
				{
					FileName = "";
					ClearGraphic();
				}
				else
				{
					status.FileName = read_filename;
					status.IsLoaded = true;
				}
			}

			linkPlaneName = saveBuffer.GetString(strLinkPlane);
			orderPriority = saveBuffer.GetInt(strOrderPriority);
			colorMode = (ColorMode)saveBuffer.GetInt(strColorMode);
			referenceId = saveBuffer.GetInt(strReferenceID);
			blurLevel = saveBuffer.GetFloat(strBlurLevel);

			return result;
		}

		/// <summary>
		/// Prints the values stored in the buffer, not the live fields.
		/// </summary>
		public override void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
		{
			base.OnDebugData(saveBuffer, text);
			text.Add("[CsGraphic]");

			if (VisualStatusSet is GraphicVisualStatusSet)
			{
				var filename = saveBuffer.GetString(strFilename);
				text.Add("filename : " + filename);
			}
			var linkPlaneName = saveBuffer.GetString(strLinkPlane);
			text.Add("linkPlane : " + linkPlaneName);
			var orderPriority = saveBuffer.GetInt(strOrderPriority);
			text.Add(string.Format("{0} : {1}", strOrderPriority, orderPriority));
			var colorMode = (ColorMode)saveBuffer.GetInt(strColorMode);
			text.Add(string.Format("{0} : {1}", strColorMode, colorMode));
			var referenceId = saveBuffer.GetInt(strReferenceID);
			text.Add(string.Format("{0} : {1}", strReferenceID, referenceId));
			var blurLevel = saveBuffer.GetFloat(strBlurLevel);
			text.Add(string.Format("{0} : {1}", strBlurLevel, blurLevel));
		}

		/// <summary>
		/// Adds this class's keys to the base list; every key written in OnSaveData appears here.
		/// </summary>
		public override List<string> GetSavePackKeys()
		{
			List<string> table = base.GetSavePackKeys();
			table.Add(strFilename);
			table.Add(strLinkPlane);
			table.Add(strOrderPriority);
			table.Add(strColorMode);
			table.Add(strReferenceID);
			table.Add(strBlurLevel);

			return table;
		}

		/// <summary>
		/// A name that the plane manager no longer knows makes SetLinkPlane return false, and the
		/// parent is left unchanged.
		/// </summary>
		public override bool OnAfterLoad()
		{
			bool result = base.OnAfterLoad();

			if (linkPlaneName != null)
			{
				SetLinkPlane(linkPlaneName);
			}

			return result;
		}
	}
}
