namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// ウインドウのモザイク (rwmos) の切り替え: size の升目で frame フレーム. mode は升目の増え方.
	/// The old screen in squares gives way square by square (level 0 to 2); mode 0 keeps the squares
	/// at size, another mode grows them from 0 to size on the way.
	/// </summary>
	public class GlobalMotionWMosaic : GlobalMotion
	{
		private float size;
		private int mode;

		public GlobalMotionWMosaic(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float size, int mode, float near)
		{
			this.size = size;
			this.mode = mode;
			StartCapture(CsCapturePlane.RenderMode.Rwmos, near);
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
			capturePlane?.SetBlurLevel(mode == 0 ? size : size * Rate);
			capturePlane?.SetLevel(2f * Rate);
		}
	}
}
