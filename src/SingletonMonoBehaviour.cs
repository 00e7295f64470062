/*
 * Instance returns the first T component whose constructor ran. If none exists yet, reading
 * Instance creates a GameObject and adds a T, whose constructor registers itself before the getter
 * returns it.
 */
using UnityEngine;

namespace DalraDor
{
	//	MonoBehaviour のシングルトン基底
	//	最初に作られたコンポーネントが Instance になる（派生クラスの Awake を隠さないようにコンストラクタで登録する）
	//	まだ無いときは同名の GameObject を作ってそこに付ける
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour, new()
	{
		static T instance;

		public static T Instance
		{
			get
			{
				if( instance == null )
				{
					new GameObject( typeof( T ).Name ).AddComponent<T>();
				}
				return instance;
			}
		}

		protected SingletonMonoBehaviour()
		{
			if( instance == null )
			{
				instance = this as T;
			}
		}
	}
}
