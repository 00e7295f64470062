/*
 * Captures the current screen up to a fixed depth into a texture and shows it on a plane under the
 * default 2D layer set's root, so the scene stays visible under a menu. Show does nothing before
 * Create or after Destroy.
 */
namespace DalraDor
{
	/// <summary>
	/// ベース画像: 今の画面を写して、その上に出す一枚 (メニューの下に画面を残す). baseimg が作り、消す.
	/// </summary>
	public class BaseImage
	{
		//! 写す奥行き (シーンの優先度 45000 の手前まで、Cs2Data.PlanePriorityToZ と同じ換算)
		private const float Near = -(65000f - 45000f) / 100f;

		private CsGraphicCaptureTexture captureTexture;
		private CsCapturePlane capturePlane;

		public void Create()
		{
			// Releases any earlier capture first, so a second Create does not leave the old
			// texture and plane behind.
			Destroy();
			captureTexture = new CsGraphicCaptureTexture();
			captureTexture.Capture(Near);
			capturePlane = new CsCapturePlane();
			capturePlane.SetTexture(CsCapturePlane.RenderMode.Rdraw, captureTexture, null);
			capturePlane.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer);
		}

		public void Destroy()
		{
			capturePlane?.Dispose();
			captureTexture?.Dispose();
			capturePlane = null;
			captureTexture = null;
		}

		public void Show(bool show)
		{
			capturePlane?.SetStatusDisplay(show);
		}
	}
}
