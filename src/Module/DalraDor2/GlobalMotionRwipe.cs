namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// マスクで拭う切り替え (rwipe): mask (WIPE タグ) の明るさの順に frame フレームで移る.
	/// The capture's level rises from 0 to 2 through the mask.
	/// </summary>
	public class GlobalMotionRwipe : GlobalMotion
	{
		public GlobalMotionRwipe(Cs2Data data) : base(data)
		{
		}

		public void Start(int frame, float near, string mask)
		{
			StartCapture(CsCapturePlane.RenderMode.Rwipe, near, mask);
			capturePlane.SetLevel(0f);
			StartFrames(frame);
		}

		public override bool Update(float deltaTime)
		{
			bool play = base.Update(deltaTime);
			capturePlane?.SetLevel(2f * Rate);
			return play;
		}
	}
}
