/*
 * Turns a sound line of a novel script into a NovelCommandModel whose Action later drives the
 * SoundController. QueueCommand records the sound type and decides which channel keys the line
 * targets: all channels, the next voice channel, or a key list taken from param[1]. It then slices
 * the remaining words into this.param and dispatches to a registered subcommand such as vol, fade
 * or end, or to CommandLoad, which plays a file. soundType, keys and param are shared state set by
 * QueueCommand and read by the Command methods. Most keys are captured when the model is built,
 * while jump mode and skip status are read only when the action runs.
 */
using System;
using System.Collections.Generic;

using DalraDor.Controller;

namespace DalraDor.Module.DalraDor2 {
    // サウンド系コマンド共通
    public class NovelSoundCommand : NovelCommandTable<NovelSoundCommand> {
        /// <summary>
        /// Fetched once, when this object is created.
        /// </summary>
        private SoundController              soundController = SingletonClass<SoundController>.Instance;

        // サウンドコントローラータイプ
        protected SoundType                  soundType;

        // 再生キーリスト
        private   string[]                   keys;

        
        /// <summary>
        /// Looks the word up only in this class's NovelCommands table and leaves the match, or
        /// null, in commandDelegate for the following CallCommand.
        /// </summary>
        private bool TryGetSoundCommand(string command) {
            commandDelegate = null;

            return NovelCommands.TryGetValue(command, out commandDelegate);
        }

        /// <summary>
        /// vol and fade both map to CommandMotion, so either line is passed to the controller as a
        /// motion string.
        /// </summary>
        protected override void _Initialize () {
            base._Initialize();

            // コマンドの登録
            NovelCommands = new Dictionary<string, NovelCommandDelegate> {
                {"vol"     , CommandMotion         },
                {"pause"   , CommandPause          },
                {"replay"  , CommandReplay         },
                {"loop"    , CommandLoop           },
                {"noloop"  , CommandNoloop         },
                {"fade"    , CommandMotion         },
                {"end"     , CommandEnd            },
            };
        }
        
        // キーからを再生パラメータを作る
        private string GetSoundKeyParam (SoundType soundType, int index) {
            // index is a position in keys; an out-of-range index yields null instead of throwing.
            if (index < 0 || index >= keys.Length) {
                return null;
            }

            return GetSoundKeyParam(soundType, keys[index]);
        }

        private string GetSoundKeyParam (SoundType soundType, string key) {
            int index;

            // 数字じゃなければ無効
            if (!int.TryParse(key, out index)) {
                return null;
            }

            // 範囲外なら無効
            if (index < 0 || index >= soundType.MaxCount()) {
                return null;
            }

            if (key == null) {
                return $"{soundType.NameString()} ";
            }

            // サウンド番号がマイナスだとコマンドになるからダメよ
            string k = index >= 0 ? index.ToString() : null;
            return $"{soundType.NameString()} {k}";
        }

        // サウンドタイプと一致するkeyを取り出し
        private List<string> GetConvertKeyList() {
            // One entry per key, in order; invalid keys stay in the list as null entries.
            List<string> list = new List<string>();
            foreach (string key in keys) {
                list.Add(GetSoundKeyParam(soundType, key));
            }
            return list;
        }

