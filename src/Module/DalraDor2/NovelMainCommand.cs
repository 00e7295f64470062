/*
 * Maps script command words to handler methods and turns each script line into a NovelCommandModel
 * whose Action holds the deferred work. Each handler reads its arguments from the current line
 * through param, GetStringParam, GetIntParam and GetTimeParam when it is called. The changes to
 * cs2Data, the variable singletons and the flow manager go inside model.Action, so they happen
 * only when that action runs. WaitStatus and ExitStatus on the model say whether to break, wait
 * for a sound, particle, key or effect, change mode or leave the scene. Graphic and sound commands
 * are passed whole to the queues on cs2Data, many handlers return null, and several actions check
 * modeJump or the skip status to avoid visible work while jumping or skipping.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DalraDor;
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Module.Setting;
using DalraDor.Text;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
    public class NovelMainCommand : NovelCommandTable<NovelMainCommand>
    {
        /// <summary>
        /// Builds the word-to-handler table. base._Initialize runs first and the table is assigned
        /// after it, so this dictionary is the one left in NovelCommands. It has no custom
        /// comparer, so keys are case-sensitive and must match the script words exactly. The
        /// collection initializer calls Add, so a repeated key would throw ArgumentException when
        /// the table is built.
        /// </summary>
        protected override void _Initialize()
        {
            base._Initialize();
            NovelCommands = new Dictionary<string, NovelCommandDelegate>()
            {
                {"debug_on", CommandDebug_on},
                {"debug_off", CommandDebug_off},
                {"next", CommandNext},
                {"frameoff", CommandFrameoff},
                {"frameon", CommandFrameon},
                {"keyskip", CommandKeyskip},
                {"wait", CommandWait},
                {"bg", CommandBg},
                {"cg", CommandCg},
                {"eg", CommandEg},
                {"fg", CommandFg},
                {"fw", CommandFw},
                {"pl", CommandPl},
                {"md", CommandMd},
                {"mpl", CommandMpl},
                {"fmpl", CommandFmpl},
                {"bgm", CommandBgm},
                {"se", CommandSe},
                {"pcm", CommandPcm},
                {"cam", CommandCam},
                {"draw", CommandDraw},
                {"drawdef", CommandDrawdef},
                {"wipe", CommandWipe},
                {"wipe2", CommandWipe2},
                {"wipe3", CommandWipe3},
                {"wipedef", CommandWipedef},
                {"raster", CommandRaster},
                {"particle", CommandParticle},
                {"select", CommandSelect},
                {"name", CommandName},
                {"str", CommandStr},
                {"strcmp", CommandStrcmp},
                {"auto", CommandAuto},
                {"title", CommandTitle},
                {"place", CommandPlace},
                {"eyecatch", CommandEyecatch},
                {"date", CommandDate},
                {"movie", CommandMovie},
                {"ptsel", CommandPtsel},
                {"end_of_kaisou", CommandEnd_of_kaisou},
                {"cgreg", CommandCgreg},
                {"end", CommandEnd},
                {"mapsel", CommandMapsel},
                {"particle2", CommandParticle2},
                {"autocap", CommandAutocap},
                {"staffroll", CommandStaffroll},
                {"bench", CommandBench},
                {"time", CommandTime},
                {"event", CommandEvent},
                {"scene", CommandScene},
                {"fes", CommandFes},
                {"fesjs", CommandFesjs},
                {"baseimg", CommandBaseimg},
                {"cgflag", CommandCgflag},
                {"select2", CommandSelect2},
                {"saveload", CommandSaveload},
                {"blur", CommandBlur},
                {"mosaic", CommandMosaic},
                {"rdraw", CommandRdraw},
                {"rwipe", CommandRwipe},
                {"rwipe2", CommandRwipe2},
                {"get", CommandGet},
                {"view3d", CommandView3d},
                {"pg", CommandPg},
                {"cm", CommandCm},
                {"lt", CommandLt},
                {"mt", CommandMt},
                {"texture", CommandTexture},
                {"max", CommandMax},
                {"min", CommandMin},
                {"fog", CommandFog},
                {"view", CommandView},
                {"tonetbl", CommandTonetbl},
                {"rand", CommandRand},
                {"initialize_header", CommandInitialize_header},
                {"fess", CommandFess},
                {"mesdraw", CommandMesdraw},
                {"autoface", CommandAutoface},
                {"autosave", CommandAutosave},
                {"fex", CommandFex},
                {"getfbit", CommandGetfbit},
                {"setfbit", CommandSetfbit},
                {"clearfbit", CommandClearfbit},
                {"select2cp", CommandSelect2cp},
                {"view3dscale", CommandView3dscale},
                {"strn", CommandStrn},
                {"cache", CommandCache},
                {"jumpstop", CommandJumpstop},
                {"fselect", CommandFselect},
                {"particle3", CommandParticle3},
                {"novel", CommandNovel},
                {"undo", CommandUndo},
                {"sysbtn", CommandSysbtn},
                {"week", CommandWeek},
                {"thumbnail", CommandThumbnail},
                {"skipstop", CommandSkipstop},
                {"autostop", CommandAutostop},
                {"forcemesdel", CommandForcemesdel},
                {"voiceoff", CommandVoiceoff},
                {"rwmos", CommandRwmos},
                {"rfmos", CommandRfmos},
                {"wbreak", CommandWbreak},
                {"call", CommandCall},
                {"return", CommandReturn},
                {"dic_reg", CommandDic_reg},
                {"auto_next", CommandAuto_next},
                {"log_clear", CommandLog_clear},
                {"dic_reset_apend", CommandDic_reset_apend},
                {"dbgstr", CommandDbgstr},
                {"debug", CommandDebug},
                {"fesds", CommandFesds},
                {"callmestag", CommandCallmestag},
                {"dic_check_update", CommandDic_check_update},
                {"js_call", CommandJs_call},
                {"js", CommandJs},
                {"jsjs", CommandJsjs},
                {"bs_clear", CommandBs_clear},
                {"rpflip", CommandRpflip},
                {"rcflip", CommandRcflip},
                {"drama", CommandDrama},
                {"scenetitle", CommandScenetitle},
                {"steam", CommandSteam},
                {"cancellabel", CommandCancellabel},
                {"emoinfo_getinfo", CommandEmoinfo_getinfo},
                {"emoinfo_getoffset", CommandEmoinfo_getoffset},
                {"rs", CommandRs},
            };
        }

        #region グラフィック系

        /// <summary>
        /// Graphic commands do no parsing here. The whole param array goes to
        /// graphicCommand.QueueCommand with the layer type, and the model it returns becomes this
        /// command's model. cg, eg, fg, fw, pl and cam below work the same way.
        /// </summary>
        public NovelCommandModel CommandBg()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Bg, param);
        }

        public NovelCommandModel CommandCg()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Cg, param);
        }

        public NovelCommandModel CommandEg()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Eg, param);
        }

        public NovelCommandModel CommandFg()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Fg, param);
        }

        public NovelCommandModel CommandFw()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Fw, param);
        }

        public NovelCommandModel CommandPl()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Pl, param);
        }

        #endregion

        #region システム系

        /// <summary>
        /// DebugFlag changes only when the action runs, not when the line is read. debug_off below
        /// does the same with false.
        /// </summary>
        public NovelCommandModel CommandDebug_on()
        {
            NovelCommandModel model = CreateModel();
            model.Action = () =>
            {
                this.cs2Data.DebugFlag = true;
            };
            return model;
        }

        public NovelCommandModel CommandDebug_off()
        {
            NovelCommandModel model = CreateModel();
            model.Action = () =>
            {
                this.cs2Data.DebugFlag = false;
            };
            return model;
        }

        public NovelCommandModel CommandIf()
        {
            return null;
        }

        /// <summary>
        /// Ends the current scene. With a scene name in argument 1, the model breaks and its action
        /// loads that scene. Without a name, the model itself asks for a mode change and exits with
        /// NothingScene, and no action is attached.
        /// </summary>
        public NovelCommandModel CommandNext()
        {
            string loadSceneName;
            NovelCommandModel model = CreateModel();
            // GetStringParam returns the null default when argument 1 is missing, which selects
            // the no-name branch.
            if ((loadSceneName = GetStringParam(1, null)) != null)
            {
                model.WaitStatus.Set(WaitStatus.StatusType.Break, 0f);
                // The action captures model, so a successful load sets that same model's wait to
                // Break again. On failure the NothingScene exit and the mode change go on
                // PlayingModel instead, and GlobalMode is also set to Wait.
                model.Action = () =>
                {
                    // IncrementReadInformation is called before LoadScene, so read information is
                    // updated even when the load fails.
                    this.NovelCommand.IncrementReadInformation();
                    if (this.NovelCommand.LoadScene(loadSceneName))
                    {
                        model.WaitStatus.Set(WaitStatus.StatusType.Break, 0f);
                    }
                    else
                    {
                        PlayingModel.ExitStatus.Set(ExitStatus.StatusType.NothingScene);
                        PlayingModel.WaitStatus.Set(WaitStatus.StatusType.ModeChange, 0f);
                        cs2Data.GlobalMode.Set(GlobalMode.StatusType.Wait);
                    }
                };
            }
            else
            {
                model.WaitStatus.Set(WaitStatus.StatusType.ModeChange, 0f);
                model.ExitStatus.Set(ExitStatus.StatusType.NothingScene);
            }
            return model;
        }

        /// <summary>
        /// Hides the message window. With "fade" in argument 1, the hide goes through the FrameOff
        /// flow and the model waits for a mode change. Any other word, or none, hides the window at
        /// once. Argument 2 is the fade length, default 30, and it is read in both cases.
        /// </summary>
        public NovelCommandModel CommandFrameoff()
        {
            float messageWindowFadeTime;
            NovelCommandModel model = CreateModel();
            GetTimeParam(2, out messageWindowFadeTime, 30f);
            if (GetStringParam(1, null) == "fade")
            {
                model.Action = () =>
                {
                    // In jump mode only PreShow(false) is called, so no fade flow is pushed while
                    // jumping.
                    if (this.NovelCommand.modeJump)
                    {
                        cs2Data.messageWindow.PreShow(false);
                    }
                    else
                    {
                        // The fade time is argument 2 divided by 60, so the default 30 gives 0.5
                        // and 90 gives 1.5.
                        cs2Data.timeFadeWindow = 1f * messageWindowFadeTime / 60f;
                        cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.FrameOff);
                    }
                };
                // Only the fade case sets a wait. The plain case below attaches an action and sets
                // no wait at all.
                model.WaitStatus.Set(WaitStatus.StatusType.ModeChange, 0f);
            }
            else
            {
                model.Action = () =>
                {
                    if (this.NovelCommand.modeJump)
                    {
                        cs2Data.messageWindow.PreShow(false);
                    }
                    else
                    {
                        cs2Data.messageWindow.Show(false);
                    }
                };
            }
            return model;
        }

        /// <summary>
        /// Works like frameoff, with the same arguments and the same jump handling, but it shows
        /// the window through PreShow(true), Show(true) or the FrameOn flow.
        /// </summary>
        public NovelCommandModel CommandFrameon()
        {
            float messageWindowFadeTime;
            NovelCommandModel model = CreateModel();
            GetTimeParam(2, out messageWindowFadeTime, 30f);
            if (GetStringParam(1, null) == "fade")
            {
                model.Action = () =>
                {
                    if (this.NovelCommand.modeJump)
                    {
                        cs2Data.messageWindow.PreShow(true);
                    }
                    else
                    {
                        cs2Data.timeFadeWindow = 1f * messageWindowFadeTime / 60f;
                        cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.FrameOn);
                    }
                };
                model.WaitStatus.Set(WaitStatus.StatusType.ModeChange, 0f);
            }
            else
            {
                model.Action = () =>
                {
                    if (this.NovelCommand.modeJump)
                    {
                        cs2Data.messageWindow.PreShow(true);
                    }
                    else
                    {
                        cs2Data.messageWindow.Show(true);
                    }
                };
            }
            return model;
        }

        /// <summary>
        /// Sets how key skipping behaves. "off" gives Off, "ctrl" gives Control, and any other word
        /// or no argument gives On. The word is matched inside the action, so KeySkip changes only
        /// when the action runs.
        /// </summary>
        public NovelCommandModel CommandKeyskip()
        {
            NovelCommandModel model = CreateModel();
            string skipParam = GetStringParam(1, null);
            model.Action = () =>
            {
                if (skipParam != null)
                {
                    switch (skipParam)
                    {
                        case "off":
                            cs2Data.KeySkip = KeySkipStatus.Off;
                            // Each case returns from the lambda, so the assignment after the
                            // switch applies only to unmatched words.
                            return;
                        case "ctrl":
                            cs2Data.KeySkip = KeySkipStatus.Control;
                            return;
                    }
                    cs2Data.KeySkip = KeySkipStatus.On;
                }
                else
                {
                    cs2Data.KeySkip = KeySkipStatus.On;
                }
            };
            return model;
        }

        /// <summary>
        /// Builds a wait. With no argument, the model waits for Effect. A known keyword in argument
        /// 1 picks a wait kind and returns early. Any other word falls out of the switch, and
        /// argument 1 is then read as a time, default -1, for a timed wait.
        /// </summary>
        public NovelCommandModel CommandWait()
        {
            float time;
            NovelCommandModel model = CreateModel();
            string s_param = GetStringParam(1, null);
            if (s_param != null)
            {
                switch (s_param)
                {
                    case "pt":
                        // Argument 2 is the particle wait time, -1 when missing.
                        GetTimeParam(2, out time, -1f);
                        model.WaitStatus.Set(WaitStatus.StatusType.Particle, time);
                        return model;

                    case "se":
                        {
                            // The sound index, -1 when missing, is passed to the wait in string
                            // form, so "wait se 3" stores "3".
                            int idx = GetIntParam(2, -1);
                            model.WaitStatus.Set(WaitStatus.StatusType.Se, 0f);
                            model.WaitStatus.SetParam(new string[] { idx.ToString() });
                            return model;
                        }
                    case "pcm":
                        {
                            int idx = GetIntParam(2, -1);
                            model.WaitStatus.Set(WaitStatus.StatusType.Pcm, 0f);
                            model.WaitStatus.SetParam(new string[] { idx.ToString() });
                            return model;
                        }
                    case "key":
                        model.WaitStatus.Set(WaitStatus.StatusType.Key, 0f);
                        // The action is empty, so the model carries only the key wait.
                        model.Action = (() =>
                          {
                          });
                        return model;

                    case "anm3d":
                        model.WaitStatus.Set(WaitStatus.StatusType.Animation3D, 0f);
                        return model;

                    case "video":
                        GetIntParam(2, 0);
                        model.WaitStatus.Set(WaitStatus.StatusType.Video, 0f);
                        return model;

                    case "mpl":
                        {
                            // MplPre is set only when the plane is 0 or more. With a missing or
                            // negative argument, only the action below is attached.
                            int plne = GetIntParam(2, -1);
                            if (0 <= plne)
                            {
                                model.WaitStatus.Set(WaitStatus.StatusType.MplPre, 0f);
                            }
                            model.Action = () =>
                            {
                                // While jumping or returning from the log, the action clears the
                                // playing model's wait, so the mpl wait does not hold playback in
                                // those modes.
                                if (cs2Data.GlobalMode.CheckStatus(GlobalMode.StatusType.Jump, GlobalMode.StatusType.LogReturn))
                                {
                                    PlayingModel.WaitStatus.Clear();
                                }
                            };
                            return model;
                        }
                    case "tag":
                        {
                            // For a tag wait, argument 2 names the tag and argument 3 is a time
                            // with default 120.
                            string waitPcmTagName = GetStringParam(2, null);
                            GetTimeParam(3, out time, 120f);
                            model.WaitStatus.Set(WaitStatus.StatusType.TagTick, 0f);
                            model.Action = () =>
                            {
                                if (cs2Data.GlobalMode.CheckStatus(GlobalMode.StatusType.Jump, GlobalMode.StatusType.LogReturn))
                                {
                                    PlayingModel.WaitStatus.Clear();
                                }
                                else
                                {
                                    cs2Data.waitPcmTagName = waitPcmTagName;
                                    // The time is divided by 60, so the default 120 becomes 2.
                                    // When a tag name is given and soundTag exists, FindTag
                                    // replaces this value, with the divided time passed as its
                                    // second argument.
                                    cs2Data.waitPcmTagTime = time / 60f;
                                    if (!string.IsNullOrEmpty(waitPcmTagName) && cs2Data.soundTag != null)
                                    {
                                        cs2Data.waitPcmTagTime = cs2Data.soundTag.FindTag(cs2Data.waitPcmTagName, cs2Data.waitPcmTagTime);
                                    }
                                }
                            };
                            return model;
                        }
                }
            }
            else
            {
                model.WaitStatus.Set(WaitStatus.StatusType.Effect, 0f);
                return model;
            }
            // Only a word that matched no case reaches this line. GetTimeParam then reads argument
            // 1 again as a time, default -1.
            GetTimeParam(1, out time, -1f);
            model.WaitStatus.SetTime(time);
            return model;
        }

        #endregion

        #region サウンド制御系

        /// <summary>
        /// md, mpl and fmpl return null and build no model.
        /// </summary>
        public NovelCommandModel CommandMd() { return null; }

        public NovelCommandModel CommandMpl() { return null; }

        public NovelCommandModel CommandFmpl() { return null; }

        /// <summary>
        /// Sound commands pass the whole param array to soundCommand.QueueCommand with the sound
        /// type, as the graphic commands do.
        /// </summary>
        public NovelCommandModel CommandBgm()
        {
            return cs2Data.soundCommand.QueueCommand(SoundType.Bgm, param);
        }

        public NovelCommandModel CommandSe()
        {
            return cs2Data.soundCommand.QueueCommand(SoundType.Se, param);
        }

        public NovelCommandModel CommandPcm()
        {
            return cs2Data.soundCommand.QueueCommand(SoundType.Pcm, param);
        }

        #endregion

        #region 描画制御系

        public NovelCommandModel CommandCam()
        {
            return cs2Data.graphicCommand.QueueCommand(GraphicType.Cam, param);
        }

        /// <summary>
        /// Starts a screen redraw motion. Argument 1 is the length, defaulting to nDrawDefTime as
        /// it stands when this line is built. The near value is fixed at 45000 here, while rdraw
        /// reads it from argument 2.
        /// </summary>
        public NovelCommandModel CommandDraw()
        {
            NovelCommandModel model = CreateModel();
            int frame = GetIntParam(1, cs2Data.nDrawDefTime);
            float near = 45000f;

            model.Action = () =>
            {
                // Under skip the action does nothing, so no motion is created while skipping.
                if (!cs2Player.GetSkipStatus())
                {
                    // The motion is created in slot 0. If the create fails or returns another
                    // motion class, the result is null and nothing starts.
                    GlobalMotionRdraw pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RDRAW, 0) as GlobalMotionRdraw;
                    if (pMotion != null)
                    {
                        pMotion.Start(frame, near);
                    }
                }
            };
            return model;
        }

        /// <summary>
        /// Sets the default time and plane for later drawing commands, and missing arguments give
        /// 0. The values are stored only when the action runs. draw, rdraw, rwipe, rwmos and rfmos
        /// read nDrawDefTime when their own lines are built.
        /// </summary>
        public NovelCommandModel CommandDrawdef()
        {
            NovelCommandModel model = CreateModel();
            int drawDefTime = GetIntParam(1, 0);
            int drawDefPlane = GetIntParam(2, 0);

            model.Action = () =>
            {
                cs2Data.nDrawDefTime = drawDefTime;
                cs2Data.nDrawDefPlane = drawDefPlane;
            };
            return model;
        }

        public NovelCommandModel CommandWipe()
        {
            return null;
        }

        public NovelCommandModel CommandWipe2()
        {
            return null;
        }

        public NovelCommandModel CommandWipe3()
        {
            return null;
        }

        /// <summary>
        /// Works like drawdef for nWipeDefTime and nWipeDefPlane, and missing arguments give 0.
        /// </summary>
        public NovelCommandModel CommandWipedef()
        {
            NovelCommandModel model = CreateModel();
            int wipeDefTime = GetIntParam(1, 0);
            int wipeDefPlane = GetIntParam(2, 0);
            model.Action = () =>
            {
                cs2Data.nWipeDefTime = wipeDefTime;
                cs2Data.nWipeDefPlane = wipeDefPlane;
            };
            return model;
        }

        public NovelCommandModel CommandRaster()
        { 
            return null;
        }

        public NovelCommandModel CommandParticle()
        {
            return null;
        }

        #endregion

        #region 選択肢系

        public NovelCommandModel CommandSelect()
        {
            return null;
        }

        #endregion

        #region 変数制御系

        public NovelCommandModel CommandName()
        {
            return null;
        }

        /// <summary>
        /// When the action runs, string variable no (argument 1, default 0) is set to argument 2. A
        /// missing argument 2 passes null to SetVariable.
        /// </summary>
        public NovelCommandModel CommandStr()
        {
            NovelCommandModel model = CreateModel();
            int no = GetIntParam(1, 0);
            string str = GetStringParam(2, null);
            model.Action = () =>
            {
                SingletonClass<GlobalData>.Instance.stringVariable.SetVariable(no, str);
            };
            return model;
        }

        /// <summary>
        /// Compares two strings and stores the result in an int variable. Argument 1 is the target
        /// index, and -1 or a missing argument returns null. Arguments 2 and 3 are kept raw and
        /// resolved by GetStringParam(string) only when the action runs, so variable references use
        /// their values at that time.
        /// </summary>
        public NovelCommandModel CommandStrcmp()
        {
            string s_str1;
            string s_str2;
            int no = GetIntParam(1, -1);
            if (no != -1)
            {
                s_str1 = param[2];
                GetStringParam(2, null);
                s_str2 = param[3];
                GetStringParam(3, null);
                NovelCommandModel model = CreateModel();
                model.Action = () =>
                {
                    string str1 = GetStringParam(s_str1);
                    string str2 = GetStringParam(s_str2);
                    // string.Compare is culture-sensitive and gives a negative, zero or positive
                    // number. For example, "abc" against "abd" stores a negative value, and equal
                    // strings store 0.
                    int rst = string.Compare(str1, str2);
                    SingletonClass<VariableData>.Instance.Data.IntVariable[no] = rst;
                };
                return model;
            }
            return null;
        }

        #endregion

        #region シーン制御系

        public NovelCommandModel CommandAuto()
        {
            return null;
        }

        /// <summary>
        /// Returns to the title. The model breaks, then the action pushes the Sleep flow and quits
        /// the player, in that order.
        /// </summary>
        public NovelCommandModel CommandTitle()
        {
            NovelCommandModel model = CreateModel();
            model.WaitStatus.Set(WaitStatus.StatusType.Break, 0f);
            model.Action = () =>
            {
                cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.Sleep);
                cs2Player.Quit();
            };
            return model;
        }

        public NovelCommandModel CommandPlace()
        {
            return null;
        }

        public NovelCommandModel CommandEyecatch()
        {
            return null;
        }

        public NovelCommandModel CommandDate()
        {
            return null;
        }

        /// <summary>
        /// Plays a movie through the Movie flow. Argument 1 is the file and argument 2 the cancel
        /// flag, default 1. Both are stored on cs2Data before the flow is pushed, and in jump mode
        /// the action does nothing.
        /// </summary>
        public NovelCommandModel CommandMovie()
        {
            string movieFile = GetStringParam(1, null);
            int cancelFlag = GetIntParam(2, 1);
            NovelCommandModel model = CreateModel();
            model.Action = () =>
            {
                if (!NovelCommand.modeJump)
                {
                    cs2Data.playMovieFileName = movieFile;
                    cs2Data.playMovieCancelFlag = cancelFlag;
                    cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.Movie);
                }
            };
            return model;
        }

        public NovelCommandModel CommandPtsel()
        {
            return null;
        }

        /// <summary>
        /// During kaisou play, the action pushes Sleep and quits like title. Otherwise it only sets
        /// a flag, and only when argument 1 is given.
        /// </summary>
        public NovelCommandModel CommandEnd_of_kaisou()
        {
            NovelCommandModel model = CreateModel();
            // The base offset is read from ConfigData when the line is built. With a base of 1000
            // and argument 1 of 5, int variable 1005 is set to 1.
            int start = SingletonClass<ConfigData>.Instance.systemSetting.flagSceneMode;
            int no = GetIntParam(1, -1);
            model.Action = () =>
            {
                if (!cs2Data.playModeKaisou)
                {
                    if (no != -1)
                    {
                        SingletonClass<VariableData>.Instance.Data.IntVariable[no + start] = 1;
                    }
                    return;
                }
                cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.Sleep);
                cs2Player.Quit();
            };
            return model;
        }

        /// <summary>
        /// Registers a file name in imageRegistTable when the action runs. cgflag below does the
        /// same for a tag through RegistTag.
        /// </summary>
        public NovelCommandModel CommandCgreg()
        {
            NovelCommandModel model = CreateModel();
            string file = GetStringParam(1);
            model.Action = () =>
            {
                cs2Data.imageRegistTable.RegistFile(file);
            };
            return model;
        }

        public NovelCommandModel CommandEnd()
        {
            return null;
        }

        public NovelCommandModel CommandMapsel()
        {
            return null;
        }

        public NovelCommandModel CommandParticle2()
        {
            return null;
        }

        public NovelCommandModel CommandAutocap()
        {
            return null;
        }

        public NovelCommandModel CommandStaffroll()
        {
            return null;
        }

        public NovelCommandModel CommandBench()
        {
            return null;
        }

        public NovelCommandModel CommandTime()
        {
            return null;
        }

        public NovelCommandModel CommandEvent()
        {
            return null;
        }

        public NovelCommandModel CommandScene()
        {
            return null;
        }

        /// <summary>
        /// Starts an FE script named by argument 1. Arguments from index 2 on are copied raw into
        /// 16 slots. The model breaks, and the action resolves each slot to an int, stores the name
        /// in playFesFileName and pushes the FeScript flow.
        /// </summary>
        public NovelCommandModel CommandFes()
        {
            NovelCommandModel model = CreateModel();
            string fesScript = GetStringParam(1);
            string[] prmstr = new string[16];
            // Copies param[2] through param[paramLength - 1], so slots past the last argument stay
            // null.
            for (int i = 0; i < paramLength - 2; i++)
            {
                prmstr[i] = param[2 + i];
            }
            model.WaitStatus.Set(WaitStatus.StatusType.Break, 0f);
            model.Action = () =>
            {
                // Values are resolved when the action runs, so variable references read their
                // current values. A null slot gives 0, and GetParamInt is given 0 as its default.
                int[] prm = new int[16];
                for (int i = 0; i < 16; i++)
                {
                    if (prmstr[i] != null)
                    {
                        prm[i] = SingletonClass<VariableData>.Instance.GetParamInt(0, prmstr[i]);
                    }
                    else
                    {
                        prm[i] = 0;
                    }
                }
                cs2Data.playFesFileName = fesScript;
                // PushFlow returns the new flow. The 16 ints are handed over only when it is a
                // Cs2FlowFeScript, and only after the flow has been pushed.
                Cs2FlowFeScript script = cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.FeScript) as Cs2FlowFeScript;
                if (script != null)
                {
                    script.SetInitParam(prm);
                }
            };
            return model;
        }

        /// <summary>
        /// The jump check happens when the line is built, so no model is made for fesjs while
        /// jumping. Otherwise it is exactly fes.
        /// </summary>
        public NovelCommandModel CommandFesjs()
        {
            if (NovelCommand.modeJump)
            {
                return null;
            }
            return CommandFes();
        }

        /// <summary>
        /// Only the count of arguments matters. Any argument creates the base image, so even
        /// "baseimg 0" creates it, and no argument destroys it.
        /// </summary>
        public NovelCommandModel CommandBaseimg()
        {
            NovelCommandModel model = CreateModel();
            bool on = false;
            if (paramLength >= 2)
            {
                on = true;
            }
            model.Action = () =>
            {
                if (on)
                {
                    SingletonClass<GlobalData>.Instance.baseImage.Create();
                    return;
                }
                SingletonClass<GlobalData>.Instance.baseImage.Destroy();
            };
            return model;
        }

        public NovelCommandModel CommandCgflag()
        {
            NovelCommandModel model = CreateModel();
            string tag = GetStringParam(1, null);
            model.Action = () =>
            {
                cs2Data.imageRegistTable.RegistTag(tag);
            };
            return model;
        }

        public NovelCommandModel CommandSelect2()
        {
            return null;
        }

        public NovelCommandModel CommandSaveload()
        {
            return null;
        }

        public NovelCommandModel CommandBlur()
        {
            return null;
        }

        public NovelCommandModel CommandMosaic()
        {
            return null;
        }

        /// <summary>
        /// Works like draw, but argument 2 sets the near value, default 45000, widened from int to
        /// float.
        /// </summary>
        public NovelCommandModel CommandRdraw()
        {
            NovelCommandModel model = CreateModel();
            int frame = GetIntParam(1, cs2Data.nDrawDefTime);
            float near = GetIntParam(2, 45000);

            model.Action = () =>
            {
                if (!cs2Player.GetSkipStatus())
                {
                    GlobalMotionRdraw pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RDRAW, 0) as GlobalMotionRdraw;
                    if (pMotion != null)
                    {
                        pMotion.Start(frame, near);
                    }
                }
            };
            return model;
        }

        /// <summary>
        /// Starts a wipe motion with a mask. Argument 1 is the mask name, default empty. Argument 2
        /// is the length, default nDrawDefTime. Argument 3 is the near value, default 45000. Like
        /// draw, it does nothing under skip and uses slot 0.
        /// </summary>
        public NovelCommandModel CommandRwipe()
        {
            NovelCommandModel model = CreateModel();
            string mask = GetStringParam(1, "");
            int frame = GetIntParam(2, cs2Data.nDrawDefTime);
            float near = GetIntParam(3, 45000);

            model.Action = () =>
            {
                if (!cs2Player.GetSkipStatus())
                {
                    GlobalMotionRwipe pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RWIPE, 0) as GlobalMotionRwipe;
                    if (pMotion != null)
                    {
                        pMotion.Start(frame, near, mask);
                    }
                }
            };
            return model;
        }

        public NovelCommandModel CommandRwipe2()
        {
            // rwipe2 reads its arguments and builds its model exactly as rwipe does.
            return CommandRwipe();
        }

        public NovelCommandModel CommandGet()
        {
            return null;
        }

        public NovelCommandModel CommandView3d()
        {
            return null;
        }

        public NovelCommandModel CommandPg()
        {
            return null;
        }

        public NovelCommandModel CommandCm()
        {
            return null;
        }

        public NovelCommandModel CommandLt()
        {
            return null;
        }

        public NovelCommandModel CommandMt()
        {
            return null;
        }

        public NovelCommandModel CommandTexture()
        {
            return null;
        }

        public NovelCommandModel CommandMax()
        {
            return null;
        }

        public NovelCommandModel CommandMin()
        {
            return null;
        }

        public NovelCommandModel CommandFog()
        {
            return null;
        }

        /// <summary>
        /// Selects a message window set. Argument 1, default 1, allows the window change when
        /// nonzero. Argument 2 names the set, default "default". The set name is always stored, but
        /// ChangeWindow runs only outside jump mode and when argument 1 is nonzero.
        /// </summary>
        public NovelCommandModel CommandView()
        {
            NovelCommandModel model = CreateModel();
            bool fadeoff = GetIntParam(1, 1) != 0;
            string setname = GetStringParam(2, "default");
            model.Action = () =>
            {
                cs2Data.wndInfo.SetCurrentSetName(setname);
                if (!NovelCommand.modeJump && fadeoff)
                {
                    cs2Data.messageWindow.ChangeWindow(cs2Player.GetCurrentMode(cs2Data));
                }

            };
            return model;
        }

        /// <summary>
        /// Turns the tone table on or off. Argument 1 is matched against "on" and "off" without
        /// regard to case. Anything else is read as a number: 0 means off, and any other value
        /// means on, including a missing argument through the default 1.
        /// </summary>
        public NovelCommandModel CommandTonetbl()
        {
            NovelCommandModel model = CreateModel();
            bool tonetblFlag = true;
            // The empty-string default keeps ToLower from being called on null.
            string s_flag = GetStringParam(1, "").ToLower();
            if (s_flag == "on")
            {
                tonetblFlag = true;
            }
            else
            {
                if (s_flag == "off")
                {
                    tonetblFlag = false;
                }
                else
                {
                    int i_flag = GetIntParam(1, 1);
                    tonetblFlag = i_flag == 0 ? false : true;
                }
            }
            model.Action = () =>
            {
                cs2Data.enableToneTable = tonetblFlag;
            };
            return model;
        }

        public NovelCommandModel CommandRand()
        {
            return null;
        }

        /// <summary>
        /// Records a route start point. The current label block name is split on NameSeparator, and
        /// nothing happens with fewer than two parts. Otherwise part 0 is the label and part 1 the
        /// rewind point, which must be a decimal integer or int.Parse throws. For parts "A" and
        /// "12", AddInitInfo gets "A", 12, the global ints and the exported string variables.
        /// </summary>
        public NovelCommandModel CommandInitialize_header()
        {
            NovelCommandModel model = CreateModel();
            model.Action = () =>
            {
                string[] labelName = cs2Player.GetLabelBlocks().CurrentBlockName.Split(Script.LabelBlocks.NameSeparator);
                if (labelName.Length >= 2)
                {
                    int rewindPoint = int.Parse(labelName[1]);
                    // The first LocalVariableCount ints are copied into a new list now, so later
                    // changes to the global variable set do not alter this snapshot.
                    List<int> intVar = new List<int>();
                    VariableSet globalVariable = SingletonClass<GlobalData>.Instance.globalVariableSet;
                    for (int i = 0; i < SaveManagerCS2.LocalVariableCount; i++)
                    {
                        intVar.Add(globalVariable.intVariable[i]);
                    }
                    Dictionary<int, string> strVar = SingletonClass<StringVariable>.Instance.Export();
                    cs2Data.routePathInfo.AddInitInfo(labelName[0], rewindPoint, intVar, strVar);
                }
            };
            return model;
        }

        public NovelCommandModel CommandFess()
        {
            return null;
        }

        public NovelCommandModel CommandMesdraw()
        {
            return null;
        }

        /// <summary>
        /// Parses argument 1 the same way as tonetbl and stores the result in autoFace.
        /// </summary>
        public NovelCommandModel CommandAutoface()
        {
            NovelCommandModel model = CreateModel();
            bool faceFlag = true;
            string s_flag = GetStringParam(1, "").ToLower();
            if (s_flag == "on")
            {
                faceFlag = true;
            }
            else
            {
                if (s_flag == "off")
                {
                    faceFlag = false;
                }
                else
                {
                    int i_flag = GetIntParam(1, 1);
                    faceFlag = i_flag == 0 ? false : true;
                }
            }
            model.Action = () =>
            {
                cs2Data.autoFace = faceFlag;
            };
            return model;
        }

        public NovelCommandModel CommandAutosave()
        {
            return null;
        }

        public NovelCommandModel CommandFex()
        {
            return null;
        }

        public NovelCommandModel CommandGetfbit()
        {
            return null;
        }

        public NovelCommandModel CommandSetfbit()
        {
            return null;
        }

        public NovelCommandModel CommandClearfbit()
        {
            return null;
        }

        public NovelCommandModel CommandSelect2cp()
        {
            return null;
        }

        public NovelCommandModel CommandView3dscale()
        {
            return null;
        }

        public NovelCommandModel CommandStrn()
        {
            return null;
        }

        public NovelCommandModel CommandCache()
        {
            return null;
        }

        public NovelCommandModel CommandJumpstop()
        {
            return null;
        }

        /// <summary>
        /// Opens a choice screen. The script name comes from argument 1, else from the current
        /// window set's Fselect.script, else "select". The choice lines after this one are consumed
        /// while the model is built. The action filters and converts them, then pushes the Select
        /// flow, and the model breaks.
        /// </summary>
        public NovelCommandModel CommandFselect()
        {
            NovelCommandModel model = CreateModel();
            string fesScript = "select";
            WndInfo.WndSet wndSet = cs2Data.wndInfo.GetCurrentSet();
            if (wndSet != null)
            {
                fesScript = wndSet.Fselect.script;
            }
            string file = GetStringParam(1, fesScript);
            GetIntParam(2, 1);
            List<string[]> lines = new List<string[]>();
            // Each line with more than two entries is kept as a choice. The first line with two or
            // fewer entries ends the list, and StepLine returning false also ends it.
            while (NovelCommand.StepLine())
            {
                string[] subparam = NovelCommand.GetCurrentLine();
                if (subparam.Length <= 2)
                {
                    break;
                }
                // The line is copied into a new array before it is kept, so the stored entries do
                // not depend on the array GetCurrentLine returned.
                string[] paramBuff = new string[subparam.Length];
                subparam.CopyTo(paramBuff, 0);
                lines.Add(paramBuff);
            }
            model.WaitStatus.Set(WaitStatus.StatusType.Break, 0f);
            model.Action = () =>
            {
                List<Cs2Data.SelectParam> selectParam = new List<Cs2Data.SelectParam>();
                foreach (string[] subparam in lines)
                {
                    string[] p = subparam;
                    Cs2Data.SelectParam buff = default(Cs2Data.SelectParam);
                    // The entry is rejoined with spaces so it can be read as text. If it starts
                    // with an if command, the condition is tested at run time, not at build time,
                    // and a false result drops the choice. On true, the text after the condition
                    // is split again into entries.
                    StringEnumerator stringEnumerator = new StringEnumerator(string.Join(" ", p));
                    if (NovelCommand.IsIfCommand(stringEnumerator))
                    {
                        if (!NovelCommand.PlayIf(stringEnumerator, false))
                        {
                            continue;
                        }
                        p = stringEnumerator.Remain.Split(' ');
                    }
                    // Entry 0 resolves to the choice number, with 0 as the default. Entry 1 goes
                    // to next and entry 2 to str, both through stringVariable.Convert, and str is
                    // empty when entry 2 is missing.
                    buff.no = SingletonClass<VariableData>.Instance.GetParamInt(0, p[0]);
                    buff.next = SingletonClass<GlobalData>.Instance.stringVariable.Convert(p[1]);
                    if (p.Length >= 3)
                    {
                        buff.str = SingletonClass<GlobalData>.Instance.stringVariable.Convert(p[2]);
                    }
                    else
                    {
                        buff.str = "";
                    }
                    selectParam.Add(buff);
                }
                cs2Data.playFesFileName = file;
                cs2Data.selectParam = selectParam;
                cs2Player.flowManager.PushFlow(Cs2FlowManager.Flow.Select);
            };
            return model;
        }

        /// <summary>
        /// Controls particle slots. If argument 1 gives -1, it is taken as the action word and no
        /// slot is named. Otherwise argument 1 is the slot and argument 2 the word. particleParam
        /// holds the word and everything after it, so particleParam[1] is the first value after the
        /// word.
        /// </summary>
        public NovelCommandModel CommandParticle3()
        {
            int index = GetIntParam(1, -1);
            string[] particleParam;
            string s_action;
            NovelCommandModel model;
            if (index == -1)
            {
                s_action = GetStringParam(1, "");
                particleParam = new string[paramLength - 1];
                Array.Copy(param, 1, particleParam, 0, param.Length - 1);
            }
            else
            {
                s_action = GetStringParam(2, "");
                particleParam = new string[paramLength - 2];
                Array.Copy(param, 2, particleParam, 0, param.Length - 2);
            }
            switch (s_action)
            {
                // stop without a slot calls the no-argument TerminateParticle. With a slot, only
                // that slot is ended.
                case "stop":
                    model = CreateModel();
                    model.Action = () =>
                    {
                        if (index == -1)
                        {
                            cs2Data.globalMotionManager.TerminateParticle();
                        }
                        else
                        {
                            cs2Data.globalMotionManager.TerminateParticle(index);
                        }
                    };
                    return model;

                // set builds no model: it leaves the switch and the method returns null.
                case "set":
                    break;

                // alpha and fade need a slot and return null without one. The alpha is resolved at
                // run time and cast to byte, so only 0 to 255 carry over unchanged.
                case "alpha":
                    if (index == -1)
                    {
                        return null;
                    }
                    model = CreateModel();
                    model.Action = (() =>
                    {
                        int alpha = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[1]);
                        GlobalMotionParticle pMotion = (cs2Data.globalMotionManager.GetMotion(GlobalMotionManager.MotionType.PARTICLE, index) as GlobalMotionParticle);
                        if (pMotion != null)
                        {
                            pMotion.SetAlpha((byte)alpha);
                        }
                    });
                    return model;

                case "fade":
                    if (index == -1)
                    {
                        return null;
                    }
                    model = CreateModel();
                    model.Action = delegate
                    {
                        // fade needs the word plus three values: frames, start alpha and end
                        // alpha, with 255 as the end default. Frames are divided by 60, so
                        // "particle3 2 fade 30 0 255" fades slot 2 over 0.5 from 0 to 255. With
                        // fewer values the action does nothing.
                        if (4 <= particleParam.Length)
                        {
                            int i_flameNum = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[1]);
                            int i_startA = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[2]);
                            int i_endA = SingletonClass<VariableData>.Instance.GetParamInt(255, particleParam[3]);
                            GlobalMotionParticle pMotion = (cs2Data.globalMotionManager.GetMotion(GlobalMotionManager.MotionType.PARTICLE, index) as GlobalMotionParticle);
                            if (pMotion != null)
                            {
                                pMotion.FadeAlpha(i_flameNum / 60f, (byte)i_startA, (byte)i_endA);
                            }
                        }
                    };
                    return model;

                // Any other word is an effect name and needs a slot. The action first ends that
                // slot, then creates a new particle motion there. It uses the script from
                // particleParam[1] and the frame, maximum and emit counts from entries 2 to 4.
                default:
                    if (index != -1)
                    {
                        model = CreateModel();
                        model.Action = () =>
                        {
                            cs2Data.globalMotionManager.TerminateParticle(index);
                            string effename = s_action;
                            string scriptname = particleParam.Length > 1 ? GetStringParam(particleParam[1]) : "";
                            int framecount = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[2]);
                            int maxParticle = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[3]);
                            int emitpoints = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[4]);
                            // Effect values start at param 7, after the index, effect, script,
                            // frames, max count and emit points. For "particle3 0 snow s 60 100 4
                            // 1 2", particleParam holds 7 and the values are 1 and 2. At most 32
                            // are read.
                            int param_cnt = particleParam.Length - 5;
                            float[] effectparm = new float[32];
                            if (0 < param_cnt)
                            {
                                for (int j = 0; j < param_cnt && j < 32; j++)
                                {
                                    effectparm[j] = SingletonClass<VariableData>.Instance.GetParamInt(0, particleParam[5 + j]);
                                }
                                for (int k = param_cnt; k < 32; k++)
                                {
                                    effectparm[k] = 0f;
                                }
                            }
                            else
                            {
                                for (int l = 0; l < 32; l++)
                                {
                                    effectparm[l] = 0f;
                                }
                            }
                            GlobalMotionParticle pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.PARTICLE, index) as GlobalMotionParticle;
                            // If the motion exists but Start returns false, the slot is ended
                            // again so it does not keep the failed motion. A null motion needs
                            // nothing further.
                            if (!(pMotion == null || pMotion.Start(effename, scriptname, framecount, maxParticle, emitpoints, effectparm)))
                            {
                                cs2Data.globalMotionManager.TerminateParticle(index);
                            }
                        };
                        return model;
                    }
                    break;
            }
            return null;
        }

        public NovelCommandModel CommandNovel()
        {
            return null;
        }

        public NovelCommandModel CommandUndo()
        {
            return null;
        }

        public NovelCommandModel CommandSysbtn()
        {
            return null;
        }

        public NovelCommandModel CommandWeek()
        {
            return null;
        }

        public NovelCommandModel CommandThumbnail()
        {
            return null;
        }

        public NovelCommandModel CommandSkipstop()
        {
            return null;
        }

        public NovelCommandModel CommandAutostop()
        {
            return null;
        }

        public NovelCommandModel CommandForcemesdel()
        {
            return null;
        }

        public NovelCommandModel CommandVoiceoff()
        {
            return null;
        }

        /// <summary>
        /// Starts a mosaic wipe motion in slot 0. The length defaults to nDrawDefTime, the size to
        /// 32, the mode to 0 and the near value to 45000. It does nothing under skip.
        /// </summary>
        public NovelCommandModel CommandRwmos()
        {
            NovelCommandModel model = CreateModel();
            int frame = GetIntParam(1, cs2Data.nDrawDefTime);
            float size = GetIntParam(2, 32);
            int mode = GetIntParam(3, 0);
            float near = GetIntParam(4, 45000);

            model.Action = () =>
            {
                if (!cs2Player.GetSkipStatus())
                {
                    GlobalMotionWMosaic pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RWMOS, 0) as GlobalMotionWMosaic;
                    if (pMotion != null)
                    {
                        pMotion.Start(frame, size, mode, near);
                    }
                }
            };
            return model;
        }

        /// <summary>
        /// Same arguments and skip handling as rwmos, but it creates the RFMOS motion.
        /// </summary>
        public NovelCommandModel CommandRfmos()
        {
            NovelCommandModel model = CreateModel();
            int frame = GetIntParam(1, cs2Data.nDrawDefTime);
            float size = GetIntParam(2, 32);
            int mode = GetIntParam(3, 0);
            float near = GetIntParam(4, 45000);

            model.Action = () =>
            {
                if (!cs2Player.GetSkipStatus())
                {
                    GlobalMotionFMosaic pMotion = cs2Data.globalMotionManager.CreateMotion(GlobalMotionManager.MotionType.RFMOS, 0) as GlobalMotionFMosaic;
                    if (pMotion != null)
                    {
                        pMotion.Start(frame, size, mode, near);
                    }
                }
            };
            return model;
        }

        public NovelCommandModel CommandWbreak()
        {
            return null;
        }

        /// <summary>
        /// Calls the label named by argument 1 through NovelCommand.CallLabel, when the action runs
        /// rather than when the line is read.
        /// </summary>
        public NovelCommandModel CommandCall()
        {
            NovelCommandModel model = CreateModel();
            string subroutine = GetStringParam(1);
            model.Action = () =>
            {
                NovelCommand.CallLabel(subroutine);
            };
            return model;
        }

        public NovelCommandModel CommandReturn()
        {
            return null;
        }

        public NovelCommandModel CommandDic_reg()
        {
            return null;
        }

        public NovelCommandModel CommandAuto_next()
        {
            return null;
        }

        public NovelCommandModel CommandLog_clear()
        {
            return null;
        }

        public NovelCommandModel CommandDic_reset_apend()
        {
            return null;
        }

        /// <summary>
        /// Writes argument 1 to the Unity console with Debug.Log when the action runs.
        /// </summary>
        public NovelCommandModel CommandDbgstr()
        {
            NovelCommandModel model = CreateModel();
            string dbgString = GetStringParam(1);
            model.Action = () =>
            {
                Debug.Log(dbgString);
            };
            return model;
        }

        /// <summary>
        /// Logs the int that GetParamInt resolves from argument 1 at run time, with 0 given as the
        /// default.
        /// </summary>
        public NovelCommandModel CommandDebug()
        {
            NovelCommandModel model = CreateModel();
            string s_dbgNumber = GetStringParam(1);
            model.Action = () =>
            {
                Debug.Log(SingletonClass<VariableData>.Instance.GetParamInt(0, s_dbgNumber));
            };
            return model;
        }

        /// <summary>
        /// Drives a desync FE bank. A bank outside 0 to DesyncFesMaxCount - 1 returns null. With
        /// only the bank given, the action initializes that bank. Otherwise it boots the script in
        /// argument 4 with a save flag, a VRAM choice and 16 ints. Both actions do nothing in jump
        /// mode.
        /// </summary>
        public NovelCommandModel CommandFesds()
        {
            int bank = GetIntParam(1, 0);
            if ((bank < 0) || (bank >= Cs2Data.DesyncFesMaxCount))
            {
                return null;
            }
            NovelCommandModel model = CreateModel();
            if (paramLength <= 2)
            {
                model.Action = () =>
                {
                    if (!NovelCommand.modeJump)
                    {
                        cs2Data.desyncFes[bank].Initialize(cs2Data);
                    }
                };
                return model;
            }
            bool save = GetIntParam(2, 0) != 0;
            SystemData.ReferenceVram vram;
            // A nonzero argument 3 selects System VRAM, and zero or missing selects Game.
            if (GetIntParam(3, 0) != 0)
            {
                vram = SystemData.ReferenceVram.System;
            }
            else
            {
                vram = SystemData.ReferenceVram.Game;
            }
            string script = GetStringParam(4);
            int[] prm = new int[16];
            // Unlike fes, these ints are read by GetIntParam when the line is built. They come
            // from arguments 5 to 20, each 0 when missing.
            for (int i = 0; i < 16; i++)
            {
                prm[i] = GetIntParam(5 + i, 0);
            }
            model.Action = () =>
            {
                if (!NovelCommand.modeJump)
                {
                    cs2Data.desyncFes[bank].Boot(script, save, vram, prm);
                }
            };
            return model;
        }

        public NovelCommandModel CommandCallmestag()
        {
            return null;
        }

        public NovelCommandModel CommandDic_check_update()
        {
            return null;
        }

        public NovelCommandModel CommandJs_call()
        {
            return null;
        }

        public NovelCommandModel CommandJs()
        {
            return null;
        }

        public NovelCommandModel CommandJsjs()
        {
            return null;
        }

        public NovelCommandModel CommandBs_clear()
        {
            return null;
        }

        public NovelCommandModel CommandRpflip()
        {
            return null;
        }

        public NovelCommandModel CommandRcflip()
        {
            return null;
        }

        public NovelCommandModel CommandDrama()
        {
            return null;
        }

        public NovelCommandModel CommandScenetitle()
        {
            return null;
        }

        public NovelCommandModel CommandSteam()
        {
            return null;
        }

        public NovelCommandModel CommandCancellabel()
        {
            return null;
        }

        /// <summary>
        /// Needs at least nine entries, the command word plus eight arguments, or it returns null.
        /// At run time, arguments 2 to 8 resolve to a size id, x and y offsets, three int variable
        /// indices and one string variable index. GetInfo's x, y and code go to the three int
        /// variables and its texture name to the string variable.
        /// </summary>
        public NovelCommandModel CommandEmoinfo_getinfo()
        {
            NovelCommandModel model = CreateModel();
            if (9 <= paramLength)
            {
                string name = GetStringParam(1);
                string s_sizeid = GetStringParam(2);
                string s_ox = GetStringParam(3);
                string s_oy = GetStringParam(4);
                string s_varX = GetStringParam(5);
                string s_varY = GetStringParam(6);
                string s_varTs = GetStringParam(7);
                string s_varTex = GetStringParam(8);
                model.Action = () =>
                {
                    int param_sizeid = SingletonClass<VariableData>.Instance.GetParamInt(0, s_sizeid);
                    int param_ox = SingletonClass<VariableData>.Instance.GetParamInt(0, s_ox);
                    int param_oy = SingletonClass<VariableData>.Instance.GetParamInt(0, s_oy);
                    int varX = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varX);
                    int varY = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varY);
                    int varTs = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varTs);
                    int varTex = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varTex);
                    int code;
                    int x;
                    int y;
                    string texture;
                    this.cs2Data.emotionInfo.GetInfo(name, param_sizeid, param_ox, param_oy, out x, out y, out code, out texture);
                    Variable<int> intVariable = SingletonClass<VariableData>.Instance.Data.IntVariable;
                    intVariable[varX] = x;
                    intVariable[varY] = y;
                    intVariable[varTs] = code;
                    SingletonClass<GlobalData>.Instance.stringVariable.SetVariable(varTex, texture);
                };
                return model;
            }
            return null;
        }

        /// <summary>
        /// Needs at least six entries, or it returns null. The character, position and emotion ids
        /// and two target indices are resolved at run time, and GetOffset's x and y are written
        /// into those two int variables.
        /// </summary>
        public NovelCommandModel CommandEmoinfo_getoffset()
        {
            NovelCommandModel model = CreateModel();
            if (6 <= paramLength)
            {
                string s_chid = GetStringParam(1);
                string s_posid = GetStringParam(2);
                string s_emoid = GetStringParam(3);
                string s_varX = GetStringParam(4);
                string s_varY = GetStringParam(5);
                model.Action = delegate
                {
                    int paramChid = SingletonClass<VariableData>.Instance.GetParamInt(0, s_chid);
                    int param_posId = SingletonClass<VariableData>.Instance.GetParamInt(0, s_posid);
                    int param_emoId = SingletonClass<VariableData>.Instance.GetParamInt(0, s_emoid);
                    int i_varX = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varX);
                    int i_varY = SingletonClass<VariableData>.Instance.GetParamInt(0, s_varY);
                    int out_varX;
                    int out_varY;
                    this.cs2Data.emotionInfo.GetOffset(paramChid, param_posId, param_emoId, out out_varX, out out_varY);
                    Variable<int> intVariable = SingletonClass<VariableData>.Instance.Data.IntVariable;
                    intVariable[i_varX] = out_varX;
                    intVariable[i_varY] = out_varY;
                };
                return model;
            }
            return null;
        }

        public NovelCommandModel CommandRs()
        {
            return null;
        }

        #endregion
    }
}
