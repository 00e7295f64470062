namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面全体のモザイク (rfmos) の切り替え: size の升目で frame フレーム. mode は升目の増え方.
	/// The whole old screen breaks into squares growing to size (mode 0; another mode blurs it
	/// instead) as it fades away.
	/// </summary>
	public class GlobalMotionFMosaic : GlobalMotion
	{
		private float size;

		public GlobalMotionFMosaic(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float size, int mode, float near)
		{
			this.size = size;
			StartCapture(mode == 0 ? CsCapturePlane.RenderMode.RfmosMosaic : CsCapturePlane.RenderMode.RfmosBlur, near);
			StartFrames(frame);
			Apply();
		}

		public override bool Update(float deltaTime)
		{
			bool play = base.Update(deltaTime);
			Apply();
			return play;
		}

		void Apply()
		{
			capturePlane?.SetBlurLevel(size * Rate);
			capturePlane?.SetAlpha(1f - Rate);
		}
	}
}