        // コマンド付きのBGM
        public NovelCommandModel QueueCommand(SoundType soundType, string[] param) {
            NovelCommandModel model = null;
            // NovelCommand is refreshed from the player on every call, before any subcommand
            // builds its model.
            NovelCommand = cs2Player.novelCommand;

            // サウンドタイプ
            this.soundType = soundType;

            // パラメータがなければ全消し
            if (param.Length <= 1) {
                return CommandSoundAllClear();
            }

            int top;

            // If the second word is itself a command, it applies to all channels. keys becomes "0"
            // up to MaxCount()-1, and the command word stays at the front of the sliced
            // parameters.
            if (TryGetCommand(param[1])) {
                int count = soundType.MaxCount();

                keys = new string[count];
                for (int i = 0; i < count; i++) {
                    keys[i] = i.ToString();     // 0, 1 ,2,
                }

                top = 1;
            } else if (soundType == SoundType.Pcm && param.Length == 2) {
                // ボイスだけ省略可能にする
                keys    = new[]{cs2Data.nextPcmIndex.ToString()};
                top     = 1;
                
            } else {
                // Otherwise param[1] is a key list that NormalizeKey turns into keys, and the
                // payload starts at param[2].
                keys = NormalizeKey(param[1]).ToArray();

                // 制御キーワードのみならclear
                if (param.Length <= 2) {
                    return CommandSoundClear();
                }

                top = 2;
            }

            // this.param holds the words from top onward; four words with top 2 give a two-word
            // array.
            this.param = new string[param.Length - top];
            paramLength = this.param.Length;
            Array.Copy(param, top, this.param, 0, paramLength);

            // A command word at param[top] is called right away with the sliced parameters;
            // otherwise CommandSound checks again and falls back to loading a file.
            if (TryGetCommand(param[top])) {
                CallCommand(NovelCommand, this.param, out model);
                return model;
            }

            return CommandSound();
        }
        
        private NovelCommandModel CommandSoundAllClear() {
            NovelCommandModel model = CreateModel();

            // The type is copied into a local so the action uses the value from build time, not
            // whatever soundType holds when the action runs.
            SoundType t = soundType;
            model.Action = () => {
                soundController.CommandClearAll(t);
            };

            return model;
        }
        
        private NovelCommandModel CommandSoundClear() {
            NovelCommandModel model = CreateModel();

            // Keys are converted now, when the model is built.
            string[] k = GetConvertKeyList().ToArray();
            model.Action = () => {
                soundController.CommandClear(k);
            };

            return model;
        }

        private NovelCommandModel CommandSound () {
            NovelCommandModel model = null;

            // param[0] is checked first against the sound table, then against the general command
            // table; a word found in neither is taken as a file name.
            string command = param[0];
            if (TryGetSoundCommand(command)) {
                CallCommand(NovelCommand, param, out model);
                return model;
            }

            if (TryGetCommand(command)) {
                CallCommand(NovelCommand, param, out model);
                return model;
            }

            return CommandLoad();
        }
        
        public NovelCommandModel CommandMotion() {
            // With no parameters no model is made, and null is returned.
            if (paramLength < 1) {
                return null;
            }

            NovelCommandModel model = CreateModel();
            string[] k = GetConvertKeyList().ToArray();

            // The words are joined from param[0], so the command word is included: param
            // {"fade","0","500"} gives "fade 0 500" for each key.
            string motionParam = string.Join(" ", param, 0, paramLength);

            model.Action = () => {
                foreach (string key in k) {
                    soundController.CommandMotion(key, motionParam);
                }
            };

            return model;
        }

        public NovelCommandModel CommandLoad() {
            SoundType  t = soundType;
            // Only the first key is used; it is null when keys is empty or its first entry is
            // invalid.
            string     k = GetSoundKeyParam(soundType, 0);

            string fileName = param[0];

            NovelCommandModel model = CreateModel();
            model.Action = () => {
                // The first voice played clears all voice channels once and then resets
                // cs2Data.firstPcmPlay.
                if (t == SoundType.Pcm && cs2Data.firstPcmPlay) {
                    soundController.CommandClearAll(SoundType.Pcm);
                    cs2Data.firstPcmPlay = false;
                }

                bool hit  = false;
                bool loop = false;
                // BGM always plays, looped. SE plays only outside jump mode. Voice is recorded in
                // currentVoiceList outside jump mode but plays only when the player is not
                // skipping.
                switch (t) {
                    case SoundType.Bgm :
                        hit  = true;
                        loop = true;
                        break;
                    case SoundType.Se  : 
                        if (!NovelCommand.modeJump) hit = true;
                        break;
                    case SoundType.Pcm :    // skip中は止める
                        if (!NovelCommand.modeJump) {
                            if (!cs2Player.GetSkipStatus()) hit = true;
                            NovelCommand.IncludingVoice = true;
                            NovelCommand.currentVoiceList.Add(fileName);
                        }
                        break;
                }

                if (hit) {
                    soundController.CommandClear(k);

                    // In jump mode the file is preloaded but not played.
                    if (!NovelCommand.modeJump) {
                        soundController.CommandLoad(k, fileName, loop);
                        soundController.CommandPlay(k);
                    } else {
                        soundController.CommandPreLoad(k, fileName, loop);
                    }
                }

                // The tag is loaded and set even when nothing played, for example an SE in jump
                // mode.
                cs2Data.soundTag.LoadTag(k, fileName);
                soundController.SetTag(k, cs2Data.soundTag);
            };

            return model;
        }

