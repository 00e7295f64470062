// Stand-in for the Unity player: what the game's scene holds beside the engine, built as the scene
// file would: the "AddOn" object with one add-on ("Sample"), and the development view (its panel
// hidden until F12) with its target and bank buttons and its position, scale and rotation fields.
using DalraDor.AddOn;
using DalraDor.UnityUI;
using UnityEngine;
using UnityEngine.UI;

namespace DalraDorPlayer
{
	public static class Scene
	{
		public static void Build()
		{
			Child( new GameObject( "AddOn" ), "Sample" ).AddComponent<SampleAddOn>();

			// Components under the hidden panel wake when it is first shown, wired as in the scene
			var view = new GameObject( "DevelopView" ).AddComponent<VisualStatusView>();
			view.Panel = Child( view.gameObject, "Panel" );
			view.Panel.SetActive( false );
			var targets = Child( view.Panel, "Target" ).AddComponent<SelectTargetStatus>();
			var banks = Child( view.Panel, "Bank" ).AddComponent<SelectBank>();
			targets.Buttons = Buttons( targets.gameObject, 6 );
			banks.Buttons = Buttons( banks.gameObject, 32 );
			targets.VisualStatusView = banks.VisualStatusView = view;
			targets.SelectBank = banks;
			string[] names = { "Position", "Scale", "Rotate" };
			view.Vectors = new InputVector[names.Length];
			for( int i = 0; i < names.Length; i++ )
			{
				var vector = view.Vectors[i] = Child( view.Panel, names[i] ).AddComponent<InputVector>();
				vector.InputID = i;
				vector.children = new InputNumber[3];
				for( int axis = 0; axis < 3; axis++ )
				{
					var field = Child( vector.gameObject, "xyz".Substring( axis, 1 ) );
					field.AddComponent<InputField>();
					vector.children[axis] = field.AddComponent<InputNumber>();
					vector.children[axis].InputID = axis;
				}
			}
		}

		static GameObject Child( GameObject parent, string name )
		{
			var go = new GameObject( name );
			go.transform.SetParent( parent.transform, false );
			return go;
		}

		static SelectButton[] Buttons( GameObject parent, int count )
		{
			var buttons = new SelectButton[count];
			for( int i = 0; i < count; i++ )
			{
				buttons[i] = Child( parent, i.ToString() ).AddComponent<SelectButton>();
				buttons[i].InputID = i;
			}
			return buttons;
		}
	}

	// The sample game's add-on: logs its arguments when started and its end
	public class SampleAddOn : AddOnGameObject
	{
		public override void Initialize( string[] param )
		{
			exitCode = -1;
			Debug.Log( "AddOn " + name + " : start " + string.Join( ", ", param ) );
		}

		public override void Exit()
		{
			exitCode = 0;
			Debug.Log( "AddOn " + name + " : exit" );
		}
	}
}
