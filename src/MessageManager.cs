using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// Singleton component whose Start and Update do nothing.
	/// </summary>
	public class MessageManager : SingletonMonoBehaviour<MessageManager>
	{
		// Use this for initialization
		private void Start()
		{
		}

		// Update is called once per frame
		private void Update()
		{
		}

	}
}
