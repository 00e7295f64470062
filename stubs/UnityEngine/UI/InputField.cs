// Stand-in for the Unity engine: a text input field holds its text; nobody types into it, so it is never focused.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		string textValue = "";

		public string text
		{
			get { return textValue; }
			set { textValue = value ?? ""; }
		}

		public bool isFocused { get; internal set; }
	}
}
