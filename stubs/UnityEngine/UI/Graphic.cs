// Stand-in for the Unity engine: the base of the drawn UI elements; it holds its material, colour and
// raycast flag, and draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material defaultGraphicMaterial;

		Material materialValue;

		// The material set, else the shared default one
		public virtual Material material
		{
			get
			{
				if( materialValue != null ) return materialValue;
				if( defaultGraphicMaterial == null )
				{
					defaultGraphicMaterial = new Material( Shader.Find( "UI/Default" ) );
					defaultGraphicMaterial.name = "Default UI Material";
				}
				return defaultGraphicMaterial;
			}
			set { materialValue = value; }
		}

		public virtual Color color { get; set; } = new Color( 1f, 1f, 1f, 1f );

		public bool raycastTarget { get; set; } = true;
	}
}
