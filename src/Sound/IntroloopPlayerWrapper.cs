/*
 * Subclass of the Introloop player whose only change is reporting itself as a subclass through the
 * overridden flag.
 */
using UnityEngine;
using UnityEngine.UI;


using E7.Introloop;

namespace DalraDor.Sound
{
	/// <summary>イントロループプレイヤー制御用C#クラス</summary>
	public class IntroloopPlayerWrapper : IntroloopPlayer
	{
		protected override bool IsIntroloopSubclass
		{
			get
			{
				return true;
			}
		}
	}
}
