namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面全体のモザイク (rfmos) の切り替え: size の升目で frame フレーム. mode は升目の増え方.
	/// </summary>
	public class GlobalMotionFMosaic : GlobalMotion
	{
		public float Size { get; private set; }
		public int Mode { get; private set; }
		public float Near { get; private set; }

		public GlobalMotionFMosaic(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float size, int mode, float near)
		{
			Size = size;
			Mode = mode;
			Near = near;
			StartFrames(frame);
		}
	}
}
