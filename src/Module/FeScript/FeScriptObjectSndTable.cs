/*
 * Plays one sound at a time from a table of file slots, each marked enabled or not. The play order
 * is kept in playIndexList, either the identity or a random permutation after Shuffle.
 * SetInitializeParam reads SIZE, Initialize builds the empty slots, and scripts fill them with
 * SetTable. nowIndex is a position in that order, not a slot number. SetPlayIndex and its callers
 * move it to an enabled slot and load that file without playing it; Play then starts it with
 * looping on, and Update turns looping off after the intro when isLoop is false.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Sound;

namespace DalraDor.Module.FeScript
{
    // サウンドオブジェクトテーブル
    class FeScriptObjectSndTable : FeScriptObjectSound
    {
        /// <summary>
        /// Taken from the x of the SIZE vector, truncated to an int.
        /// </summary>
        private int tableSize;
        private SoundData[] soundTable;     // サウンドテーブル
        /// <summary>
        /// Maps play position to slot number; holds 0..tableSize-1 in identity order until Shuffle
        /// permutes it.
        /// </summary>
        private int[] playIndexList;        // プレイリスト
        /// <summary>
        /// Position in playIndexList. SetPlayIndex sets it to -1 when no enabled slot exists.
        /// </summary>
        private int nowIndex;               // 再生中登録番号
        /// <summary>
        /// Makes SetPlayIndex wrap at the ends instead of clamping, and is sent to
        /// AudioManager.Loop by SetRepeat while playing.
        /// </summary>
        private bool isRepeat;              // プレイリストループフラグ
        private bool isShuffle;             // シャッフル済みフラグ
        /// <summary>
        /// Copy of the enable flag of the slot last loaded by SetPlayIndex or Shuffle.
        /// </summary>
        private bool isEnable;              // enableフラグ

        /// <summary>
        /// False from Play until the intro time has passed. Loop calls are only forwarded to the
        /// audio manager after that.
        /// </summary>
        private bool isFinishLoopSetting;
        private double loopSettingTime;
        /// <summary>
        /// Intro length reported by the audio manager plus 0.5 s, set in each Play.
        /// </summary>
        private double loopIntroTime;

        private class SoundData
        {
            public bool enable;         // 再生対象かのフラグ
            public string file;         // 鳴動ファイル名
        }

        // コンストラクタ
        public FeScriptObjectSndTable(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.SNDTABLE;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            // テーブルサイズを調べます
            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                // When SIZE appears more than once, the last one wins.
                if (head [i] == InitializeHead.SIZE)
                {
                    tableSize = (int)param [i].paramVector2.x;
                }
            }
        }

        // 初期化処理
        public override void Initialize()
        {
            // The base Initialize, which loads fileName, is not called, so no file opens until a
            // slot is loaded.
            CreateTable(tableSize);
        }


        // 更新処理
        public override void Update(float deltaTime)
        {
            if (isPlay)
            {
                // Stop closes the handle, and then the STOP handler is called with objectName +
                // ".STOP".
                if (AudioManager.Instance.IsPlay(soundID) == false)
                {
                    Stop();

                    CallHandler("STOP");
                }

                // ループ再生まで済んでいなかったら、時間を数え始める
                if (isFinishLoopSetting == false)
                {
                    this.loopSettingTime += deltaTime;

                    // introの経過時間よりも時間が過ぎたら
                    if (loopSettingTime >= loopIntroTime)
                    {
                        UnityEngine.Debug.Log(string.Format("intro end. isLoop = {0}", isLoop));

                        // ループ再生がオフなら
                        if (isLoop == false)
                        {
                            UnityEngine.Debug.Log("set loop");

                            // Only needed when isLoop is false, because Play already turned
                            // looping on.
                            AudioManager.Instance.Loop(this.soundID, isLoop);
                        }

                        // ループ再生まで終了したらフラグを更新
                        isFinishLoopSetting = true;
                    }
                }
            }

            // Runs after Stop, so the base Update sees isPlay false and does not stop the sound
            // again.
            base.Update(deltaTime);
        }



        // テーブルを作成する
        private void CreateTable(int size)
        {
            // Every slot starts with no file and disabled, and the order is the identity. A size
            // of 0 gives empty arrays.
            soundTable = new SoundData[size];
            playIndexList = new int[size];

            for (int i = 0; i < size; ++i)
            {
                soundTable [i] = new SoundData();
                playIndexList [i] = i;
            }
        }


        // サウンドを登録する
        public void SetTable(int index, string file, bool enable)
        {
            // An index at or above tableSize is ignored.
            if (index < tableSize)
            {
                soundTable [index].file = file;
                soundTable [index].enable = enable;
            }
        }

        // サウンドを取得する
        public bool GetTable(int index, out string file)
        {
            // Returns false with an empty string when the index is out of range or the table does
            // not exist yet.
            if (index < 0 || index >= tableSize)
            {
                file = "";
                return false;
            }
            if (soundTable == null)
            {
                file = "";
                return false;
            }

            file = soundTable [index].file;
            // A disabled slot still returns its file through the out parameter, but the result is
            // false.
            return soundTable [index].enable;
        }


        // サウンド再生
        public override void Play()
        {
            // soundID 0 means nothing is loaded, so the file at the current play position is
            // loaded first.
            if (soundID == 0)
            {
                // shuffleオンに変更されていた場合のために、もし初期化の時点でsoundIDが0だったらシャッフル処理をする
                if (isShuffle)
                {
                    Shuffle(-1);
                }

                // An empty table, or one with no enabled slot (nowIndex -1), has nothing to play.
                if (nowIndex < 0 || nowIndex >= tableSize)
                {
                    return;
                }

                Load(soundTable[playIndexList[nowIndex]].file);
            }


            // Looping starts on for the intro. Update turns it off after this time when isLoop is
            // false.
            loopIntroTime = AudioManager.Instance.GetIntroTime(soundID) + 0.5f;

            AudioManager.Instance.Loop(this.soundID, true);


            // Unlike the base Play, this does not apply status and ignores isLoop and endStop.
            isPlay = AudioManager.Instance.Play(soundID, false);

            // Restarts the intro timer that Update checks.
            isFinishLoopSetting = false;
            loopSettingTime = 0;
        }


        // シャッフルをリセットする
        public void ResetShuffle()
        {
            if (soundTable == null)
            {
                return;
            }

            int current = 0;
            if (nowIndex != -1)
            {
                // Remembers the slot number at the current position so the same slot stays current
                // after the order is reset. Example: order {2,0,1} with nowIndex 0 gives slot 2,
                // and nowIndex becomes 2, which is slot 2 in identity order.
                current = playIndexList[nowIndex];
            }

            for (int i = 0; i < tableSize; ++i)
            {
                playIndexList [i] = i;
            }

            if (nowIndex != -1)
            {
                nowIndex = current;
            }

            isShuffle = false;
        }

        // シャッフルをセットする
        public void Shuffle(int start)
        {
            int r1, r2, work;
            bool wasPlaying = false;

            // 準備できていない場合、処理はできない
            if (playIndexList == null)
            {
                return;
            }

            // 現在再生中かどうか判定
            if (isPlay && isShuffle)
            {
                // Only counts as playing when an earlier shuffle is active.
                wasPlaying = true;
            }

            // シャッフルを解除
            ResetShuffle();

            // 入替をランダムに1000回行う
            for (int i = 0; i < 1000; ++i)
            {
                // Random.Range with int bounds excludes the upper bound, so both picks fall in
                // 0..tableSize-1.
                r1 = Random.Range(0, tableSize);
                r2 = Random.Range(0, tableSize);

                // 指定を入れ換える
                work = playIndexList [r2];
                playIndexList [r2] = playIndexList [r1];
                playIndexList [r1] = work;
            }

            // startが指定されていた場合は、再生を先頭にする
            if (start >= 0)
            {
                for (int i = 0; i < tableSize; ++i)
                {
                    // Moves the position that holds slot number start to the front, swapping with
                    // whatever was there.
                    if (playIndexList [i] == start)
                    {
                        work = playIndexList [0];
                        playIndexList [0] = playIndexList [i];
                        playIndexList [i] = work;
                        break;
                    }
                }
            }

            // 有効になるまで進める
            for (int i = 0; i < tableSize; ++i)
            {
                // nowIndex becomes the first position with an enabled slot. When none is enabled,
                // it keeps the value ResetShuffle gave it.
                if (soundTable [playIndexList [i]].enable)
                {
                    nowIndex = i;
                    break;
                }
            }

            // 再生中だったら
            if (wasPlaying && nowIndex != -1)
            {
                // Load stops the playing sound first, so the new file is left loaded but not
                // playing.
                Load(soundTable[playIndexList[nowIndex]].file);
                isEnable = soundTable [playIndexList [nowIndex]].enable;
            }

            isShuffle = true;
        }

        // プレイリストの繰り返し再生を設定
        public void SetRepeat(bool rep)
        {
            isRepeat = rep;

            // 再生中だったらそのファイルにもセットする
            if (isPlay)
            {
                // While playing, the setting is also sent to AudioManager.Loop for the current
                // sound.
                AudioManager.Instance.Loop(soundID, isRepeat);
            }
        }

        // プレイリストの繰り返し再生を取得
        public bool GetRepeat()
        {
            return isRepeat;
        }

        // 指定のindex位置を再生するように変更する
        public void SetPlayIndex(int idx)
        {
            // サイズが0だったら、何もしない
            if (tableSize <= 0)
            {
                return;
            }


            // Out-of-range values wrap or clamp. With 5 slots, -1 becomes 4 with repeat and 0
            // without, and 7 becomes 0 with repeat and 4 without.
            while (idx < 0)
            {
                // 繰り返しだったら最終indexに
                if (isRepeat)
                {
                    idx = tableSize - 1;
                }
                else
                {
                    idx = 0;
                }
            }

            while (idx >= tableSize)
            {
                // 繰り返しだったら0に
                if (isRepeat)
                {
                    idx = 0;
                }
                else
                {
                    idx = tableSize - 1;
                }
            }

            int index = idx;
            // 再生を可能にするのは、有効フラグが立っているサウンドだけ
            while (index < tableSize)
            {
                if (soundTable [playIndexList [index]].enable)
                {
                    break;
                }

                ++index;
            }

            // 最終まで見たら先頭から再度見直す
            if (index == tableSize && isRepeat)
            {
                index = 0;
                while (index < nowIndex)
                {
                    if (soundTable[playIndexList[index]].enable)
                    {
                        break;
                    }

                    ++index;
                }
            }

            // 見つからなかった場合は、nowIndexを有効だった最後のものに合わせ、再生をStopして、そのまま終了する
            if (index >= tableSize)
            {
                // Without repeat, falls back to the last enabled position: in the same example,
                // idx 4 gives 3. With no enabled slot, nowIndex ends at -1.
                index = tableSize - 1;
                while (index >= 0)
                {
                    if (soundTable[playIndexList[index]].enable)
                    {
                        break;
                    }
                    --index;
                }

                nowIndex = index;
                if (isPlay)
                {
                    Stop();
                }
            }
            else
            {
                nowIndex = index;
                // 再生を開始したりはしない(一旦止まっている状態で、再生準備するだけ)
                if (soundTable != null)
                {
                    // Loading stops any playing sound, so the caller must call Play to start the
                    // new slot.
                    Load(soundTable[playIndexList[nowIndex]].file);
                    isEnable = soundTable [playIndexList [nowIndex]].enable;
                }
            }
        }

        // サウンドテーブルのソートを外して、指定の項目に設定する
        public void SetPlayNo(int no)
        {
            int i = 0;
            while (i < tableSize)
            {
                // Searches the current order, shuffled or not, for the position holding slot
                // number no.
                if (playIndexList [i] == no)
                {
                    SetPlayIndex(i);

                    // 見つかったので終了
                    break;
                }
                ++i;
            }

            if (i == tableSize)
            {
                // 見つからなかったので、先頭の項目に設定する
                SetPlayIndex(0);
            }
        }

        // 現在再生中の項目の番号を返す
        public int GetPlayNo()
        {
            if (playIndexList == null)
            {
                return 0;
            }
            // -1 means no enabled slot was found, and 0 is returned then, as for an empty table.
            if (nowIndex < 0 || nowIndex >= tableSize)
            {
                return 0;
            }
            // Slot number at the current position, as opposed to GetPlayIndex, which returns the
            // position.
            return playIndexList [nowIndex];
        }

        // 次のプレイインデックスをセットする
        public void NextPlayIndex()
        {
            // Past the last position, SetPlayIndex wraps to 0 with repeat and stays on the last
            // position without it.
            SetPlayIndex(nowIndex + 1);
        }

        // 逆順に再生を試す
        public void ReversePlayIndex()
        {
            int idx;
            int cnt = playIndexList.Length;

            idx = nowIndex - 1;

            // Walks backward from the previous position, wrapping to the end, for at most Length
            // steps. Example: Length 4, nowIndex 0, and only position 2 enabled: the walk tries 3
            // and then stops at 2.
            while (cnt > 0)
            {
                if (idx < 0)
                {
                    idx = playIndexList.Length - 1;
                }

                if (soundTable [playIndexList [idx]].enable)
                {
                    break;
                }

                --idx;
                --cnt;
            }

            // SetPlayIndex then validates the position it was given and loads that slot.
            SetPlayIndex(idx);
        }

        // SetPlayIndexで与えられた関数の戻り値を返す(表示用)
        public int GetPlayIndex()
        {
            return nowIndex;
        }


        // ループ設定
        public override void Loop(bool enable)
        {
            // Before the intro time has passed, the value is only stored; Update then applies it
            // once the intro has ended.
            if (soundID != 0 && this.isFinishLoopSetting)
            {
                AudioManager.Instance.Loop(soundID, enable);
            }

            isLoop = enable;
        }
    }
}
