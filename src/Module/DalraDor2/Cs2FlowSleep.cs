namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// 何もしないフロー. Sleep はシーンの終わり (プレイヤーが終わるまで)、Pause は開発ビューの間
	/// (PauseExit が外す). 下のフローを止めておくのが役目.
	/// </summary>
	internal class Cs2FlowSleep : Cs2FlowBase
	{
		public Cs2FlowSleep(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}
	}
}
