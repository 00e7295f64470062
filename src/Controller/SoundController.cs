/*
 * Bridges script sound commands to the AudioManager. Each CsSound held by key in SoundManager
 * tracks state and motions and keeps the soundID that AudioManager calls act on; clearing closes
 * that id and marks the sound closed but keeps the entry under its key. Update advances motions,
 * pushes changed volume, and closes sounds that AudioManager no longer reports as playing. A sound
 * must exist under its key, through CommandCreate or CommandPreLoad, before CommandLoad opens a
 * file for it and CommandPlay starts it.
 */
using UnityEngine;
using DalraDor.Devision;
using DalraDor.Sound;
using DalraDor.Config;
using DalraDor.Controller;


namespace DalraDor.Controller
{
	// 音声制御
	class SoundController : SingletonClass<SoundController>
	{
		private SoundManager soundManager = KeyManager<SoundManager, CsSound>.Instance;
		private AudioManager soundSystem = SingletonMonoBehaviour<AudioManager>.Instance;

		/// <summary>
		/// Set together by SetTag; GetElapsedTime reads the sound under soundTagKey and returns 0
		/// until both are set.
		/// </summary>
		private SoundTag soundTag;
		private string soundTagKey;

		// 初期化
		public void Initialize()
		{
		}


		//--- private
		// クリア
		private void ClearSound(CsSound sound)
		{
			if(null != sound)
			{
				// Closes the audio id first, then marks the CsSound closed; the entry stays in the
				// manager.
				soundSystem.Close(sound.soundID);
				sound.SetClosed();
			}
		}

		// 楽音源取得
		//--- Cute拡張
		public CsSound GetSoundFromKey(string key)
		{
			return soundManager[key];
		}

		//--- Tyrano拡張
		public void SetTag(string key, SoundTag tag)
		{
			var sound = soundManager[key];
			if(null == sound)
			{
				return;
			}


			// The tag is stored only when a sound exists under the key.
			soundTag = tag;
			soundTagKey = key;
		}

		// 経過時間
		public float GetElapsedTime()
		{
			if((null == soundTagKey) || (null == soundTag))
			{
				return 0;
			}
			var sound = soundManager[soundTagKey];
			if(null == sound)
			{
				return 0;
			}


			return soundSystem.GetElapsedTime(sound.soundID);
		}

		// 更新
		public void Update(float deltaTime)
		{
			//--- 楽音源状態更新
			// 再生終了したら除去
			foreach(var sound in soundManager.Values)
			{
				if(null != sound)
				{
					sound.UpdateMotion(deltaTime);
					UpdateStatus(sound);
					// A sound that still counts as playing but whose audio id has stopped is
					// closed here, so sounds that reached their end get closed on the next update.
					if((true == sound.IsPlay()) &&
						(false == soundSystem.IsPlay(sound.soundID)))
					{
						ClearSound(sound);
					}
				}
			}
		}

		// 状態更新
		private void UpdateStatus(CsSound sound)
		{
			// Volume goes to AudioManager only when UpdateStatus returns true.
			if(true == sound.UpdateStatus())
			{
				// 音量は、ツールから設定してある値を使用
				soundSystem.SetVolume(sound.soundID, sound.Status.Volume);
			}
		}

		// 自動解放
		public void CheckAutoClose()
		{
			foreach(var sound in soundManager.Values)
			{
				if(null == sound)
				{
					ClearSound(sound);
					continue;
				}

				// Sounds flagged autoClose in their status are closed; the others are left open.
				if(true == sound.Status.autoClose)
				{
					ClearSound(sound);
					continue;
				}
			}
		}

		// ワンショット動作の終了
		public void TerminateOneshotMotion()
		{
			foreach(var sound in soundManager.Values)
			{
				if(false == sound.IsIncludeContinuation)
				{
					// Same zero update, terminate, zero update, clear order as planes, followed by
					// a volume push through UpdateStatus.
					sound.UpdateMotion(0f);
					sound.TerminateMotion();
					sound.UpdateMotion(0f);
					sound.ClearMotion();
					UpdateStatus(sound);
				}
			}
		}


