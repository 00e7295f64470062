/*
 * Sends development messages to Unity's console through LogError, LogWarning or Log, chosen by
 * message type; the one-argument form writes as Normal.
 */
using UnityEngine;

namespace DalraDor.Develop
{
	/// <summary>
	/// 開発ログ (DalraDorMain.Develop). 種類に応じて Unity のログに書く.
	/// </summary>
	public class DevelopLog
	{
		public void WriteLine( string message )
		{
			WriteLine( message, LogMessageType.Normal );
		}

		public void WriteLine( string message, LogMessageType type )
		{
			switch( type )
			{
			case LogMessageType.Error:
				Debug.LogError( message );
				break;
			case LogMessageType.Warning:
				Debug.LogWarning( message );
				break;
			default:
				Debug.Log( message );
				break;
			}
		}
	}
}
