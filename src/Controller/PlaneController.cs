/*
 * Applies script commands to display planes stored by key in the shared PlaneManager. Most
 * commands look a plane up by key, do nothing when the lookup yields null, and forward to a
 * CsPlaneBase setter; each string[] overload repeats the single-key form for every key in array
 * order. Creation commands replace the entry under a key and carry the old plane's status, or its
 * motions and linked graphics, over to the new one before disposing it. TerminateOneshotMotion and
 * IsTerminateOneshotMotion let a caller force and then poll the end of motions on planes without
 * continuation.
 */
using UnityEngine;
using DalraDor.Controller;
using DalraDor.Motion;


namespace DalraDor.Controller
{
	// プレーン制御
	public class PlaneController : SingletonClass<PlaneController>
	{
		/// <summary>
		/// Fetched once from the KeyManager singleton when this controller is built; every command
		/// below works on this same collection.
		/// </summary>
		private PlaneManager planeManager = KeyManager<PlaneManager, CsPlaneBase>.Instance;

		// 初期化
		public void Initialize()
		{
		}

		// プレーン取得
		public CsPlaneBase GetPlaneFromKey(string key)
		{
			// Yields null when the stored plane is not a CsPlane, as with the base planes made by
			// CommandCreateEmpty.
			return planeManager[key] as CsPlane;
		}


		//--- private
		// クリア
		private void ClearPlane(CsPlaneBase plane)
		{
			if(null != plane)
			{
				plane.ClearPlane();
			}
		}

		// ワンショット動作の終了
		public void TerminateOneshotMotion()
		{
			foreach(var plane in planeManager.Values)
			{
				// Planes carrying a continuation motion are left running; only one-shot planes
				// with at least one motion are forced to finish.
				if(false == plane.IsIncludeContinuation)
				{
					if(0 < plane.GetMotionList().Count)
					{
						// The zero-length update after TerminateMotion applies the terminated
						// motions' values before ClearMotion drops them, and UpdateStatus then
						// commits the plane's status.
						plane.UpdateMotion(0f);
						plane.TerminateMotion();
						plane.UpdateMotion(0f);
						plane.ClearMotion();
						plane.UpdateStatus();
					}
				}
			}
		}

		// ワンショット動作の終了確認
		public bool IsTerminateOneshotMotion()
		{
			// Returns true when every one-shot plane reports termination, including when there are
			// no planes at all.
			foreach(var plane in planeManager.Values)
			{
				if(false == plane.IsIncludeContinuation)
				{
					if(false == plane.IsTerminateMotion)
					{
						return false;
					}
				}
			}

			return true;
		}

		// 全無効化
		public void InvalidateAll()
		{
			foreach(var item in planeManager.Values)
			{
				// Only CsPlane instances are invalidated; other plane kinds are skipped.
				var plane = item as CsPlane;
				if(null != plane)
				{
					plane.Invalidate();
				}
			}
		}

		// 一時的に非表示
		public void TemporaryHideAll(bool hide)
		{
			foreach(var plane in planeManager.Values)
			{
				plane.TemporaryHide(hide);
			}
		}

		// デフォルトパラメータの挿入
		public void InsertDefaultParam(string key, Vector3 anchor, Vector3 position)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				// One array is filled and passed three times, giving three top motions: base with
				// anchor x and y, pri with anchor z and an empty third value, and pos with
				// position x and y. Components are cast to int, truncating toward zero, so 12.7
				// becomes "12" and -3.9 becomes "-3".
				var motion = new string[3];
				motion[0] = "base";
				motion[1] = ((int)anchor.x).ToString();
				motion[2] = ((int)anchor.y).ToString();
				plane.InsertTopMotion(motion);

				motion[0] = "pri";
				motion[1] = ((int)anchor.z).ToString();
				motion[2] = "";
				plane.InsertTopMotion(motion);