		//--- command
		// 生成
		public void CommandCreate(string key)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				// An existing sound under the key is kept; create does not reset it.
				return;
			}

			soundManager[key] = new CsSound();
		}

		// 全削除
		public void CommandClearAll(SoundType type)
		{
			var list = soundManager.GetTypeKeys(type);
			foreach(var key in list)
			{
				CommandClear(key);
			}
		}

		// 全削除
		public void CommandClearAll()
		{
			// Clears every key, which closes the sounds without removing them.
			var list = soundManager.Keys;
			foreach(var key in list)
			{
				CommandClear(key);
			}
		}

		// 削除
		public void CommandClear(string key)
		{
			var sound = soundManager[key];
			ClearSound(sound);
		}

		// 音量
		public void CommandVol(string key, float volume)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				// Applies the volume at once to the audio id and records it in the CsSound as
				// well.
				soundSystem.SetVolume(sound.soundID, volume);
				sound.SetVolume(volume);
			}
		}

		// フェード
		public void CommandFade(string key, float time, int start, int end)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				// Calls SetEndFlag with the time, as CommandEnd does.
				sound.SetEndFlag(time);
			}
		}

		// 終了
		public void CommandEnd(string key, float time)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				sound.SetEndFlag(time);
			}
		}

		// 動作設定
		public void CommandMotion(string key, string motionParam)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				sound.SetMotion(motionParam);
			}
		}


		// 再生チェック
		public bool CommandIsPlay(SoundType type)
		{
			// True as soon as any sound of the type reports playing; false for a type with no
			// keys.
			var list = soundManager.GetTypeKeys(type);
			foreach(var key in list)
			{
				if(true == CommandIsPlay(key))
				{
					return true;
				}
			}
			return false;
		}

		// 再生チェック
		public bool CommandIsPlay(string key)
		{
			var sound = soundManager[key];
			if(null != sound)
			{
				return sound.IsPlay();
			}
			return false;
		}

		// ロード
		public void CommandLoad(string key, string fileName, bool loop)
		{
			var sound = soundManager[key];
			if(null == sound)
			{
				return;
			}
			sound.loopSound = loop;


			// Uses the mixer that SoundConfig assigns to the file name, or the key itself when
			// none is found; ConfigData.Initialize must have run so that Sound is set.
			var mixer = SingletonClass<ConfigData>.Instance.Sound.SearchMixerFromFilename(fileName);
			if(true == string.IsNullOrEmpty(mixer))
			{
				mixer = key;
			}

			// The id returned by Open is stored with the file name through SetLoaded for later
			// volume, play and close calls.
			var id = soundSystem.Open(fileName, mixer, loop);
			sound.SetLoaded(id, fileName);
		}

		// プレロード
		public void CommandPreLoad(string key, string fileName, bool loop)
		{
			//--- create soundData
			var sound = soundManager[key];
			// Unlike CommandLoad, preload creates the sound when none exists under the key and
			// stores it back below.
			if(null == sound)
			{
				sound = new CsSound();
			}
			sound.loopSound = loop;


			sound.PreLoad(fileName);
			soundManager[key] = sound;
		}

		// 再生
		public void CommandPlay(string key)
		{
			var sound = soundManager[key];
			if(null == sound)
			{
				return;
			}


			// 音量は、ツールから設定してある値を使用
			soundSystem.SetVolume(sound.soundID, sound.Status.Volume);
			// Volume from the sound's status is applied before Play so playback starts at that
			// level.
			soundSystem.Play(sound.soundID, true);
		}

		//--- arrayParam
		// 削除
		public void CommandClear(string[] keys)
		{
			foreach(var key in keys)
			{
				CommandClear(key);
			}
		}

		// 音量
		public void CommandVol(string[] keys, float volume)
		{
			foreach(var key in keys)
			{
				CommandVol(key, volume);
			}
		}
	}
}
