/*
 * Holds a task's model, priority, parent, exit code and current label blocks. The model binds
 * these when it creates the task and calls Update each frame until EndTask sets IsEnd.
 */
namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトの実行単位. モデルが作り、終わるまで毎フレーム Update が呼ばれる.
	/// 終了コードは -1 が実行中.
	/// </summary>
	public class ScriptTask
	{
		public ScriptModel ScriptModel { get; private set; }
		public LabelBlocks LabelBlocks { get; private set; }

		/// <summary>
		/// 現在のラベル. スクリプトが無ければ null.
		/// </summary>
		public string LabelName => LabelBlocks?.CurrentBlockName;

		public int Priority { get; private set; }
		public int ExitCode { get; private set; } = -1;
		public ScriptTask ParentScriptTask { get; private set; }
		public bool IsEnd { get; private set; }

		internal void Bind( ScriptModel model, int priority )
		{
			ScriptModel = model;
			Priority = priority;
		}

		internal void SetLabelBlocks( LabelBlocks blocks )
		{
			LabelBlocks = blocks;
		}

		public void SetExitCode( int exitCode )
		{
			ExitCode = exitCode;
		}

		public void SetParent( ScriptTask parent )
		{
			ParentScriptTask = parent;
		}

		/// <summary>
		/// ラベルへ移る. 今のスクリプトに無ければラベルのファイルを読む.
		/// </summary>
		public bool ChangeLabel( string label )
		{
			// A label already in the current blocks is simply selected. Otherwise the label's file
			// is loaded and its blocks replace the current ones; on failure the old blocks stay
			// and the model's Errors gives the reason.
			if( LabelBlocks != null && LabelBlocks.SetLabel( label ) )
			{
				return true;
			}
			LabelBlocks blocks = ScriptModel.LoadLabel( label );
			if( blocks == null )
			{
				return false;
			}
			LabelBlocks = blocks;
			return true;
		}

		/// <summary>
		/// 終える. モデルは次のフレームで外す.
		/// </summary>
		public virtual void EndTask()
		{
			IsEnd = true;
		}

		/// <summary>
		/// 毎フレーム. 派生タスクがスクリプトを進める.
		/// </summary>
		public virtual void Update( float deltaTime )
		{
		}
	}
}
