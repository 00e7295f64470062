/*
 * The Instance getter checks the field, then locks and checks again before creating. A thread that
 * waited on the lock therefore returns the instance that another thread has just created.
 */
namespace DalraDor
{
	//	シングルトン基底
	//	Instance は最初に触れたときに new T() で作られる
	public class SingletonClass<T> where T : class, new()
	{
		static volatile T instance;
		static readonly object syncRoot = new object();

		public static T Instance
		{
			get
			{
				if( instance == null )
				{
					lock( syncRoot )
					{
						if( instance == null )
						{
							instance = new T();
						}
					}
				}
				return instance;
			}
		}
	}
}
