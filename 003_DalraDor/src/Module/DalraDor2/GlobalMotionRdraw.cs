namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面の切り替え (draw, rdraw): 前の画面から frame フレームで移る. near は重ねる奥行き.
	/// </summary>
	public class GlobalMotionRdraw : GlobalMotion
	{
		public float Near { get; private set; }

		public GlobalMotionRdraw(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float near)
		{
			Near = near;
			StartFrames(frame);
		}
	}
}
