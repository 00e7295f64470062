using DalraDor.Script;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// シーンのタスク. プレイヤーは GetPlayer で初めて作り (モデルの見本のタスクは作らない)、
	/// 毎フレーム進める. プレイヤーが終わり、親のタスクが無ければ自分で終える.
	/// </summary>
	public class TaskCs2Scene : ScriptTask
	{
		private Cs2Player player;

		public Cs2Player GetPlayer()
		{
			if (player == null)
			{
				player = new Cs2Player(this);
				player.Initialize();
			}
			return player;
		}

		/// <summary>
		/// タスクのラベルが変わったとき: プレイヤーをそのブロックから読ませる.
		/// </summary>
		public void OnLabelChanged()
		{
			GetPlayer().novelCommand.ChangeLabelBlocks(LabelBlocks);
		}

		public override void Update(float deltaTime)
		{
			if (player == null)
			{
				return;
			}
			player.Play(deltaTime);
			if (player.isQuit && ParentScriptTask == null)
			{
				EndTask();
			}
		}

		/// <summary>
		/// プレイヤーを片付けて終える (プレイヤーの Dispose もここへ来る).
		/// </summary>
		public override void EndTask()
		{
			if (IsEnd)
			{
				return;
			}
			base.EndTask();
			player?.Dispose();
		}
	}
}
