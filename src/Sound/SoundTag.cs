/*
 * Loads a table of sound names and loop start times from a binary tag file and answers lookups
 * with the caller's default when a name is missing.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DalraDor.File;
using DalraDor.Config;

namespace DalraDor.Sound
{
	/// <summary>
	/// 作品ごとのサウンドタグリソースクラス
	/// </summary>
	public class SoundTag
	{
		/// <summary>
		/// 管理用文字列
		/// </summary>
		public string key{ get; private set; }

		private Dictionary<string, float> tagList = new Dictionary<string, float>();

		/// <summary>
		/// サウンドタグファイルの読み込み
		/// </summary>
		public void LoadTag( string key, string fileName )
		{
			this.key = key;

			// Entries from an earlier file are dropped; a missing file leaves the table empty.
			tagList.Clear();

			Byte[] soundTag = FileManager.Instance.ReadBytes( "SOUNDTAG", fileName );
			if( soundTag != null )
			{
				// FILE DATA
				// [ 00 - 20 ] : name( zero-padding )
				// [ 20 - 04 ] : loopStart( msec )

				// [ 24 - 20 ] : name( zero-padding )...
				// [ 44 - 04 ] : loopStart( msec )...

				int dataLength = soundTag.Length;
				// Each record is 24 bytes: a name of up to 20 bytes ending at the first zero byte,
				// then an unsigned 32-bit millisecond value at offset 20.
				for( int position = 0; position < dataLength; position += 24 )
				{
					int strLength = 0;
					for( int j = position ; j < position + 20 && soundTag[j] != 0 ; ++j ) ++strLength;
					string name = System.Text.Encoding.UTF8.GetString( soundTag , position, strLength );
					// Milliseconds become seconds, so 1500 gives 1.5; BitConverter reads in the
					// machine's byte order.
					float loopStart = (float)BitConverter.ToUInt32( soundTag, position + 20 ) * 0.001f;

					// A name that appears twice makes Add throw.
					tagList.Add( name, loopStart );
				}
			}
		}

		/// <summary>
		/// サウンドリソースに情報タグがあるか検出
		/// </summary>
		public float FindTag( string name, float defaultValue )
		{
			float ret;
			if( !tagList.TryGetValue( name, out ret ) )
			{
				// デフォルト値
				ret = defaultValue;
			}
			return ret;
		}
		
		/// <summary>
		/// サウンドリソースに情報タグがあるか検出
		/// </summary>
		/// <param name="defaultFrameCount">Default frame count.</param>
		public float FindTag( string name, int defaultFrameCount )
		{
			float ret;
			// A missing name turns the default frame count into seconds at 60 per second: 90
			// frames give 1.5.
			if( !tagList.TryGetValue( name, out ret ) )
			{
				// デフォルト値
				ret = defaultFrameCount / 60f;
			}
			return ret;
		}
	}

}
