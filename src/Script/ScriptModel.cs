/*
 * Turns a file into LabelBlocks by running the setting's loader, preprocessor, macro expander and
 * flow splitter in order, and creates tasks that run the result. Each constructed model is held in
 * a static table under its setting name. UpdateTasks walks that table every frame, updating each
 * model's tasks in priority order and then removing the ended ones.
 */
using System;
using System.Collections.Generic;

namespace DalraDor.Script
{
	/// <summary>
	/// スクリプトモデル: 読み込みの設定と、そこから作ったタスク.
	/// コンストラクタで名前に登録し、登録したモデルのタスクは毎フレーム UpdateTasks で進む.
	/// </summary>
	public class ScriptModel
	{
		private static Dictionary<string, ScriptModel> models = new Dictionary<string, ScriptModel>();

		public ScriptModelSetting Setting { get; private set; }

		/// <summary>
		/// 最後の読み込みのエラー.
		/// </summary>
		public List<string> Errors { get; } = new List<string>();

		//	作るタスクの型の見本 (無ければ ScriptTask)
		private ScriptTask modelTask;
		//	優先度の順 (同じなら作った順)
		private List<ScriptTask> tasks = new List<ScriptTask>();

		public ScriptModel( ScriptModelSetting setting )
		{
			Setting = setting;
			// A second model with the same name replaces the first in the table, so UpdateTasks no
			// longer reaches the first model's tasks.
			models[setting.Name] = this;
		}

		/// <summary>
		/// 名前で登録したモデル. 無ければ null.
		/// </summary>
		public static ScriptModel GetModel( string name )
		{
			models.TryGetValue( name, out ScriptModel model );
			return model;
		}

		/// <summary>
		/// 全モデルのタスクを一フレーム進め、終わったタスクを外す.
		/// </summary>
		public static void UpdateTasks( float deltaTime )
		{
			// Iterating over copies lets a task's Update create models or tasks without breaking
			// the loops. A task added during the loop is first updated on the next frame.
			foreach( ScriptModel model in new List<ScriptModel>( models.Values ) )
			{
				foreach( ScriptTask task in model.tasks.ToArray() )
				{
					if( !task.IsEnd )
					{
						task.Update( deltaTime );
					}
				}
				model.tasks.RemoveAll( task => task.IsEnd );
			}
		}

		public void SetModelTask( ScriptTask task )
		{
			modelTask = task;
		}

		/// <summary>
		/// マクロの定義とエラーを消す.
		/// </summary>
		public void ResetSetting()
		{
			Setting.Macro.Clear();
			Errors.Clear();
		}

		/// <summary>
		/// スクリプトの無いタスクを作る.
		/// </summary>
		public ScriptTask AddTask( int priority = 0 )
		{
			// Creating from the sample's runtime type produces the derived task class, so that
			// type needs a public parameterless constructor.
			var task = modelTask == null ? new ScriptTask() : (ScriptTask)Activator.CreateInstance( modelTask.GetType() );
			task.Bind( this, priority );
			// The new task goes in before the first task with a higher priority, which keeps the
			// list ascending with ties in creation order. For example, with priorities [0,0,2] a
			// new 0 goes in at index 2.
			int index = tasks.FindIndex( t => t.Priority > priority );
			tasks.Insert( index < 0 ? tasks.Count : index, task );
			return task;
		}

		/// <summary>
		/// ラベルのファイルを読み、そのラベルから始めるタスク. 失敗は null (Errors に理由).
		/// </summary>
		public ScriptTask AddTaskFromLabel( string label, int priority )
		{
			return AddTask( LoadLabel( label ), priority );
		}

		/// <summary>
		/// ファイルを読み、その最初のブロックから始めるタスク. 失敗は null (Errors に理由).
		/// </summary>
		public ScriptTask AddTaskFromFile( string fileName, int priority )
		{
			return AddTask( Load( fileName ), priority );
		}

		ScriptTask AddTask( LabelBlocks blocks, int priority )
		{
			if( blocks == null )
			{
				return null;
			}
			ScriptTask task = AddTask( priority );
			task.SetLabelBlocks( blocks );
			return task;
		}

		/// <summary>
		/// ラベルを読む. ファイルはラベルの最初の区切り (例 "scene01.3" なら "scene01").
		/// </summary>
		public LabelBlocks LoadLabel( string label )
		{
			// "scene01.3" gives the file "scene01". A label with no separator names its own file
			// and must also be a block name in it.
			string fileName = label.Split( LabelBlocks.NameSeparator )[0];
			LabelBlocks blocks = Load( fileName );
			if( blocks != null && !blocks.SetLabel( label ) )
			{
				Errors.Add( fileName + ": no label " + label );
				return null;
			}
			return blocks;
		}

		/// <summary>
		/// 読み込み、前処理、マクロ展開、ブロック分け. エラーがあれば null.
		/// </summary>
		public LabelBlocks Load( string fileName )
		{
			// Because Errors is cleared at the start, any message added during this call makes the
			// result null, including macro errors such as nesting too deep.
			Errors.Clear();
			string text = Setting.Loader.Load( fileName );
			if( text == null )
			{
				Errors.Add( "can not read " + Setting.Loader.TagName + " " + fileName );
				return null;
			}
			var lines = Setting.PreProcess.Process( text );
			lines = Setting.Macro.Expand( lines, Errors );
			LabelBlocks blocks = Setting.Flow.Split( fileName, lines, Errors );
			return Errors.Count == 0 ? blocks : null;
		}
	}
}
