/*
 * Runs a FeScriptPlayer as a script task. The player gets this task, each Update passes the
 * frame's delta to Play, and EndTask disposes it before the base end.
 */
using DalraDor.Script;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript のタスク. 毎フレーム FeScriptPlayer を進め、終わるとそのオブジェクトを消す.
	/// </summary>
	public class TaskFeScript : ScriptTask
	{
		public FeScriptPlayer fesPlayer { get; private set; }

		public TaskFeScript()
		{
			fesPlayer = new FeScriptPlayer(this);
		}

		public override void Update(float deltaTime)
		{
			fesPlayer.Play(deltaTime);
		}

		public override void EndTask()
		{
			if (!IsEnd)
			{
				fesPlayer.Dispose();
			}
			base.EndTask();
		}
	}
}
