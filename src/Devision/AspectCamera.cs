/*
 * Gives the current window size in pixels from Unity's Screen.
 */
using UnityEngine;

namespace DalraDor.Devision
{
	//	メインカメラに付けてウインドウサイズを返す
	public class AspectCamera : MonoBehaviour
	{
		//	現在のウインドウサイズ
		public Vector2Int GetWindowSize()
		{
			return new Vector2Int( Screen.width, Screen.height );
		}
	}
}
