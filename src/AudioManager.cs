/*
 * Plays game sounds on numbered channels, each backed by either a plain AudioSource or an
 * Introloop player when the sound has a loop point. Open gives out a channel id and Play starts
 * it. Close and CloseAll tear channels down. Each channel's volume is the caller's volume times
 * the configured volume for its sound tag, sent either to a shared mixer parameter or to the
 * AudioSource. While a voice channel plays, other channels fade towards a configured ratio of
 * their volume. Update advances those fades, counts play time and closes auto-close channels that
 * have stopped. Awake must run before Open, because it loads the loop points and the mixer.
 */
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Sound;
using DalraDor.Status;
using E7.Introloop;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace DalraDor
{
	public class AudioManager : SingletonMonoBehaviour<AudioManager>
	{
		/// <summary>
		/// Per-channel state; volume is the caller's value, configVolume comes from the sound
		/// config, and realVolume is what is actually applied, including any fade in progress.
		/// </summary>
		public class SoundNode
		{
			internal GameObject audioGameObject;
			internal IntroloopAudio introloopAudio;
			internal AudioSource audioSource;
			internal IntroloopPlayerWrapper introloopPlayer;
			internal string soundTag;
			internal string soundName;
			internal float volume;
			internal float realVolume;
			internal bool isVoice;
			internal bool autoClose;
			internal bool preClose;
			internal float configVolume;
			internal bool configEnablePlay;
			internal float configVoicePlayingRatio;
			internal bool fade;
			internal float fadeStartVolume;
			internal float fadeTargeVolume;
			internal float fadeTime;
			internal float fadePassTime;
			internal float playElapsedTime;
			internal string mixerID;
			internal int channelID;
		}

		/// <summary>
		/// Also keyed by channel id, so a sound name can be open on several channels at once.
		/// </summary>
		private SoundFileManager soundFileManager = new SoundFileManager();
		private LoopPointList loopPointList;
		private Dictionary<int, SoundNode> channelMap = new Dictionary<int, SoundNode>();
		/// <summary>
		/// Ids start at 1, so 0 can serve as Open's failure value.
		/// </summary>
		private int nextID = 1;
		public AudioMixer audioMixer { get; private set; }
		private bool voicePlaying;

		public void Initialize()
		{
			ApplyConfigVolume();
		}

		public int Open(string name, string mixerId, bool loop)
		{
			// The file is registered under the id before it is taken, so a failure consumes no id.
			if (!soundFileManager.Open(name, nextID)) {
				Debug.Log("AudioManager.Open failed [" + name + "]");
				return 0;
			}

			int soundId = nextID;
			++nextID;

			AudioMixerGroup[] mixerGroup = null;
			// A null or unmatched mixer id leaves mixerGroup null, and the output keeps its
			// default routing.
			if (mixerId != null) {
				mixerGroup = audioMixer.FindMatchingGroups(mixerId);
				if (mixerGroup.Length == 0) {
					mixerGroup = null;
				}
			}

			SoundFile sound = soundFileManager.GetSound(name, soundId);

			SoundNode n = new SoundNode();
			n.soundName = name;
			LoopPointList.LoopPoint loopPoint = loopPointList.Search(name);
			// A loop point decides the player type; the loop flag only reaches the plain
			// AudioSource branch, and Loop later changes only Introloop channels.
			if (loopPoint != null) {
				// ループ可能
				sound.Duplicate();
				n.introloopAudio = ScriptableObject.CreateInstance<IntroloopAudio>();
				n.introloopAudio.audioClip[0] = sound.GetAudioClip(0);
				n.introloopAudio.audioClip[1] = sound.GetAudioClip(1);
				n.audioSource = null;
				n.introloopAudio.introBoundary = loopPoint.introBoundary;
				n.introloopAudio.loopingBoundary = loopPoint.loopingBoundary;
				n.introloopAudio.Volume = 1f;
				n.audioGameObject = new GameObject("IntroloopPlayerLapper");
				n.introloopPlayer = n.audioGameObject.AddComponent<IntroloopPlayerWrapper>();
				if (mixerGroup != null) {
					n.introloopPlayer.SetMixerGroup(mixerGroup[0]);
				}

			} else {
				// ループ不可能（単一AudioSourceでの再生）
				n.introloopAudio = null;
				n.audioGameObject = new GameObject("AudioSource");
				n.audioSource = n.audioGameObject.AddComponent<AudioSource>();
				n.audioSource.clip = sound.audioClip;
				n.audioSource.volume = 1f;
				n.audioSource.loop = loop;
				if (mixerGroup != null) {
					n.audioSource.outputAudioMixerGroup = mixerGroup[0];
				}
			}

			n.soundTag = sound.soundTag;
			n.mixerID = mixerId;
			n.channelID = soundId;
			// The node must be in channelMap before IsVoice runs, since IsVoice looks the id up
			// there and would return false otherwise.
			channelMap.Add(soundId, n);

			n.volume = 1f;
			n.isVoice = IsVoice(soundId);
			n.autoClose = false;
			n.preClose = false;
			n.fade = false;
			return soundId;
		}

		public void Close(int id)
		{
			// Stopping first means an unknown id does nothing at all, since both Stop and the
			// check below skip it.
			Stop(id);
			if (channelMap.ContainsKey(id) == true) {
				SoundNode n = channelMap[id];
				soundFileManager.Close(n.soundName, n.channelID);
				if (n.introloopPlayer != null) {
					Object.Destroy(n.introloopPlayer);
					n.introloopPlayer = null;
				}
				if (n.audioGameObject != null) {
					Object.Destroy(n.audioGameObject);
				}
				channelMap.Remove(id);
			}
		}

		public void CloseAll()
		{
			// Nothing is removed during the loop; the map is cleared once afterwards so the
			// enumeration stays valid.
			foreach (KeyValuePair<int, SoundNode> kvp in channelMap) {
				Stop(kvp.Key);
				SoundNode n = kvp.Value;
				soundFileManager.Close(n.soundName, n.channelID);
				if (n.introloopPlayer != null) {
					Object.Destroy(n.introloopPlayer);
					n.introloopPlayer = null;
				}
				if (n.audioGameObject != null) {
					Object.Destroy(n.audioGameObject);
				}
			}
			channelMap.Clear();
		}

		/// <summary>
		/// Returns false for an unknown id or when the config disables the tag; autoclose lets
		/// Update close the channel once it stops.
		/// </summary>
		public bool Play(int id, bool autoclose = true)
		{
			if (channelMap.ContainsKey(id) == false) {
				return false;
			}
			if (IsEnablePlay(id) == false) {
				return false;
			}

			SoundNode n = channelMap[id];
			// Config must be refreshed before ApplyVolume, which multiplies by configVolume.
			ApplyConfig(n);
			ApplyVolume(n);
			if (n.introloopAudio != null) {
				IntroloopPlayerWrapper iplayer = n.introloopPlayer;
				iplayer.Set2DSpatialBlend();
				iplayer.Play(n.introloopAudio, 0f, 0f);
			} else if (n.audioSource != null) {
				n.audioSource.Play();
			}
			// Starting a voice ducks the other channels; Update undoes it once no voice is
			// playing.
			if (n.isVoice == true) {
				FadeVoicePlaying(true);
				voicePlaying = true;
			}
			n.autoClose = autoclose;
			// Restarting resets elapsed time, which Update only increases while the channel is
			// playing.
			n.playElapsedTime = 0f;
			return true;
		}

		public void Stop(int id)
		{
			if (channelMap.ContainsKey(id) == false) {
				return;
			}
			SoundNode n = channelMap[id];
			if (n.introloopAudio != null) {
				n.introloopPlayer.Stop();
			} else if (n.audioSource != null) {
				n.audioSource.Stop();
			}
		}

		public bool IsPlay(int id)
		{
			if (channelMap.ContainsKey(id) == false) {
				return false;
			}
			return IsPlay(channelMap[id]);
		}

		private bool IsPlay(SoundNode sn)
		{
			if (sn.introloopAudio != null) {
				if (sn.introloopPlayer.IsPlaying()) {
					return true;
				}
			} else if (sn.audioSource != null && sn.audioSource.isPlaying == true) {
				return true;
			}
			return false;
		}

		public bool ApplyStatus(int id, SoundStatus soundStatus)
		{
			bool changed = false;
			// Returns true only if some value actually changed.
			changed |= SetVolume(id, soundStatus.Volume);
			return changed;
		}

		public bool SetVolume(int id, float vol)
		{
			bool changed = false;
			if (channelMap.ContainsKey(id) == true) {
				SoundNode n = channelMap[id];
				// An equal value returns false and skips re-applying, so repeated calls are cheap.
				if (n.volume != vol) {
					n.volume = vol;
					ApplyVolume(n);
					changed = true;
				}
			}
			return changed;
		}

		public float GetVolume(int id)
		{
			// An unknown id reads as volume 0.
			float vol = 0f;
			if (channelMap.ContainsKey(id) == true) {
				vol = channelMap[id].volume;
			}
			return vol;
		}

		public float GetElapsedTime(int id)
		{
			if (channelMap.ContainsKey(id) == false) {
				return 0f;
			}
			return channelMap[id].playElapsedTime;
		}

		/// <summary>
		/// With a mixer id, the volume goes to that exposed mixer parameter, shared by every
		/// channel using the same id, and the AudioSource stays at 1. The configured volume (0 when
		/// muted) is multiplied in here.
		/// </summary>
		private void ApplyVolume(SoundNode sn)
		{
			float vol = sn.volume * sn.configVolume;
			sn.realVolume = vol;
			if (sn.mixerID != null) {
				audioMixer.SetFloat(sn.mixerID, VolumeToDecibel(vol));
			} else if (sn.audioSource != null) {
				sn.audioSource.volume = vol;
			}
		}

		/// <summary>
		/// The base-10 logarithm, so 0.5 gives about -6 dB. Zero or less maps to -80 dB, the mixer
		/// floor.
		/// </summary>
		private float VolumeToDecibel(float vol)
		{
			// dB = 20 * log10(vol)
			float dB;
			if (vol > 0f) {
				dB = 20f * Mathf.Log10(vol);
			} else {
				dB = -80f;
			}
			return dB;
		}

		private float GetCurrentVolume(SoundNode sn)
		{
			return sn.realVolume;
		}

		private void ApplyConfig(int id)
		{
			if (channelMap.ContainsKey(id) == false) {
				return;
			}

			ApplyConfig(channelMap[id]);
		}

		private void ApplyConfig()
		{
			foreach (KeyValuePair<int, SoundNode> item in channelMap) {
				ApplyConfig(channelMap[item.Key]);
			}
		}

		private void ApplyConfig(SoundNode sn)
		{
			SoundConfig soundConfig = ConfigData.Instance.Sound;
			// A muted category plays at 0, as ApplyConfigVolume gives its mixer.
			sn.configVolume = soundConfig.GetMute(sn.soundTag) ? 0f : soundConfig.GetVolume(sn.soundTag);
			sn.configEnablePlay = soundConfig.GetFinalPlay(sn.soundTag);
			sn.configVoicePlayingRatio = soundConfig.GetVoicePlayingRatio(sn.soundTag);
		}

		/// <summary>
		/// An unknown id counts as playable; Play rejects unknown ids before reaching here.
		/// </summary>
		private bool IsEnablePlay(int id)
		{
			bool enable = true;
			if (channelMap.ContainsKey(id) == true) {
				SoundNode sn = channelMap[id];
				bool soundPlay = ConfigData.Instance.Sound.GetFinalPlay(sn.soundTag);
				if (soundPlay == false) {
					enable = false;
				}
			}
			return enable;
		}

		private bool IsVoice(int id)
		{
			bool isVoice = false;
			if (channelMap.ContainsKey(id) == true) {
				SoundNode sn = channelMap[id];
				isVoice = ConfigData.Instance.Sound.IsVoice(sn.soundTag);
			}
			return isVoice;
		}

		private bool IsVoicePlaying()
		{
			foreach (SoundNode n in channelMap.Values) {
				if (n.isVoice == true) {
					if (n.introloopAudio != null) {
						if (n.introloopPlayer.IsPlaying() == true) {
							return true;
						}
					} else if (n.audioSource != null && n.audioSource.isPlaying == true) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Ratio 1 means the tag is not ducked, so those channels are left alone.
		/// </summary>
		private void FadeVoicePlaying(bool play)
		{
			SoundConfig soundConfig = ConfigData.Instance.Sound;

			foreach (SoundNode n in channelMap.Values) {
				float ratio = soundConfig.GetVoicePlayingRatio(n.soundTag);
				if (ratio == 1f) {
					continue;
				}

				n.fade = true;
				// Starting from realVolume lets a new fade continue smoothly from wherever a
				// running fade stopped.
				n.fadeStartVolume = GetCurrentVolume(n);
				// With play true and ratio 0.5, a channel at volume 0.8 and config 1 fades to 0.4;
				// with play false it returns to 0.8.
				n.fadeTargeVolume = n.volume * n.configVolume;
				if (play == true) {
					n.fadeTargeVolume *= ratio;
				}
				// Every fade lasts 0.25 seconds.
				n.fadeTime = 0.25f;
				n.fadePassTime = 0f;
			}
		}

		public void Loop(int id, bool enable)
		{
			if (channelMap.ContainsKey(id) == true) {
				SoundNode n = channelMap[id];
				if (n.introloopAudio != null) {
					n.introloopAudio.nonLooping = !enable;
				}
			}
		}

		/// <summary>
		/// Returns 0 for an unknown id or a channel without a loop point.
		/// </summary>
		public double GetIntroTime(int id)
		{
			double time = 0f;
			if (channelMap.ContainsKey(id) == true) {
				SoundNode n = channelMap[id];
				if (n.introloopAudio != null) {
					time = n.introloopAudio.introBoundary;
				}
			}
			return time;
		}

		/// <summary>
		/// Sets each tag's mixer parameter straight from config; tags without a mixer name are
		/// skipped.
		/// </summary>
		public void ApplyConfigVolume()
		{
			SoundConfig soundConfig = ConfigData.Instance.Sound;
			List<string> tags = soundConfig.GetTagArray();
			if (tags == null) {
				return;
			}
			foreach (string tag in tags) {
				SoundConfigInfo.MapInfoNode info = soundConfig.SearchNode(tag);
				if (info == null) {
					continue;
				}
				if (string.IsNullOrEmpty(info.node.mixer)) {
					continue;
				}

				// A muted category goes down to the mixer floor.
				float vol = soundConfig.GetMute(tag) ? 0f : soundConfig.GetVolume(tag);
				audioMixer.SetFloat(info.node.mixer, VolumeToDecibel(vol));
			}
		}

		private void Awake()
		{
			// A missing or unreadable file leaves loopPointList null, and the fallback below
			// replaces it with an empty list so Search in Open can still be called.
			using (File.File f = PackageManager.Instance.SearchFile("sound/LoopPoint.json", true)) {
				if (f != null) {
					string json = f.ReadString();
					if (json != null) {
						loopPointList = JsonUtility.FromJson<LoopPointList>(json);
					}
				}
			}
			if (loopPointList == null) {
				loopPointList = new LoopPointList();
			}
			// Open and every mixer volume call go through this mixer.
			audioMixer = Resources.Load<AudioMixer>("SceneMixer");
		}

		// Use this for initialization
		private void Start()
		{
		}

		// Update is called once per frame
		private void Update()
		{
			// Ids are collected first because Close removes entries from channelMap, which cannot
			// change while it is being enumerated.
			List<int> close = null;

			foreach (KeyValuePair<int, SoundNode> kv in channelMap) {
				SoundNode n = kv.Value;

				if (IsPlay(n)) {
					n.playElapsedTime += Time.deltaTime;
				}

				if (n.fade == true) {
					n.fadePassTime += Time.deltaTime;
					// The pass time is clamped so t ends at exactly 1 and the last frame lands on
					// the target; for example, at 0.125 of 0.25 seconds, t is 0.5 and a fade from
					// 0.8 to 0.4 gives 0.6.
					if (n.fadeTime <= n.fadePassTime) {
						n.fadePassTime = n.fadeTime;
						n.fade = false;
					}
					float t = n.fadePassTime / n.fadeTime;
					float vol = Mathf.Lerp(n.fadeStartVolume, n.fadeTargeVolume, t);
					n.realVolume = vol;
					if (n.mixerID != null) {
						audioMixer.SetFloat(n.mixerID, VolumeToDecibel(vol));
					}
				}

				// Channels opened without Play keep autoClose false and are never closed here.
				if (n.autoClose && !IsPlay(n)) {
					n.preClose = true;
					if (close == null) {
						close = new List<int>();
					}
					close.Add(kv.Key);
				}
			}

			if (close != null) {
				foreach (int id in close) {
					Close(id);
				}
				close.Clear();
			}

			// voicePlaying is kept so the restore fade runs once, on the frame the last voice
			// stops.
			if (voicePlaying && !IsVoicePlaying()) {
				voicePlaying = false;
				FadeVoicePlaying(false);
			}
		}
	}
}
