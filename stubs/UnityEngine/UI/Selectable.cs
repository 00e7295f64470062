// Stand-in for the Unity engine: the base of the UI controls that can be selected.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
	}
}
