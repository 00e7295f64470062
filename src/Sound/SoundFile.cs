using System.IO;
using DalraDor.File;

namespace DalraDor.Sound
{
	/// <summary>
	/// サウンドファイル.
	/// </summary>
	public class SoundFile
	{
		/// <summary>
		/// 参照数.
		/// </summary>
		private int refCount = 1;

		/// <summary>
		/// オーディオローダ.
		/// </summary>
		private AudioClipLoader[] audioClipLoader = new AudioClipLoader[1];


		/// <summary>
		/// オーディオクリップ.
		/// </summary>
		/// <value>The audio clip.</value>
		public UnityEngine.AudioClip audioClip
		{
			get{
				// A null loader slot yields a null clip instead of an exception.
				if( audioClipLoader == null ) return null;							// ローダーが存在しない
				if( audioClipLoader[0] == null ) return null;						// ローダーが存在しない(2)
				return audioClipLoader[0].audioClip;
			}
		}

		/// <summary>
		/// サウンドタグ.
		/// </summary>
		public string soundTag{ get; private set; }

		/// <summary>
		/// 参照数を加算.
		/// </summary>
		public void AddRef()
		{
			// refCount starts at 1 for the creator, so one Release without any AddRef returns 0.
			refCount++;
		}

		/// <summary>
		/// 参照を解除.
		/// </summary>
		/// <returns>残り参照数.</returns>
		public int Release()
		{
			refCount--;
			return refCount;
		}

		/// <summary>
		/// デストラクタ.
		/// </summary>
		~SoundFile()
		{
			// Dispose nulls each slot it frees, so a later run from the finalizer skips loaders
			// that were already disposed. The clips are engine objects: the main loop frees them.
			FinalizeQueue.Add( Dispose );
		}

		/// <summary>
		/// 解放.
		/// </summary>
		public void Dispose()
		{
			// Covers the copies appended by Duplicate as well as slot 0.
			for( int i = 0; i < audioClipLoader.Length; i += 1 )
			{
				// ローダー削除
				if( audioClipLoader[i] != null )
				{
					audioClipLoader[i].Dispose();
					audioClipLoader[i] = null;
				}
			}
		}

		/// <summary>
		/// サウンドの読み込み.
		/// </summary>
		/// <param name="name">Name.</param>
		public bool Load( string name )
		{
			// 読み込んだ.
			if( audioClipLoader[0] != null )
			{
				// 事前にクリップは削除しておく
				audioClipLoader[0].Dispose();
				audioClipLoader[0] = null;
			}
			Stream stream = FileManager.Instance.GetStream( "SOUND", name );
			if( stream == null )
			{
				// ファイル読み込みに失敗.
				return false;
			}
			audioClipLoader[0] = new AudioClipLoaderOgg( stream, name, false );

			if( audioClipLoader[0] != null )
			{
				// サウンドタグがあるなら読み込んでおく
				Config.SoundConfig config = Config.ConfigData.Instance.Sound;
				// The tag is looked up only after a loader exists. A failed open leaves the
				// previous tag unchanged.
				soundTag = config.SearchTagFromFilename( name );
			}

			return (audioClipLoader[0] != null);
		}

		/// <summary>
		/// 複製をする.
		/// </summary>
		public void Duplicate()
		{
			// Each call grows the array by one and appends a copy of slot 0. After two calls the
			// length is 3: index 0 is the original, and 1 and 2 are copies. Slot 0 must be loaded.
			AudioClipLoader[] loaders = new AudioClipLoader[ audioClipLoader.Length + 1 ];

			for( int i = 0; i < audioClipLoader.Length; i += 1 )
			{
				loaders[ i ] = audioClipLoader[ i ];
			}

			// クローンを作成.
			int last = loaders.Length - 1;
			loaders[ last ] = loaders[ 0 ].Duplicate();

			// 配列を入れ替える.
			audioClipLoader = loaders;
		}

		/// <summary>
		/// オーディオクリップを参照.
		/// </summary>
		/// <param name="index">インデックス.</param>
		/// <returns>The audio clip.</returns>
		public UnityEngine.AudioClip GetAudioClip( int index )
		{
			// An index past the end returns null rather than throwing.
			if( index >= audioClipLoader.Length ) return null;
			if( audioClipLoader[index] == null ) return null;	

			return audioClipLoader[index].audioClip;
		}
	}
}
