using DalraDor.Script;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript のタスク. スクリプトは fesPlayer が進める.
	/// </summary>
	public class TaskFeScript : ScriptTask
	{
		public FeScriptPlayer fesPlayer { get; }

		public TaskFeScript()
		{
			fesPlayer = new FeScriptPlayer(this);
		}
	}
}
