/*
 * Tests script loading in the default scene model. Labels are loaded with their file, expanded
 * through macros and split into label blocks. Errors are gathered in the model's Errors list or in
 * the list passed to Expand and Split. Tasks added to a model update once per frame by priority.
 * Game.Run( 1 ) starts the game before a model is used.
 */
using System.Collections.Generic;
using System.Linq;
using DalraDor.Script;
using DalraDor.Script.Load;
using DalraDor.Script.PreProcess;
using Xunit;

namespace DalraDor.Tests
{
	public class ScriptTests
	{
		/// <summary>
		/// The shared default scene model.
		/// </summary>
		static ScriptModel Scene => ScriptModel.GetModel( ScriptModelName.DalraDorDefaultScene );

		/// <summary>
		/// Records its label name each time it updates. Log is static and is kept across runs.
		/// </summary>
		class LoggingTask : ScriptTask
		{
			public static List<string> Log = new List<string>();
			public override void Update( float deltaTime ) { Log.Add( LabelName ); }
		}

		[Fact]
		public void SceneScriptIsLoadedByLabelExpandedAndSplitIntoBlocks()
		{
			Game.Run( 1 );
			var task = Scene.AddTaskFromLabel( "scene01.1", 0 );
			var blocks = task.LabelBlocks;
			Assert.Equal( "scene01.1", task.LabelName );
			// The file name comes first, then each label in it.
			Assert.Equal( new[] { "scene01", "scene01.1" }, blocks.EnumerateLabels() );
			Assert.Equal( new[] { "initialize_header", "@Alice", ">This block is scene01.1.", "", "next scene02" },
				Enumerable.Range( 0, blocks.TextCount ).Select( blocks.GetLine ) );
			Assert.True( blocks.SetLabel( "scene01" ) );
			Assert.Equal( new[] { "frameon", "@Alice", ">Good morning.", "fw 0 ch01,1,2", "wait 30" },   // macros in macros, blank line before the label dropped
				Enumerable.Range( 0, blocks.TextCount ).Select( blocks.GetLine ) );
			// GetLabel( 1 ) joined with the file name gives the block scene01.1. Index 2 is past
			// the file's two labels, so it has no block.
			Assert.Same( blocks["scene01.1"], blocks[blocks.JoinName( blocks.GetLabel( 1 ) )] );
			Assert.Null( blocks[blocks.JoinName( blocks.GetLabel( 2 ) )] );
			Assert.True( task.ChangeLabel( "scene02.end" ) );   // another file
			Assert.Equal( new[] { "scene02", "scene02.end" }, task.LabelBlocks.EnumerateLabels() );
			Assert.False( task.ChangeLabel( "scene02.x" ) );
			Assert.Equal( "scene02.end", task.LabelName );
			Assert.Contains( "scene02: no label scene02.x", Scene.Errors );
			Assert.Null( Scene.AddTaskFromLabel( "nothing", 0 ) );
			// After this failed load, Errors holds only its own message, so the scene02.x error
			// from before is gone.
			Assert.Equal( new[] { "can not read SCENE nothing" }, Scene.Errors );
			task.EndTask();
		}

		[Fact]
		public void BadMacrosAndLabelsAreReported()
		{
			var errors = new List<string>();
			// The input has a #define with no name, a macro that calls itself, a label given twice
			// and a label with no name. That makes four errors in all.
			var lines = new MacroDalraDor().Expand( new PreProcessDalraDor().Process( "#define\r\n#define loop loop %1\nloop\n*a\n*a\n*\n" ), errors );
			var blocks = new Flow().Split( "f", lines, errors );
			Assert.Equal( 4, errors.Count );
			Assert.Equal( "#define without a name", errors[0] );
			Assert.StartsWith( "macro nests too deep", errors[1] );
			// The repeated label *a shows once, and the empty label is left out.
			Assert.Equal( new[] { "f", "a" }, blocks.EnumerateLabels() );
		}

		[Fact]
		public void TasksRunEachFrameInPriorityOrderUntilTheyEnd()
		{
			Game.Run( 1 );
			// A separate model, so its tasks are not mixed with the default scene's.
			var model = new ScriptModel( new ScriptModelSetting { Name = "tasks", Loader = new LoaderCsScene(), PreProcess = new PreProcessDalraDor(), Macro = new MacroDalraDor(), Flow = new Flow() } );
			model.SetModelTask( new LoggingTask() );
			var late = model.AddTaskFromFile( "scene02", 5 );
			var early = model.AddTaskFromLabel( "scene01.1", 0 );
			Game.Run( 1 );
			// The priority 0 task updates before the priority 5 task, even though it was added
			// later.
			Assert.Equal( new[] { "scene01.1", "scene02" }, LoggingTask.Log );
			// A running task's exit code is -1.
			Assert.Equal( -1, late.ExitCode );
			late.SetExitCode( 0 );
			late.EndTask();
			Game.Run( 1 );
			Assert.Equal( new[] { "scene01.1", "scene02", "scene01.1" }, LoggingTask.Log );
			early.EndTask();
		}
	}
}
