/*
 * Keeps CsSound entries by a string key built from a sound type and an optional index, and saves
 * and restores the sounds still playing in a loop. Saving writes each such sound into its own
 * buffer under its key. Loading first clears every playing sound through the controller, restores
 * each saved sound's status and then replays it with load, volume, play and an optional fade
 * command. Replacing an entry hands the old sound's status to the new one before the old one is
 * disposed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Controller;

/// <summary>
/// サウンドマネージャ.
/// </summary>
namespace DalraDor.Sound
{
	internal class SoundManager : KeyManager<SoundManager, CsSound>, ISaveData
	{
		public override void BeforeOverWrite( string key, CsSound newSound )
		{
			CsSound sound = this[key];
			// Writing the same object back under its key changes nothing.
			if( sound == newSound ) return;

			// The new sound takes over the old one's status before the old one is disposed.
			if( sound != null )
			{
				// 古い方に破棄
				newSound.CopyStatus(sound);
				sound.Dispose();
			}
		}

		/// <summary>
		/// キーとなる文字列を生成.
		/// </summary>
		/// <returns>The key string.</returns>
		/// <param name="type">Type.</param>
		/// <param name="index">Index.</param>
		public string GetKeyString( SoundType type, int index = -1 )
		{
			// A negative index means no index, giving the bare type key.
			string key = index < 0 ? null : index.ToString();
			return GetKeyString( type, key );
		}

		/// <summary>
		/// キーとなる文字列を生成.
		/// </summary>
		/// <returns>The key string.</returns>
		/// <param name="type">Type.</param>
		/// <param name="key">Key.</param>
		public string GetKeyString( SoundType type, string key )
		{
			if( key == null )
			{
				// The trailing space stays even without a key, so the bare type key is a prefix of
				// every key of that type.
				return type.NameString() + " ";
			}

			return type.NameString() + " " + key;
		}

		/// <summary>
		/// 指定のタイプのキーを検索してリストにして返す.
		/// </summary>
		/// <returns>The type keys.</returns>
		/// <param name="type">Type.</param>
		public IReadOnlyList<string> GetTypeKeys( SoundType type )
		{
			List<string> retList = new List<string>();

			string typeKeyString = GetKeyString( type );
			int typeKeyStringLength = typeKeyString.Length;

			foreach( var key in Keys )
			{
				// Compares only the first typeKeyStringLength characters, so keys of this type
				// with any index or name match, while the space stops a type whose name begins
				// another type's name from matching.
				if( string.Compare( key, 0, typeKeyString, 0, typeKeyStringLength ) == 0 )
				{
					retList.Add( key );
				}
			}

			return retList;
		}

		/// <summary>
		/// データとして保存する必要がある場合は真で終了して保存処理を行う.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		public void OnSaveData( SaveBuffer saveBuffer )
		{
			foreach( string key in Keys )
			{
				CsSound sound = this[key];
				// Only sounds that are playing with loop set are saved.
				if( !sound.IsSave() ) continue;

				// おかしな状態の引きずりを防ぐために毎回作り直し
				SaveBuffer buffer = new SaveBuffer();
				buffer.OnSaveDataProcess( sound, false );

				// バッファデータに取り込む
				saveBuffer[key ?? ""] = buffer.ToByteArray();
			}
		}

		/// <summary>
		/// データを統制して失敗したら偽で終了して処理をスキップ.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		public bool OnLoadData( SaveBuffer saveBuffer )
		{
			// 一旦今出している音のリストを破棄しておく
			SoundController.Instance.CommandClearAll();

			// One failed entry makes the result false, but the remaining entries are still
			// restored.
			bool ret = true;

			// 読み込む
			foreach( var pair in saveBuffer.DataBuffer )
			{
				string key = pair.Key;
				CsSound sound = this[key];
				// Saved keys with no sound in this manager are skipped.
				if( sound == null ) continue;

				SaveBuffer buffer = SaveBuffer.FromByteArray( pair.Value );
				if( buffer == null ) continue;


				// 状態適用
				if( !buffer.OnLoadDataProcess( sound ) )
				{
					ret = false;
					continue;
				}


				string fileName = sound.soundFile;
				// Loop is forced on because only looping sounds were saved.
				bool loop = true;
				float vol = sound.Status.Volume;
				bool fadeFlag = sound.endFlag;
				float fadeTime = sound.endFadeTime;


				// 再生
				{
					SoundController con = SoundController.Instance;
					con.CommandLoad( key, fileName, loop );
					con.CommandVol( key, vol );
					con.CommandPlay( key );
					// A saved fade-out is started again after play.
					if( fadeFlag ) con.CommandFade( key, fadeTime, 0, 0 );
				}
			}

			return ret;
		}

		/// <summary>
		/// デバッグ用テキストを保存.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		/// <param name="text">Text.</param>
		public void OnDebugData( SaveBuffer saveBuffer, SaveDebugText text )
		{
			List<string> keys = new List<string>( saveBuffer.DataBuffer.Keys );
			// Sorted so the debug text lists keys in a stable order.
			keys.Sort();

			text.Add("[SoundManager]");

			foreach( string key in keys )
			{
				CsSound obj = this[key];
				if( obj == null ) continue;

				SaveBuffer buffer = SaveBuffer.FromByteArray( saveBuffer.DataBuffer[key] );
				if( buffer == null ) continue;

				text.Add( key ?? "" );
				buffer.OnDebugDataProcess( obj, text );
			}
		}

		/// <summary>
		/// セーブデータのキーリストを取得.
		/// </summary>
		/// <returns>The save pack keys.</returns>
		public List<string> GetSavePackKeys()
		{
			return null;
		}

		/// <summary>
		/// 全体のロードが完了したとき.
		/// </summary>
		public bool OnAfterLoad()
		{
			return true;
		}
	}

}
