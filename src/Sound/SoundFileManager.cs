using System.Collections.Generic;

namespace DalraDor.Sound
{
	/// <summary>
	/// サウンドファイル管理.
	/// </summary>
	public class SoundFileManager
	{

		/// <summary>
		/// サウンドファイルリスト.
		/// </summary>
		private Dictionary<string, SoundFile> soundList = new Dictionary<string, SoundFile>();

		/// <summary>
		/// ゲームで使用するアセットファイル名.
		/// </summary>
		/// <param name="name">ファイル名.</param>
		/// <param name="id">ID.</param>
		public bool Open( string name, int id )
		{
			// The key is the lower-cased name plus the id. ("BGM01", 3) and ("bgm01", 3) share
			// "bgm01-3", while id 4 loads a separate SoundFile.
			string fileName = name.ToLower();
			string soundName = MakeSoundName( fileName, id );
			// An open key only gains a reference; the file is not read again.
			if( soundList.ContainsKey( soundName ) )
			{
				// 一個参照数を追加
				soundList[ soundName ].AddRef();
				return true;
			}


			SoundFile sound = new SoundFile();
			// A failed load is not stored, so a matching Close later finds nothing and does
			// nothing.
			if( !sound.Load( fileName ) )
			{
				// ロードに失敗
				return false;
			}
			soundList.Add( soundName, sound );

			return true;
		}

		/// <summary>
		/// ゲームで使用するサウンドを閉じる.
		/// </summary>
		/// <param name="name">名前.</param>
		/// <param name="id">ID.</param>
		public void Close( string name, int id )
		{
			string fileName = name.ToLower();
			string soundName = MakeSoundName( fileName, id );
			if( soundList.ContainsKey( soundName ) )
			{
				// 一個参照数を減らす
				if( soundList[ soundName ].Release() <= 0 )
				{
					// 破棄
					soundList[ soundName ].Dispose();
					soundList.Remove( soundName );
				}
			}
		}

		/// <summary>
		/// サウンドファイルを取得.
		/// </summary>
		/// <returns>The sound file.</returns>
		/// <param name="name">Name.</param>
		/// <param name="id">Identifier.</param>
		public SoundFile GetSound( string name, int id )
		{
			string fileName = name.ToLower();
			// Returns null for a key that is not open, and adds no reference.
			string soundName = MakeSoundName( fileName, id );

			SoundFile resource = null;
			if( soundList.ContainsKey( soundName ) )
			{
				resource = soundList[ soundName ];
			}

			return resource;
		}

		/// <summary>
		/// サウンド管理名を作成.
		/// </summary>
		/// <returns>The sound name.</returns>
		/// <param name="name">Name.</param>
		/// <param name="id">Identifier.</param>
		private string MakeSoundName( string name, int id )
		{
			return string.Format( "{0}-{1}", name, id );
		}
	}
}
