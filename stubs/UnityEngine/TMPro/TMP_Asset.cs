// Stand-in for the Unity engine: the base of TextMeshPro's assets.
using UnityEngine;

namespace TMPro
{
	public class TMP_Asset : ScriptableObject
	{
	}
}
