namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面の切り替え (draw, rdraw): 前の画面から frame フレームで移る. near は重ねる奥行き.
	/// The capture of the old screen fades from opaque to clear.
	/// </summary>
	public class GlobalMotionRdraw : GlobalMotion
	{
		public GlobalMotionRdraw(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float near)
		{
			StartCapture(CsCapturePlane.RenderMode.Rdraw, near);
			capturePlane.SetAlpha(1f);
			StartFrames(frame);
		}

		public override bool Update(float deltaTime)
		{
			bool play = base.Update(deltaTime);
			capturePlane?.SetAlpha(1f - Rate);
			return play;
		}
	}
}
