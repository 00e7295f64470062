using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using DalraDor.Status;
using DalraDor.Motion;
using DalraDor.File;

namespace DalraDor.Sound
{
	/// <summary>
	/// サウンドスクリプト情報.
	/// </summary>
	public class CsSound : CsObject, IKeyName
	{
		/// <summary>
		/// サウンドスクリプトキー名.
		/// </summary>
		public string KeyName{ get; private set; }

		/// <summary>
		/// サウンド状態セット.
		/// </summary>
		private SoundStatusSet _SoundStatusSet;
		/// <summary>
		/// The setter points the new set's OwnerObject at this sound before storing it, so a set is
		/// never held without its owner link. A null value throws here.
		/// </summary>
		public SoundStatusSet SoundStatusSet {
			get { return _SoundStatusSet; }
			protected set {
				value.OwnerObject = this;
				_SoundStatusSet = value;
			}
		}

		/// <summary>
		/// 最新状態.
		/// </summary>
		/// <value>The status.</value>
		public SoundStatus Status{ get{ return SoundStatusSet.newSoundStatus; } }

		/// <summary>
		/// 更新前の状態.
		/// </summary>
		/// <value>The status.</value>
		public SoundStatus OldStatus{ get{ return SoundStatusSet.oldSoundStatus; } }

		/// <summary>
		/// 更新前の状態.
		/// </summary>
		protected SoundStatus oldSoundStatus{ get{ return SoundStatusSet.oldSoundStatus; } }

		/// <summary>
		/// 最新の状態.
		/// </summary>
		protected SoundStatus newSoundStatus{ get{ return SoundStatusSet.newSoundStatus; } }

		/// <summary>
		/// サウンドID.
		/// </summary>
		public int soundID{ get; private set; }

		/// <summary>
		/// ファイル名.
		/// </summary>
		public string soundFile{ get; private set; }

		/// <summary>
		/// ループ再生するか.
		/// </summary>
		public bool loopSound = false;

		/// <summary>
		/// 初期値.
		/// </summary>
		public CsSound defaultStatus{ get; protected set; }

		/// <summary>
		/// 最初の状態の適用データの場合はtrue.
		/// </summary>
		protected bool IsFirstSoundStatus = true;

		/// <summary>
		/// 終了フラグ.
		/// </summary>
		public bool endFlag{ get; private set; }

		/// <summary>
		/// フェード時間.
		/// </summary>
		public float endFadeTime{ get; private set; }

		/// <summary>
		/// プリロード.
		/// </summary>
		public bool preLoad{ get; private set; }

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public CsSound()
		{
			// Created at construction so Status, OldStatus and their protected twins never read
			// through a null set.
			SoundStatusSet = new SoundStatusSet();
		}

