namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 画面全体の演出一つ (GlobalMotionManager が動かす). Start で決めたフレーム数だけ続く.
	/// </summary>
	public class GlobalMotion
	{
		protected Cs2Data cs2Data;
		//! 残りのフレーム. 0 以下で終わり
		protected float remainFrames;
		protected bool active = true;

		public GlobalMotion(Cs2Data data)
		{
			cs2Data = data;
		}

		protected void StartFrames(int frame)
		{
			remainFrames = frame;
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
	}
}