        public NovelCommandModel CommandVol() {
            string key     = GetSoundKeyParam(soundType, 0);
            // The volume is scaled by 0.01, so a parameter of 80 becomes 0.8.
            int    volume  = GetIntParam(0, 100);

            NovelCommandModel model = CreateModel();
            model.Action = () => {
                soundController.CommandVol(key, volume * 0.01f);
            };

            return model;
        }

        /// <summary>
        /// pause and replay are registered but return null, so those lines produce no model.
        /// </summary>
        public NovelCommandModel CommandPause() {
            return null;
        }

        public NovelCommandModel CommandReplay() {
            return null;
        }

        public NovelCommandModel CommandLoop() {
            SoundType t = soundType;
            string k       = GetSoundKeyParam(soundType, 0);
            // param[0] holds the loop word itself, so the file name is param[1].
            string fileName = param[1];

            NovelCommandModel model = CreateModel();
            model.Action = () => {
                if (t == SoundType.Pcm && cs2Data.firstPcmPlay) {
                    soundController.CommandClearAll(SoundType.Pcm);
                    cs2Data.firstPcmPlay = false;
                }

                // Only voice is held back while skipping. BGM and SE are always cleared, then
                // either loaded and played or, in jump mode, preloaded.
                if (t != SoundType.Pcm || t == SoundType.Pcm && !cs2Player.GetSkipStatus()) {
                    soundController.CommandClear(k);

                    if (!NovelCommand.modeJump) {
                        soundController.CommandLoad(k, fileName, true);
                        soundController.CommandPlay(k);
                    } else {
                        soundController.CommandPreLoad(k, fileName, true);
                    }
                }

                cs2Data.soundTag.LoadTag(k, fileName);
                soundController.SetTag(k, cs2Data.soundTag);
            };

            return model;
        }

        public NovelCommandModel CommandNoloop() {
            SoundType t = soundType;
            string k       = GetSoundKeyParam(soundType, 0);
            // Same steps as CommandLoop, except the file is loaded without looping.
            string fileName = param[1];

            NovelCommandModel model = CreateModel();
            model.Action = () => {
                if (t == SoundType.Pcm && cs2Data.firstPcmPlay) {
                    soundController.CommandClearAll(SoundType.Pcm);
                    cs2Data.firstPcmPlay = false;
                }

                if (t != SoundType.Pcm || t == SoundType.Pcm && !cs2Player.GetSkipStatus()) {
                    soundController.CommandClear(k);

                    if (!NovelCommand.modeJump) {
                        soundController.CommandLoad(k, fileName, false);
                        soundController.CommandPlay(k);
                    } else {
                        soundController.CommandPreLoad(k, fileName, false);
                    }
                }

                cs2Data.soundTag.LoadTag(k, fileName);
                soundController.SetTag(k, cs2Data.soundTag);
            };

            return model;
        }

        public NovelCommandModel CommandEnd() {
            // Outside jump mode each key receives the whole end line as a motion, so any fade
            // parameters apply; in jump mode the keys are cleared at once. The jump check is made
            // when the action runs.
            string[] k = GetConvertKeyList().ToArray();

            string motionParam = string.Join(" ", param, 0, paramLength);

            NovelCommandModel model = CreateModel();
            model.Action = () => {
                foreach (string key in k) {
                    if (!NovelCommand.modeJump) {
                        soundController.CommandMotion(key, motionParam);
                    } else {
                        soundController.CommandClear(key);
                    }
                }
            };

            return model;
        }
    }
}
