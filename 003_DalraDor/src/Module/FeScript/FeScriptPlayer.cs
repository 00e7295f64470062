using DalraDor.Script;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// FeScript 一つを進めるプレイヤー. ここにはシーンのフローが呼ぶ始め方 (VRAM、背景ボタンの
	/// 優先度、始めの変数) だけがある. スクリプトの行を進めるのは FeScript の部 (part 8) が足す.
	/// </summary>
	public class FeScriptPlayer
	{
		public ScriptTask scriptTask { get; private set; }

		public SystemData.ReferenceVram ReferenceVram { get; private set; }
		public int BGButtonPriority { get; private set; }
		public int[] InitializeVariable { get; private set; }
		public bool IsStarted { get; private set; }

		public FeScriptPlayer(ScriptTask task)
		{
			scriptTask = task;
		}

		public void Initialize(SystemData.ReferenceVram vram, int bgButtonPriority)
		{
			ReferenceVram = vram;
			BGButtonPriority = bgButtonPriority;
		}

		/// <summary>
		/// 始めるときに置く変数 (0 番から).
		/// </summary>
		public void SetInitializeVariable(int[] variable)
		{
			InitializeVariable = variable;
		}

		public void Start()
		{
			IsStarted = true;
		}
	}
}
