/*
 * Wraps one AudioManager sound handle, soundID, for a script object; 0 means no handle is open.
 * Load closes any previous handle and opens the file on the mixer group from GetMixerName. Play
 * applies status and loop and then starts the sound, and Stop stops and closes the handle. Update
 * calls Stop once the manager reports the sound is no longer playing. Motions run on a CsSound
 * whose status is pushed to the manager under the same soundID. Initialize loads fileName, so
 * SetInitializeParam must run first to supply FILE.
 */
using System.Collections.Generic;
using DalraDor.Sound;

namespace DalraDor.Module.FeScript
{
    // サウンドオブジェクト
    class FeScriptObjectSound : FeScriptObject
    {
        /// <summary>
        /// Holds motion and status data; ApplyStatus and ApplyMotionStatus send its Status to the
        /// audio manager.
        /// </summary>
        protected CsSound csSound = new CsSound();
        protected string fileName;
        /// <summary>
        /// Reset to 0 each time the handle is closed here, so other code can treat 0 as nothing
        /// open.
        /// </summary>
        protected int soundID;                  // サウンドID
        protected SoundType soundType;              // サウンドのタイプ
        /// <summary>
        /// Sent to the manager at Play and by Loop when a handle is open.
        /// </summary>
        protected bool isLoop;                        // ループ再生フラグ
        /// <summary>
        /// Set from the manager's Play result and cleared by Stop.
        /// </summary>
        public bool isPlay { get; protected set; }        // 再生中プロパティー
        /// <summary>
        /// Dispose closes a playing sound only when this is set, and Play passes its inverse to
        /// AudioManager.Play.
        /// </summary>
        protected bool endStop = false;                     // 終了すると止まるフラグ
        /// <summary>
        /// When not empty, it replaces the mixer group that GetMixerName derives from sound and
        /// volume type.
        /// </summary>
        protected string groupName = "";                    // グループ指定

        protected enum SoundType
        {
            BGM = 0,
            SE,
            SYSSE,
            VOICE,
        }

        protected enum VolumeType
        {
            Config = 0,
            Master,
        }
        /// <summary>
        /// Set from TYPE: 0 selects Config and any other value selects Master.
        /// </summary>
        private VolumeType volumeType;