		/// <summary>
		/// キー名を更新.
		/// </summary>
		/// <param name="keyName">キー名.</param>
		public void UpdateKeyName( string keyName )
		{
			KeyName = keyName;
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize()
		{
			// Initializing is the same as closing: no ID, no file, no motion, reset status.
			SetClosed();
		}


		/// <summary>
		/// 命令列設定.
		/// </summary>
		/// <returns><c>true</c>, if motion was set, <c>false</c> otherwise.</returns>
		/// <param name="param">Parameter.</param>
		public override bool SetMotion( string[] param )
		{
			return MotionPlayer.SetSoundMotion( SoundStatusSet, param );
		}

		/// <summary>
		/// Motions taken over (from a save) run on this sound's status.
		/// </summary>
		public override void InsertMotionList( List<CsMotion> list )
		{
			foreach( var motion in list )
			{
				( motion as CsSoundMotion )?.ChangeTargetStatus( SoundStatusSet );
			}
			base.InsertMotionList( list );
		}

		/// <summary>
		/// ロード済み.
		/// </summary>
		/// <param name="id">Identifier.</param>
		/// <param name="filename">Filename.</param>
		public void SetLoaded( int id, string filename )
		{
			soundID = id;
			soundFile = filename;
			preLoad = false;
		}

		/// <summary>
		/// プリロード状態.
		/// </summary>
		public void PreLoad( string filename )
		{
			soundFile = filename;
			preLoad = true;
		}

		/// <summary>
		/// 閉じた状態.
		/// </summary>
		public void SetClosed()
		{
			// -1 is the "no sound" marker that IsPlay tests for.
			soundID = -1;
			soundFile = "";
			loopSound = false;
			MotionPlayer.Terminate();
			MotionPlayer.Clear();
			// Only the newest status is reset; the old status keeps its last value until
			// UpdateStatus compares them again.
			Status.Initialize();
			preLoad = false;
		}

		/// <summary>
		/// サウンド情報をコピー.
		/// </summary>
		/// <param name="srcStatus">Source status.</param>
		public void CopyStatus( CsSound srcStatus )
		{
			Status.Copy( srcStatus.Status );
		}

		/// <summary>
		/// ボリューム設定.
		/// </summary>
		public void SetVolume( float volume )
		{
			Status.Volume = volume;
		}

		/// <summary>
		/// 終了フラグ.
		/// </summary>
		public void SetEndFlag( float time )
		{
			endFlag = true;
			endFadeTime = time;
		}

		/// <summary>
		/// 状態格納.
		/// </summary>
		public void SetStatusDefault()
		{
			// defaultStatus must already be assigned; this sound's latest status is copied into
			// it.
			defaultStatus.CopyStatus( this );
		}

		/// <summary>
		/// ステータス更新必要.
		/// </summary>
		/// <returns><c>true</c>, if status was required for update, <c>false</c> otherwise.</returns>
		public bool UpdateStatus()
		{
			bool ret = false;

			// Only Volume is compared, so a change to any other status field never reports an
			// update.
			if( newSoundStatus.Volume != oldSoundStatus.Volume ) ret = true;

			// 更新必要と判断した場合の処理
			if( ret )
			{
				// 新しい設定をこのタイミングで確定させる
				oldSoundStatus.Volume = newSoundStatus.Volume;
			}

			// Old volume now equals new, so the next call returns false until the volume changes
			// again.
			return ret;
		}

		/// <summary>
		/// 再生中かを取得.
		/// </summary>
		/// <returns><c>true</c>, if play was ised, <c>false</c> otherwise.</returns>
		public bool IsPlay()
		{
			if( soundID == -1 )
				return false;
			return true;
		}

		/// <summary>
		/// データとして保存する必要があるか.
		/// </summary>
		/// <returns><c>true</c>, if save was ised, <c>false</c> otherwise.</returns>
		public bool IsSave()
		{
			// Only open, looping sounds are written to save data; one-shot sounds are not restored
			// on load.
			return IsPlay() && loopSound;
		}

		/// <summary>
		/// ISaveData code.
		/// </summary>

		private const string strFile = "file";

		/// <summary>
		/// 保存.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		public override void OnSaveData( SaveBuffer saveBuffer )
		{
			base.OnSaveData( saveBuffer );

			saveBuffer.SetString( strFile, soundFile );
			saveBuffer.SetFloat( strVolume, Status.Volume );
			if( endFlag )
			{
				saveBuffer.SetFloat( strFade, endFadeTime );
			}
			else
			{
				// -1 marks "no end fade". On load any negative value clears endFlag, so an end
				// fade of 0 is still restored as a fade.
				saveBuffer.SetFloat( strFade, -1f );
			}
		}

		/// <summary>
		/// ロード.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		public override bool OnLoadData( SaveBuffer saveBuffer )
		{
			bool ret = base.OnLoadData( saveBuffer );

			soundFile = saveBuffer.GetString( strFile );
			Status.Volume = saveBuffer.GetFloat( strVolume );
			float fade = saveBuffer.GetFloat( strFade );
			if( fade < 0f )
			{
				endFlag = false;
				endFadeTime = 0f;
			}
			else
			{
				endFlag = true;
				endFadeTime = fade;
			}

			return ret;
		}

		private const string strVolume = "volume";
		private const string strFade = "fade";

		/// <summary>
		/// デバッグ用保存.
		/// </summary>
		/// <param name="saveBuffer">Save buffer.</param>
		/// <param name="text">Text.</param>
		public override void OnDebugData( SaveBuffer saveBuffer, SaveDebugText text )
		{
			base.OnDebugData( saveBuffer, text );

			text.Add("[CsSound]");
			text.Add( "file : " + saveBuffer.GetString( strFile ) );
			text.Add( string.Format( "{0} : {1}", strVolume, saveBuffer.GetFloat( strVolume ) ) );
			float fade = saveBuffer.GetFloat( strFade );
			if( fade < 0f )
			{
				text.Add( "fade : None" );
			}
			else
			{
				text.Add( string.Format( "{0} : {1}", strFade, fade ) );
			}
		}

		/// <summary>
		/// セーブデータのキーリストを取得.
		/// </summary>
		/// <returns>The save pack keys.</returns>
		public override List<string> GetSavePackKeys()
		{
			// Must list the same keys that OnSaveData writes: file, volume and fade.
			List<string> ret = base.GetSavePackKeys();

			ret.Add( strFile );
			ret.Add( strVolume );
			ret.Add( strFade );

			return ret;
		}
	}
}
