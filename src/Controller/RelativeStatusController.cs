/*
 * Drives relative status objects, called cameras in the code, kept by key in the shared
 * RelativeStatusManager. Update advances each one's motions by the frame time and then its status.
 * Commands create, clear, stop or set motions by key, and the one-shot helpers force and poll
 * motion termination as for planes.
 */
using UnityEngine;
using DalraDor.Controller;


namespace DalraDor.Controller
{
	// 相対座標制御
	public class RelativeStatusController : SingletonClass<RelativeStatusController>
	{
		/// <summary>
		/// Shared collection fetched once at construction; all commands act on it.
		/// </summary>
		private RelativeStatusManager relativeStatusManager = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;

		// 初期化
		public void Initialize()
		{
		}


		// 更新
		public void Update(float deltaTime)
		{
			// Each camera runs its motions, then moves what is linked to it.
			foreach(var camera in relativeStatusManager.Values)
			{
				camera.UpdateMotion(deltaTime);
				camera.UpdateStatus();
			}
		}


		//--- private
		// クリア
		private void ClearCamera(RelativeStatus camera)
		{
			if(null == camera)
			{
				return;
			}

			// Clears both the motions and the visual status set held by the camera.
			camera.ClearMotion();
			camera.VisualStatusSet.Clear();
		}


		// カメラ取得
		private RelativeStatus GetCameraFromKey(string key)
		{
			return relativeStatusManager[key];
		}

		// ワンショット動作の終了
		public void TerminateOneshotMotion()
		{
			foreach(var camera in relativeStatusManager.Values)
			{
				if(false == camera.IsIncludeContinuation)
				{
					// Unlike the plane version, there is no zero-time update before
					// TerminateMotion.
					camera.TerminateMotion();
					camera.UpdateMotion(0f);
					camera.ClearMotion();
				}
			}
		}

		// ワンショット動作の終了確認
		// 全てが完了していたらtrue
		public bool IsTerminateOneshotMotion()
		{
			// True when no non-continuation camera is still running, including when the manager is
			// empty.
			foreach(var camera in relativeStatusManager.Values)
			{
				if(false == camera.IsIncludeContinuation)
				{
					if(false == camera.IsTerminateMotion)
					{
						return false;
					}
				}
			}

			return true;
		}

		// デフォルトパラメータの挿入
		public void InsertDefaultParam(string key, Vector3 position)
		{
			var camera = relativeStatusManager[key];
			if(null != camera)
			{
				// Only a pos motion is inserted, with x and y truncated to int; no base or pri
				// motion is added here.
				var motion = new string[3];
				motion[0] = "pos";
				motion[1] = ((int)position.x).ToString();
				motion[2] = ((int)position.y).ToString();
				camera.InsertTopMotion(motion);
			}
		}


		//--- command
		// 作成
		public void CommandCreate(string key)
		{
			RelativeStatus camera = null;
			camera = new RelativeStatus();
			// Assignment replaces any existing camera under the key without clearing it first.
			relativeStatusManager[key] = camera;
		}

		// 全クリア
		public void CommandClearAll()
		{
			foreach(var camera in relativeStatusManager.Values)
			{
				ClearCamera(camera);
			}
		}

		// クリア
		public void CommandClear(string key)
		{
			var camera = relativeStatusManager[key];
			ClearCamera(camera);
		}

		// 終了
		public void CommandStop(string key)
		{
			var camera = relativeStatusManager[key];
			if(null != camera)
			{
				// Terminate, zero-length update, then clear: the same stop sequence as planes.
				camera.TerminateMotion();
				camera.UpdateMotion(0f);
				camera.ClearMotion();
			}
		}

		// 動作設定
		public void CommandMotion(string key, string motionParam)
		{
			var camera = relativeStatusManager[key];
			if(null != camera)
			{
				camera.SetMotion(motionParam);
			}
		}



		//--- arrayParam
		// クリア
		public void CommandClear(string[] keys)
		{
			foreach(var key in keys)
			{
				CommandClear(key);
			}
		}

		// 終了
		public void CommandStop(string[] keys)
		{
			foreach(var key in keys)
			{
				CommandStop(key);
			}
		}
	}
}