        // コンストラクタ
        public FeScriptObjectSound(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.SOUND;
        }


        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                switch (head [i])
                {
                case InitializeHead.FILE:
                    fileName = param [i].paramString;
                    break;
                case InitializeHead.STYPE:
                    // Cast from an int without a range check; a value outside 0–3 matches no case
                    // in GetMixerName, which then returns null.
                    soundType = (SoundType)param [i].paramInt;
                    break;
                case InitializeHead.TYPE:
                    if (param [i].paramInt == 0)
                    {
                        volumeType = VolumeType.Config;
                    }
                    else
                    {
                        volumeType = VolumeType.Master;
                    }
                    break;
                case InitializeHead.GROUP:
                    groupName = param [i].paramString;
                    break;
                }
            }
        }

        //==============================
        // モーション系

        // モーションデータをセットする
        public override void SetMotionParam(string param)
        {
            if (csSound != null)
            {
                csSound.SetMotion(param);
            }
        }

        // モーションデータをクリアする
        public override void ClearMotion()
        {
            if (csSound != null)
            {
                csSound.ClearMotion();
            }
            // Also clears the motion delay kept by the base object.
            motDelay = 0;
        }

        // モーションを実行する(オーバーライド)
        public override bool ExecMotion(float deltaTime)
        {
            bool rc = false;
            if (csSound != null)
            {
                // モーションによって未設定*/移動された値になるので、取得しておく
                rc = csSound.UpdateMotion(deltaTime);

                // ステータスを適用 Positionや標準モーションなどで無変化 Soundオブジェクトは直接値セット
                csSound.UpdateStatus();

                ApplyMotionStatus();
            }

            return rc;
        }

        // モーション処理中かを取得する(オーバーライド)
        public override bool IsExecMotion()
        {
            bool rc = false;
            if (csSound != null)
            {
                // Reports false when there is no CsSound.
                rc = !csSound.IsTerminateMotion;
            }
            return rc;
        }

        // モーション処理を強制終了する(オーバーライド)
        public override void TerminateMotion()
        {
            if (csSound != null)
            {
                csSound.TerminateMotion();
            }
        }


        // ステータスを適用する(オーバーライド)
        public override void ApplyStatus()
        {
            if (csSound != null)
            {
                // ステータスの差分を適用
                AudioManager.Instance.ApplyStatus(soundID, csSound.Status);

                // 不定値を未設定に戻す(指定値はそのまま残る)
                csSound.UpdateStatus();
            }
        }

        protected override bool ApplyMotionStatus()
        {
            // Returns whether the manager accepted the status for soundID.
            bool rc = false;
            float vol = AudioManager.Instance.GetVolume(soundID);
            if (csSound != null)
            {
                rc = AudioManager.Instance.ApplyStatus(soundID, csSound.Status);
            }

            return rc;
        }


        //==============================
        // 基本処理

        // 初期化処理
        public override void Initialize()
        {
            // Without a FILE parameter, fileName is null and Load opens nothing.
            Load(fileName);
        }


        // 解放処理
        public override void Dispose()
        {
            // 鳴動停止
            if (soundID != 0)
            {
                // Without endStop a playing sound is left to AudioManager, which closes it at its
                // end. A sound never played is closed here.
                if (endStop || !isPlay)
                {
                    AudioManager.Instance.Close(soundID);
                }
                // Cleared even when the handle is left open, so this object no longer refers to
                // it.
                soundID = 0;
            }

            base.Dispose();
        }


        // 更新処理
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (isPlay)
            {
                // サウンドマネージャが停止していたらこちらもstopさせる
                if (AudioManager.Instance.IsPlay(soundID) == false)
                {
                    Stop();
                }
            }
        }

        // ロード
        public virtual void Load(string file)
        {
            // Stop already closes the handle; the next block only runs for a sound that is loaded
            // but not playing.
            if (isPlay)
            {
                Stop();
            }

            if (soundID != 0)
            {
                AudioManager.Instance.Close(soundID);
                soundID = 0;
            }

            if (file != null)
            {
                soundID = AudioManager.Instance.Open(file, GetMixerName(), false);
            }
        }

        // サウンド再生
        public virtual void Play()
        {
            // Status is applied before starting, so the sound begins with the current volume and
            // other status values.
            ApplyStatus();

            if (soundID != 0)
            {
                // Loop is set before Play so the sound starts with the right loop setting. Nothing
                // happens when no handle is open.
                AudioManager.Instance.Loop(soundID, isLoop);
                isPlay = AudioManager.Instance.Play(soundID, !endStop);
            }
        }

        // サウンド停止
        public void Stop()
        {
            if (soundID != 0)
            {
                // Also closes the handle, so a stopped sound must be loaded again before Play can
                // start it.
                AudioManager.Instance.Stop(soundID);
                AudioManager.Instance.Close(soundID);
                soundID = 0;
            }
            isPlay = false;
        }

        protected string GetMixerName()
        {
            // The local variable shadows the field; the field is read through this.groupName.
            string groupName = null;
            if (string.IsNullOrEmpty(this.groupName))
            {
                // Example: no group and Config with VOICE gives "pcm 9". TYPE 1 gives "master"
                // whatever the sound type.
                if (volumeType == VolumeType.Config)
                {
                    switch (soundType)
                    {
                        case SoundType.BGM:
                            groupName = "bgm 0";
                            break;
                        case SoundType.SE:
                            groupName = "se 9";
                            break;
                        case SoundType.SYSSE:
                            groupName = "se 9";
                            break;
                        case SoundType.VOICE:
                            groupName = "pcm 9";
                            break;
                    }
                }
                else
                {
                    groupName = "master";
                }
            }
            else
            {
                groupName = this.groupName;
            }

            return groupName;
        }

        // コールバック処理
        protected void CallHandler(string ctrl)
        {
            // Builds "objectName.ctrl", for example objectName + ".STOP", and passes this object
            // and objectDim to the script player.
            string arg = objectName + "." + ctrl;
            if (arg != null)
            {
                objectManager.scriptPlayer.CallHandler(arg, this, objectDim);
            }
        }

        // ループ設定
        public virtual void Loop(bool enable)
        {
            if (soundID != 0)
            {
                AudioManager.Instance.Loop(soundID, enable);
            }
            // Stored even when no handle is open, and applied at the next Play.
            isLoop = enable;
        }

        // ENDSTOP属性の設定
        public void SetEndStop(bool stop)
        {
            endStop = stop;
        }
    }
}
