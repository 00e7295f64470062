using DalraDor.File;
using UnityEngine;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面全体の演出一つ (GlobalMotionManager が動かす). Start で決めたフレーム数だけ続く.
	/// The screen changes capture the screen as it stands and show the capture on a plane in front,
	/// which their Update takes away.
	/// </summary>
	public class GlobalMotion
	{
		protected Cs2Data cs2Data;
		//! 残りのフレーム. 0 以下で終わり
		protected float remainFrames;
		//! Start のフレーム数
		protected float totalFrames;
		protected bool active = true;

		protected CsGraphicCaptureTexture captureTexture;
		protected CsCapturePlane capturePlane;

		public GlobalMotion(Cs2Data data)
		{
			cs2Data = data;
		}

		protected void StartFrames(int frame)
		{
			remainFrames = frame;
			totalFrames = frame;
		}

		//! 0 から 1 へ進んだ割合
		protected float Rate
		{
			get { return totalFrames > 0f ? Mathf.Clamp(1f - remainFrames / totalFrames, 0f, 1f) : 1f; }
		}

		/// <summary>
		/// 今の画面を奥行き near (CS2 の優先度) で取り込み、前に出す. mask は WIPE タグの名前.
		/// </summary>
		protected void StartCapture(CsCapturePlane.RenderMode mode, float near, string mask = null)
		{
			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(cs2Data.PlanePriorityToZ(near), 0, 0, 0);
			capturePlane = new CsCapturePlane();
			Texture2D maskTexture = mask != null ? FileManager.Instance.ReadTexture2D("WIPE", mask, true) : null;
			capturePlane.SetTexture(mode, captureTexture, maskTexture);
			capturePlane.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);
		}

		/// <summary>
		/// 一フレーム進める. 続くなら true.
		/// </summary>
		public virtual bool Update(float deltaTime)
		{
			if (active)
			{
				remainFrames -= deltaTime * 60f;
			}
			return remainFrames > 0f;
		}

		//! コンフィグの間は止める
		public virtual void Active(bool active)
		{
			this.active = active;
		}

		//! 取り込みと面を放す
		public virtual void Dispose()
		{
			if (captureTexture != null)
			{
				captureTexture.Dispose();
				captureTexture = null;
			}
			if (capturePlane != null)
			{
				capturePlane.Dispose();
				capturePlane = null;
			}
		}
	}
}