				motion[0] = "pos";
				motion[1] = ((int)position.x).ToString();
				motion[2] = ((int)position.y).ToString();
				plane.InsertTopMotion(motion);
			}
		}


		//--- command
		// 全削除
		public void CommandRemoveAll()
		{
			// Walks the layer registry rather than planeManager: CsPlane layers are also removed
			// from the manager, and every plane layer is disposed.
			foreach(var item in CsLayerId.GetLayerList(LayerType.Plane))
			{
				var plane = item as CsPlane;
				if(null != plane)
				{
					planeManager.Remove(plane);
				}

				item.Dispose();
			}
		}

		// 削除
		public void CommandRemove(string key)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				// Only a CsPlane is removed from the manager; the plane is disposed whatever its
				// type.
				var simplePlane = plane as CsPlane;
				if(null != simplePlane)
				{
					planeManager.Remove(simplePlane);
				}

				plane.Dispose();
			}
		}

		// プレーン生成
		public void CommandCreate(string key, Vector2Int vramPosition, Vector2Int size)
		{
			// Any plane already under the key is captured first, because the assignment below
			// overwrites the entry.
			CsPlaneBase oldPlane = null;
			if(true == planeManager.ContainsKey(key))
			{
				oldPlane = planeManager[key];
			}


			{
				CsPlane plane = null;

				plane = new CsPlane();
				plane.SetVramPosition(vramPosition, size);
				planeManager[key] = plane;


				if(null != oldPlane)
				{
					// The new plane takes the old plane's status before the old one is disposed.
					plane.CopyStatus(oldPlane);
					oldPlane.Dispose();
				}
			}
		}

		// 空のプレーン生成
		public void CommandCreateEmpty(string key)
		{
			CsPlaneBase oldPlane = null;
			if(true == planeManager.ContainsKey(key))
			{
				oldPlane = planeManager[key];
			}


			{
				CsPlaneBase plane = null;

				plane = new CsPlaneBase();
				// Unlike CommandCreate, the base plane gets no VRAM region, only a layer id.
				plane.MakeLayerId();
				planeManager[key] = plane;


				if(null != oldPlane)
				{
					plane.CopyStatus(oldPlane);
					oldPlane.Dispose();
				}
			}
		}

		// 全表示クリア
		public void CommandClearAll()
		{
			foreach(var item in planeManager.Values)
			{
				ClearPlane(item);
			}
		}

		// 表示クリア
		public void CommandClear(string key)
		{
			var plane = planeManager[key];
			ClearPlane(plane);
		}

		// 土台
		public void CommandBase(string key, Vector3 position)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusAnchor(position);
			}
		}

		// 土台
		public void CommandBase(string key, VectorMask position)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusAnchor(position);
			}
		}

		// 座標
		public void CommandPosition(string key, Vector3 position)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusPosition(position);
			}
		}

		// 座標
		public void CommandPosition(string key, VectorMask position)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusPosition(position);
			}
		}

		// 拡縮
		public void CommandScale(string key, Vector3 scale)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusScale(scale);
			}
		}

		// 拡縮
		public void CommandScale(string key, VectorMask scale)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusScale(scale);
			}
		}

		// 不透明度
		public void CommandBlend(string key, float blendRatio)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				Color32 color = plane.Status.Color;
				// Mathf.Lerp clamps the ratio to 0..1 and the cast truncates: 0.5 gives 127.5,
				// stored as 127, and 1.5 gives 255. Only alpha changes; the RGB of the current
				// status colour is kept.
				color.a = (byte)Mathf.Lerp(0f, 255f, blendRatio);
				plane.SetStatusColor(color);
			}
		}

		// 表示
		public void CommandDisp(string key, bool isDisplay)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusDisplay(isDisplay);
			}
		}

		// 秒数指定ウエイト
		public void CommandDelay(string key, float second)
		{
			// システム上では未使用
		}

		// 複合情報取得
		public void CommandGet(string key, string param)
		{
			// システム上では未使用
		}

		// クローン生成
		public void CommandClone(string destinationKey, string sourceKey)
		{
			// システム上では未使用
		}

		// 座標オフセット
		public void CommandShift(string key, Vector3 offsetPosition)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusShift(offsetPosition);
			}
		}

		// 座標オフセット
		public void CommandShift(string key, VectorMask offsetPosition)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusShift(offsetPosition);
			}
		}

		// 動作設定
		public void CommandMotion(string key, string motionParam)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetMotion(motionParam);
			}
		}

		// 終了
		public void CommandStop(string key)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				// Terminates, applies one zero-length update, then clears; unlike
				// TerminateOneshotMotion there is no UpdateStatus call afterwards.
				plane.TerminateMotion();
				plane.UpdateMotion(0f);
				plane.ClearMotion();
			}
		}

		// プレーン生成拡張
		public void CommandColorPlane(string key, Vector2 size, Color32 color)
		{
			CsColorPlane plane = null;
			CsLayerBase[] linkLayers = null;
			System.Collections.Generic.List<CsMotion> motionList = null;


			//--- 作成済みレイヤーがあったら情報を収集
			if(true == planeManager.ContainsKey(key))
			{
				var oldLayer = planeManager[key];
				if(null != oldLayer)
				{
					// The inner layers are copied into an array, and the motion list is read,
					// before CommandRemove disposes the old plane.
					if(0 < oldLayer.InnerLayers.Count)
					{
						linkLayers = new CsLayerBase[oldLayer.InnerLayers.Count];
						oldLayer.InnerLayers.CopyTo(linkLayers);
					}

					motionList = oldLayer.GetMotionList();
				}
			}


			//--- 既存のレイヤー削除
			CommandRemove(key);


			//--- レイヤー生成
			plane = new CsColorPlane();
			// Assigning here maps the key to the new colour plane even when CommandRemove left a
			// non-CsPlane entry in place.
			planeManager[key] = plane;


			//--- 作成済みレイヤーがあったらコピー
			if(null != motionList)
			{
				// Carries the old plane's motions over to the new colour plane.
				plane.InsertMotionList(motionList);
				plane.ClearMotionTerminate();
			}


			plane.SetSize(size);
			plane.UpdateKeyName("pl " + key + " (color)");
			plane.SetStatusColor(color);


			// New planes are attached under the root layer of the default 2D layer set.
			var parent = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
			plane.SetParentLayer(parent);


			if(null != linkLayers)
			{
				// Graphics that were linked to the old plane are relinked to the replacement;
				// inner layers that are not CsGraphic are ignored.
				foreach(var item in linkLayers)
				{
					var graphic = item as CsGraphic;
					if(null != graphic)
					{
						graphic.SetLinkPlane(plane);
					}
				}
			}
		}

		// プレーン生成拡張
		public void CommandVideoPlane(string key, string moviefile)
		{
			// Same replacement sequence as CommandColorPlane, except the new plane reads the movie
			// file instead of taking a size and colour, and its key name includes the file name.
			CsVideoPlane plane = null;
			CsLayerBase[] linkLayers = null;
			System.Collections.Generic.List<CsMotion> motionList = null;


			//--- 作成済みレイヤーがあったら情報を収集
			if(true == planeManager.ContainsKey(key))
			{
				var oldLayer = planeManager[key];
				if(null != oldLayer)
				{
					if(0 < oldLayer.InnerLayers.Count)
					{
						linkLayers = new CsLayerBase[oldLayer.InnerLayers.Count];
						oldLayer.InnerLayers.CopyTo(linkLayers);
					}

					motionList = oldLayer.GetMotionList();
				}
			}


			//--- 既存のレイヤー削除
			CommandRemove(key);


			//--- レイヤー生成
			plane = new CsVideoPlane();
			planeManager[key] = plane;


			//--- 作成済みレイヤーがあったらコピー
			if(null != motionList)
			{
				plane.InsertMotionList(motionList);
				plane.ClearMotionTerminate();
			}


			plane.ReadVideo(moviefile);
			plane.UpdateKeyName("pl " + key + " (video " + moviefile + ")");


			var parent = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
			plane.SetParentLayer(parent);


			if(null != linkLayers)
			{
				foreach(var item in linkLayers)
				{
					var graphic = item as CsGraphic;
					if(null != graphic)
					{
						graphic.SetLinkPlane(plane);
					}
				}
			}
		}

		// プレーン生成 矩形プレーン
		public void CommandRectPlane(string key)
		{
			// システム上では未使用
		}

		// プレーン生成拡張 繰り返しプレーン
		public void CommandRepeatPlane(string key)
		{
			// システム上では未使用
		}

		// VRAM設定
		public void CommandVram(string key, Vector2Int vramPosition, Vector2Int? vramSize = null)
		{
			// Returns at once when no VRAM is current.
			if(null == SingletonMonoBehaviour<DalraDorMain>.Instance.SystemData.CurrentVram)
			{
				return;
			}

			var plane = planeManager[key] as CsPlane;
		}

		// 優先順位
		public void CommandPriority(string key)
		{
			// 実装されていない
		}

		// 表示角度
		public void CommandRotate(string key, Vector3 value)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusRotate(value);
			}
		}

		// 表示角度
		public void CommandRotate(string key, VectorMask value)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetStatusRotate(value);
			}
		}

		// ブレンドモード
		public void CommandBlendMode(string key, CsPlaneBase.BlendMode mode)
		{
			var plane = planeManager[key];
			if(null != plane)
			{
				plane.SetBlendMode(mode);
			}
		}


		// 色調
		public void CommandColor(string key)
		{
			// 実装されていない
		}

		// 操作後
		public void CommandAfter(string key)
		{
			// システム上では未使用
		}

		// プレーン生成拡張
		public void CommandSpecialPlane(string key)
		{
			// 実装されていない
		}

		// ビデオ生成
		public void CommandVideo(string key)
		{
			// 実装されていない
		}

		// ビデオ制御隣接
		public void CommandVcom(string key)
		{
			// 実装されていない
		}


		//--- arrayParam
		// 削除
		public void CommandRemove(string[] keys)
		{
			// Each key is removed in array order through the single-key overload.
			foreach(var key in keys)
			{
				CommandRemove(key);
			}
		}

		// 表示クリア
		public void CommandClear(string[] keys)
		{
			foreach(var key in keys)
			{
				CommandClear(key);
			}
		}

		// 土台
		public void CommandBase(string[] keys, Vector3 position)
		{
			foreach(var key in keys)
			{
				CommandBase(key, position);
			}
		}

		// 座標
		public void CommandPosition(string[] keys, Vector3 position)
		{
			foreach(var key in keys)
			{
				CommandPosition(key, position);
			}
		}

		// 拡縮
		public void CommandScale(string[] keys, Vector3 scale)
		{
			foreach(var key in keys)
			{
				CommandScale(key, scale);
			}
		}

		// 不透明度
		public void CommandBlend(string[] keys, float blendRatio)
		{
			foreach(var key in keys)
			{
				CommandBlend(key, blendRatio);
			}
		}

		// 表示
		public void CommandDisp(string[] keys, bool isDisplay)
		{
			foreach(var key in keys)
			{
				CommandDisp(key, isDisplay);
			}
		}

		// 秒数指定ウエイト
		public void CommandDelay(string[] keys, float second)
		{
			foreach(var key in keys)
			{
				CommandDelay(key, second);
			}
		}

		// 座標オフセット
		public void CommandShift(string[] keys, Vector3 offsetPosition)
		{
			foreach(var key in keys)
			{
				CommandShift(key, offsetPosition);
			}
		}

		// 動作設定
		public void CommandMotion(string[] keys, string motionParam)
		{
			foreach(var key in keys)
			{
				CommandMotion(key, motionParam);
			}
		}

		// 終了
		public void CommandStop(string[] keys)
		{
			// Stops each key in turn with the same terminate, zero update and clear sequence.
			foreach(var key in keys)
			{
				CommandStop(key);
			}
		}
	}
}
