namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// マスクで拭う切り替え (rwipe): mask (WIPE タグ) の明るさの順に frame フレームで移る.
	/// </summary>
	public class GlobalMotionRwipe : GlobalMotion
	{
		public float Near { get; private set; }
		public string Mask { get; private set; }

		public GlobalMotionRwipe(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float near, string mask)
		{
			Near = near;
			Mask = mask;
			StartFrames(frame);
		}
	}
}
