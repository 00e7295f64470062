/*
 * Dispatches the object sub-commands of the script language: each name is tied to a handler
 * method, and the handler applies the command to a list of script objects. _Initialize builds the
 * name-to-handler dictionary once and hands it to the base table through FeScriptCommands. Each
 * handler gets the running FeScriptPlayer, the target objects and a CommandParam whose arguments
 * are read from index 1 upward, so a test such as Length >= 2 means at least one argument is
 * present. Handlers test each object's concrete type with `as` and act only on the types they
 * handle; query commands write their answers into script variables through SetGlobalVariable or
 * SetLocalVariable. Every path ends in emptyWaitStatus, so no command here makes the script wait.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using DalraDor;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// Generic self-typed base table, so the dispatch logic lives in FeScriptCommandTable and this
	/// class supplies only the handlers and their names.
	/// </summary>
	public class FeScriptObjectCommand : FeScriptCommandTable<FeScriptObjectCommand>
	{
		/// <summary>
		/// Calls the base initialization first, then fills a fresh dictionary and assigns it to
		/// FeScriptCommands, replacing any table the base set up.
		/// </summary>
		protected override void _Initialize()
		{
			base._Initialize();

			// Dictionary.Add throws on a repeated key, so each command name must appear once in
			// the list below; several names may share one handler.
			Dictionary<string,FeScriptCommandDelegate> table = new Dictionary<string, FeScriptCommandDelegate>();
			// Plain motion and display keywords are not interpreted here: they all go to
			// SubCommand_Motion, which hands the whole argument line to the objects.
			table.Add("vram", SubCommand_Motion);
			table.Add("base", SubCommand_Motion);
			// "pos" and "disp" have their own handlers because slider, scroll and log-string
			// objects read them as values; other objects still get them as motion settings.
			table.Add("pos", SubCommand_pos);
			table.Add("scale", SubCommand_Motion);
			table.Add("blend", SubCommand_Motion);
			table.Add("disp", SubCommand_disp);
			table.Add("shift", SubCommand_Motion);
			table.Add("rot", SubCommand_Motion);
			table.Add("pri", SubCommand_Motion);
			table.Add("color", SubCommand_Motion);
			table.Add("fade", SubCommand_Motion);
			table.Add("fade2", SubCommand_Motion);
			table.Add("cfade", SubCommand_Motion);
			table.Add("move", SubCommand_Motion);
			table.Add("amove1", SubCommand_Motion);
			table.Add("amove2", SubCommand_Motion);
			table.Add("amove3", SubCommand_Motion);
			table.Add("arc", SubCommand_Motion);
			table.Add("quake", SubCommand_Motion);
			table.Add("shake", SubCommand_Motion);
			table.Add("spline", SubCommand_Motion);

			// The "mc" and "m2" variants are motion keywords too, so they share the same
			// pass-through handler.
			table.Add("mcquake", SubCommand_Motion);
			table.Add("mcshake", SubCommand_Motion);
			table.Add("mcspline", SubCommand_Motion);
			table.Add("mcmove", SubCommand_Motion);
			table.Add("mcfade", SubCommand_Motion);
			table.Add("mcdisp", SubCommand_Motion);
			table.Add("mcmovest", SubCommand_Motion);
			table.Add("mcarc", SubCommand_Motion);

			table.Add("m2arc", SubCommand_Motion);
			table.Add("m2fade", SubCommand_Motion);
			table.Add("m2move", SubCommand_Motion);
			table.Add("m2quake", SubCommand_Motion);
			table.Add("m2spline", SubCommand_Motion);
			table.Add("m2shake", SubCommand_Motion);
			table.Add("m2amove1", SubCommand_Motion);
			table.Add("m2amove2", SubCommand_Motion);
			table.Add("m2amove3", SubCommand_Motion);
			table.Add("m2amove1p", SubCommand_Motion);
			table.Add("m2amove2p", SubCommand_Motion);
			table.Add("m2amove3p", SubCommand_Motion);
			table.Add("m2splinep", SubCommand_Motion);
			table.Add("mscale", SubCommand_Motion);
			table.Add("spline_s", SubCommand_Motion);
			table.Add("mrot", SubCommand_Motion);
			table.Add("spline_r", SubCommand_Motion);
			table.Add("pend", SubCommand_Motion);

			table.Add("ascale1", SubCommand_Motion);
			table.Add("ascale2", SubCommand_Motion);
			table.Add("ascale3", SubCommand_Motion);
			table.Add("arot1", SubCommand_Motion);
			table.Add("arot2", SubCommand_Motion);
			table.Add("arot3", SubCommand_Motion);
			table.Add("mcrot", SubCommand_Motion);
			table.Add("mcscale", SubCommand_Motion);
			table.Add("mcscalecos", SubCommand_Motion);
			table.Add("mcscalesin", SubCommand_Motion);
			table.Add("mcspline_r", SubCommand_Motion);
			table.Add("mcspline_s", SubCommand_Motion);
			table.Add("mccfade", SubCommand_Motion);
			table.Add("mcpend", SubCommand_Motion);
			table.Add("m2cfade", SubCommand_Motion);
			table.Add("m2spline_s", SubCommand_Motion);
			table.Add("m2spline_r", SubCommand_Motion);
			table.Add("m2rot", SubCommand_Motion);
			table.Add("m2rotc", SubCommand_Motion);
			table.Add("m2scale", SubCommand_Motion);
			table.Add("m2pend", SubCommand_Motion);
			table.Add("m2ascale1", SubCommand_Motion);
			table.Add("m2ascale2", SubCommand_Motion);
			table.Add("m2ascale3", SubCommand_Motion);
			table.Add("m2ascale1p", SubCommand_Motion);
			table.Add("m2ascale2p", SubCommand_Motion);
			table.Add("m2ascale3p", SubCommand_Motion);
			// From here on most names map to a handler of the same name after the "SubCommand_"
			// prefix.
			table.Add("setid", SubCommand_setid);
			table.Add("getid", SubCommand_getid);
			table.Add("enable", SubCommand_enable);
			table.Add("draw", SubCommand_draw);
			table.Add("wipe", SubCommand_wipe);
			table.Add("getpos", SubCommand_getpos);
			table.Add("stop", SubCommand_stop);
			table.Add("load", SubCommand_load);
			table.Add("play", SubCommand_play);
			table.Add("copy", SubCommand_copy);
			table.Add("delete", SubCommand_delete);
			table.Add("size", SubCommand_size);
			table.Add("noact", SubCommand_noact);
			table.Add("sndtbl", SubCommand_sndtbl);
			table.Add("next", SubCommand_next);
			table.Add("rev", SubCommand_rev);
			table.Add("repeat", SubCommand_repeat);
			table.Add("shuffle", SubCommand_shuffle);
			table.Add("settbl", SubCommand_settbl);
			table.Add("loadlist", SubCommand_loadlist);
			table.Add("loadlist2", SubCommand_loadlist2);
			table.Add("dispid", SubCommand_dispid);
			table.Add("ptype", SubCommand_ptype);
			table.Add("setnum", SubCommand_setnum);
			table.Add("setsave", SubCommand_setsave);
			table.Add("pl", SubCommand_pl);
			table.Add("getpos2", SubCommand_getpos2);
			table.Add("setact", SubCommand_setact);
			table.Add("page", SubCommand_page);
			table.Add("getsize", SubCommand_getsize);
			table.Add("ref", SubCommand_ref);
			table.Add("clip", SubCommand_clip);
			table.Add("lock", SubCommand_lock);
			table.Add("exist", SubCommand_exist);
			table.Add("max", SubCommand_max);
			table.Add("keypos", SubCommand_keypos);
			table.Add("attach", SubCommand_attach);
			table.Add("getflag", SubCommand_getflag);
			table.Add("userfont", SubCommand_userfont);
			table.Add("channel", SubCommand_channel);
			table.Add("stype", SubCommand_stype);
			table.Add("tone", SubCommand_tone);
			table.Add("tonetbl", SubCommand_tonetbl);
			table.Add("gettonetbl", SubCommand_gettonetbl);
			table.Add("coordmode", SubCommand_coordmode);
			table.Add("setanm", SubCommand_setanm);
			table.Add("anm", SubCommand_anm);
			table.Add("keyblock", SubCommand_keyblock);
			table.Add("layout", SubCommand_layout);
			table.Add("str", SubCommand_str);
			table.Add("strsj", SubCommand_strsj);
			table.Add("reset", SubCommand_reset);
			table.Add("locator", SubCommand_locator);
			table.Add("pos2", SubCommand_pos2);
			table.Add("baseopt", SubCommand_baseopt);
			table.Add("init", SubCommand_init);
			table.Add("param", SubCommand_param);
			table.Add("start", SubCommand_start);
			table.Add("apend", SubCommand_apend);
			table.Add("apendmark", SubCommand_apendmark);
			table.Add("clear", SubCommand_clear);
			table.Add("isdraw", SubCommand_isdraw);
			table.Add("isdrawmark", SubCommand_isdrawmark);
			table.Add("skip", SubCommand_skip);

			table.Add("refex", SubCommand_refex);
			table.Add("setlog", SubCommand_setlog);
			table.Add("blockinfo", SubCommand_blockinfo);
			table.Add("linecolor", SubCommand_linecolor);
			table.Add("blockcolor", SubCommand_blockcolor);
			table.Add("lineinfo", SubCommand_lineinfo);
			table.Add("endpos", SubCommand_endpos);
			table.Add("attr", SubCommand_attr);
			table.Add("refparentpl", SubCommand_refparentpl);
			table.Add("mag", SubCommand_mag);
			table.Add("time", SubCommand_time);
			table.Add("userfontobj", SubCommand_userfontobj);
			table.Add("delay", SubCommand_delay);
			table.Add("ismot", SubCommand_ismot);
			table.Add("insert", SubCommand_insert);

			table.Add("name", SubCommand_name);
			table.Add("getdiv", SubCommand_getdiv);
			table.Add("redraw", SubCommand_redraw);
			table.Add("refcap", SubCommand_refcap);
			table.Add("filter", SubCommand_filter);
			table.Add("linecnt", SubCommand_linecnt);
			table.Add("getbase", SubCommand_getbase);
			table.Add("getoffset", SubCommand_getoffset);
			table.Add("drag", SubCommand_drag);
			table.Add("bmode", SubCommand_bmode);
			table.Add("mode", SubCommand_mode);
			table.Add("getfile", SubCommand_getfile);
			table.Add("sndtag", SubCommand_sndtag);
			table.Add("strid", SubCommand_strid);

			table.Add("get", SubCommand_get);

			// ログコマンド
			table.Add("pathinfo", SubCommand_pathinfo);
			table.Add("getsavestr", SubCommand_getsavestr);

			table.Add("loop", SubCommand_loop);
			table.Add("blur", SubCommand_blur);
			table.Add("make", SubCommand_make);
			table.Add("remake", SubCommand_remake);
			table.Add("getsavedate", SubCommand_getsavedate);

			table.Add("pause", SubCommand_pause);

			table.Add("crossfade", SubCommand_crossfade);

			table.Add("drawarea", SubCommand_drawarea);

			table.Add("userimage", SubCommand_userimage);

			// Published only after every entry is added, so the base class never sees a
			// half-filled table.
			FeScriptCommands = table;
		}

		/// <summary>
		/// Joins all parameters with single spaces and passes that one string to SetMotionParam on
		/// each non-null object, so the objects themselves parse the motion keyword and its values.
		/// </summary>
		public WaitStatus SubCommand_Motion(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// The default value of the shared VariableData is captured before any object parses
			// the setting.
			VariableData vdm = SingletonClass<VariableData>.Instance;
			ValueBase defaultValueBackup = vdm.Data.DefaultValue;

			// Built once and reused, so every object in the list receives the identical setting
			// text.
			string setting = param.Join(" ");
			foreach (FeScriptObject obj in objects) {
				if (obj != null) {
					obj.SetMotionParam(setting);
				}
			}
			// When a default existed before the loop, its int is read back and set again as the
			// default index; when none existed, nothing is restored.
			if (defaultValueBackup != null) {
				int index;
				defaultValueBackup.GetInt(out index);
				SingletonClass<VariableData>.Instance.Data.SetDefault(index);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sliders and Scroll2 objects take argument 1 as a position, log strings take it as a line
		/// position; any other object turns the command into a motion setting.
		/// </summary>
		public WaitStatus SubCommand_pos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSlider slider = obj as FeScriptObjectSlider;
				if (slider != null) {
					// Without an argument these three types are left unchanged.
					if (param.Length >= 2) {
						int p1 = param.GetInt(1,0);
						slider.SetPosition(p1);
					}
				} else {
					FeScriptObjectScroll2 scroll2 = obj as FeScriptObjectScroll2;
					if (scroll2 != null) {
						if (param.Length >= 2) {
							int p1 = param.GetInt(1,0);
							scroll2.SetPosition(p1);
						}
					} else {
						FeScriptObjectLogString logString = obj as FeScriptObjectLogString;
						if (logString != null) {
							if (param.Length >= 2) {
								int p1 = param.GetInt(1,0);
								logString.SetPos(p1);
							}
						} else {
							// The first object of none of the three types sends the whole list,
							// including objects already handled, to SubCommand_Motion and ends the
							// loop, so later objects are not type-checked here.
							return SubCommand_Motion(fesCommand, objects, param);
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Log strings read argument 1 as visible (non-zero) or hidden (zero); as in
		/// SubCommand_pos, the first other object hands the whole list to SubCommand_Motion and
		/// stops the loop.
		/// </summary>
		public WaitStatus SubCommand_disp(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectLogString logString = obj as FeScriptObjectLogString;
				if (logString != null) {
					if (param.Length >= 2) {
						int p1 = param.GetInt(1, 0);
						logString.SetDisp( p1 != 0 );
					}
				} else {
					return SubCommand_Motion(fesCommand, objects, param);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Rewrites the rotation arguments relative to the object's current rotation, then forwards
		/// the new parameters to SubCommand_Motion for the whole list.
		/// </summary>
		public WaitStatus SubCommand_mrot(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				// Only the first object's rotation is used, because the loop body ends in a
				// return; an empty list falls through to emptyWaitStatus.
				Vector3 rot = obj.Status.Rotate;
				// A copy is edited so the caller's param keeps its original strings, and the
				// subtraction below reads the original argument text.
				CommandParam newcmdparam = new CommandParam(param);
				// Arguments 2, 3 and 4 map to the x, y and z axes and are rewritten only when
				// present. Example: rot.x is 90 and argument 2 resolves to 30 through GetParamInt,
				// so argument 2 becomes "60".
				if (newcmdparam.GetStringBeta(2) != null) {
					// The float angle is truncated to an int before the subtraction, so 45.9
					// counts as 45.
					int currot = (int)rot.x;
					currot -= SingletonClass<VariableData>.Instance.GetParamInt(1, param.GetString(2));
					newcmdparam.SetString(2, currot.ToString());
				}
				if (newcmdparam.GetStringBeta(3) != null) {
					int currot = (int)rot.y;
					currot -= SingletonClass<VariableData>.Instance.GetParamInt(1, param.GetString(3));
					newcmdparam.SetString(3, currot.ToString());
				}
				if (newcmdparam.GetStringBeta(4) != null) {
					int currot = (int)rot.z;
					currot -= SingletonClass<VariableData>.Instance.GetParamInt(1, param.GetString(4));
					newcmdparam.SetString(4, currot.ToString());
				}
				// Forwards the rewritten parameters; objects other than the first receive the same
				// numbers computed from the first one's rotation.
				return SubCommand_Motion(fesCommand, objects, newcmdparam);
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets the current ID from argument 1 on image and diff-image objects and the play index
		/// on sound tables; the first matching type wins for each object.
		/// </summary>
		public WaitStatus SubCommand_setid(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectImage image = obj as FeScriptObjectImage;
				if (image != null) {
					if (param.Length >= 2) {
						int p1 = param.GetInt(1);
						// The ID is set first and ChangeID is then called, so the new ID is in
						// place when the change is applied.
						image.SetCurrentID(p1, false);
						image.ChangeID(false);
					}
				} else {
					FeScriptObjectDifImage difImage = obj as FeScriptObjectDifImage;
					if (difImage != null) {
						if (param.Length >= 2) {
							int p1 = param.GetInt(1);
							difImage.SetCurrentID(p1, false);
							difImage.ChangeID();
						}
					} else {
						FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
						if (sndTable != null) {
							if (param.Length >= 2) {
								int p1 = param.GetInt(1);
								sndTable.SetPlayIndex(p1);
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Reads the current ID (or the sound table's play number) and stores it in the global
		/// variable numbered by argument 1.
		/// </summary>
		public WaitStatus SubCommand_getid(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectImage image = obj as FeScriptObjectImage;
				if (image != null) {
					if (param.Length >= 2) {
						int p1 = param.GetInt(1);
						int id = image.GetCurrentID();
						// Every matching object writes the same variable, so with several targets
						// the last one in the list determines the value.
						fesCommand.SetGlobalVariable( p1, id );
					}
				} else {
					FeScriptObjectDifImage difImage = obj as FeScriptObjectDifImage;
					if (difImage != null) {
						if (param.Length >= 2) {
							int p1 = param.GetInt(1);
							int id = difImage.GetCurrentID();
							fesCommand.SetGlobalVariable( p1, id );
						}
					} else {
						FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
						if (sndTable != null) {
							if (param.Length >= 2) {
								int p1 = param.GetInt(1);
								int id = sndTable.GetPlayNo();
								fesCommand.SetGlobalVariable( p1, id );
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Enables or disables buttons from argument 1, which defaults to false when it cannot be
		/// read; other objects and a missing argument leave buttons unchanged.
		/// </summary>
		public WaitStatus SubCommand_enable(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectButton button = obj as FeScriptObjectButton;
				if (button != null) {
					if (param.Length >= 2) {
						bool p1 = param.GetBool(1, false);
						button.Enable(p1);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Calls Draw on every string object in the list and ignores the other types.
		/// </summary>
		public WaitStatus SubCommand_draw(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					str.Draw();
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_wipe(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Writes an object's position into global variables: log strings, sliders and Scroll2
		/// objects fill the one variable in argument 1, CPlane objects fill argument 1 with x and
		/// argument 2 with y.
		/// </summary>
		public WaitStatus SubCommand_getpos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectLogString ls = obj as FeScriptObjectLogString;
				if (ls != null) {
					// For log strings -1 marks "no destination", so a missing argument 1 writes
					// nothing.
					int p1 = param.GetInt(1,-1);
					if (p1 != -1) {
						int pos = ls.GetPos();
						fesCommand.SetGlobalVariable(p1, pos);
					}
				} else {
					FeScriptObjectSlider slider = obj as FeScriptObjectSlider;
					if (slider != null) {
						if (param.Length >= 2) {
							int p1 = param.GetInt(1,0);
							fesCommand.SetGlobalVariable(p1, slider.GetPosition());
						}
					} else {
						FeScriptObjectScroll2 scroll2 = obj as FeScriptObjectScroll2;
						if (scroll2 != null) {
							if (param.Length >= 2) {
								int p1 = param.GetInt(1,0);
								fesCommand.SetGlobalVariable(p1, scroll2.GetPosition());
							}
						} else {
							// The CPlane position is truncated to ints before storing, so x 12.8
							// is stored as 12.
							FeScriptObjectCPlane cplane = obj as FeScriptObjectCPlane;
							if (cplane != null) {
								Vector3 pos = cplane.GetPosition();
								int p1 = param.GetInt(1,0);
								int p2 = param.GetInt(2,0);
								fesCommand.SetGlobalVariable(p1, (int)pos.x);
								fesCommand.SetGlobalVariable(p2, (int)pos.y);
							}else
							{
								// Any other object writes 0 into both variables; missing arguments
								// fall back to 0, so variable 0 is overwritten in that case.
								int p1 = param.GetInt(1,0);
								int p2 = param.GetInt(2,0);
								fesCommand.SetGlobalVariable(p1, 0);
								fesCommand.SetGlobalVariable(p2, 0);
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Each type check runs in its own block without else, so an object that matches more than
		/// one of the three types gets every matching action.
		/// </summary>
		public WaitStatus SubCommand_stop(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				{
					FeScriptObjectCImage image = obj as FeScriptObjectCImage;
					if (image != null) {
						image.TerminateMotion();
					}
				}
				{
					FeScriptObjectCPlane cplane = obj as FeScriptObjectCPlane;
					if (cplane != null) {
						cplane.TerminateMotion();
					}
				}
				{
					FeScriptObjectSound sound = obj as FeScriptObjectSound;
					if (sound != null) {
						sound.Stop();
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Loads content by type: BgTable2 takes two ints, ChTable3 takes every remaining argument
		/// as an int, images, diff images and sounds take a file string from argument 1.
		/// </summary>
		public WaitStatus SubCommand_load(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectBgTable2 bgTable = obj as FeScriptObjectBgTable2;
				if (bgTable != null) {
					// BgTable2 needs both ints, so it is skipped unless Length is at least 3.
					if (param.Length >= 3) {
						int p1 = param.GetInt(1);
						int p2 = param.GetInt(2);
						bgTable.LoadImage(p1, p2);
					}
				} else {
					FeScriptObjectChTable3 chTable = obj as FeScriptObjectChTable3;
					if (chTable != null) {
						if (param.Length >= 2) {
							// Collects arguments 1 to Length-1. Example: Length 4 gives an array
							// of three ints taken from arguments 1, 2 and 3.
							int[] p = new int[param.Length-1];
							for (int i=0; i<p.Length; i++) {
								p[i] = param.GetInt(i+1);
							}
							chTable.LoadImage(p);
						}
					} else {
						FeScriptObjectImage image = obj as FeScriptObjectImage;
						if (image != null) {
							if (param.Length >= 2) {
								image.LoadImage(param.GetString(1));
							}
						} else {
							FeScriptObjectDifImage difImage = obj as FeScriptObjectDifImage;
							if (difImage != null) {
								if (param.Length >= 2) {
									difImage.LoadImage(param.GetString(1));
								}
							} else {
								FeScriptObjectSound sound = obj as FeScriptObjectSound;
								if (sound != null) {
									if (param.Length >= 2) {
										sound.Load(param.GetString(1));
									}
								}
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Configures and starts each sound object; other types are ignored.
		/// </summary>
		public WaitStatus SubCommand_play(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSound sound = obj as FeScriptObjectSound;
				if (sound != null) {
					// The flag is inverted: a true argument 1 turns looping off, while a missing
					// or false one leaves the sound looping.
					bool loop = !param.GetBool(1, false);
					// Argument 2 defaults to true when it cannot be read.
					bool endStop = param.GetBool(2, true);
					sound.Loop( loop );
					sound.SetEndStop( endStop );
					// Loop and end-stop are set before Play so the sound starts with the new
					// settings.
					sound.Play();
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_copy(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_delete(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_size(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_noact(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Passes an int, a string and a bool from arguments 1 to 3 to SetTable on sound tables.
		/// </summary>
		public WaitStatus SubCommand_sndtbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					// Requires Length 4, so all three arguments must be given even though each
					// read has a fallback.
					if (param.Length >= 4) {
						int p1 = param.GetInt(1,-1);
						string p2 = param.GetString(2);
						bool p3 = param.GetBool(3, true);
						sndTable.SetTable( p1, p2, p3 );
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Advances sound tables to the next entry and moves log strings forward by one; the
		/// sound-table case takes precedence for each object.
		/// </summary>
		public WaitStatus SubCommand_next(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					sndTable.NextPlayIndex();
				} else {
					FeScriptObjectLogString log = obj as FeScriptObjectLogString;
					if (log != null) {
						log.Move(1);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Steps sound tables back and moves log strings back by one; unlike "next", both checks
		/// run for each object.
		/// </summary>
		public WaitStatus SubCommand_rev(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					sndTable.ReversePlayIndex();
				}
				FeScriptObjectLogString log = obj as FeScriptObjectLogString;
				if (log != null) {
					log.Move(-1);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets the repeat flag of sound tables from argument 1, which falls back to false; without
		/// an argument nothing changes.
		/// </summary>
		public WaitStatus SubCommand_repeat(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					if (param.Length >= 2) {
						bool repeat = param.GetBool(1, false);
						sndTable.SetRepeat(repeat);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// A true argument 1 shuffles the sound table with the seed in argument 2, a false one
		/// undoes the shuffle.
		/// </summary>
		public WaitStatus SubCommand_shuffle(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					if (param.Length >= 2) {
						bool on = param.GetBool(1, false);
						// The seed is optional and falls back to 0 when argument 2 is absent.
						int seed = param.GetInt(2, 0);
						if (on)
						{
							sndTable.Shuffle(seed);
						} else {
							sndTable.ResetShuffle();
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Passes two ints to SetIDTable on image and diff-image objects; both checks run
		/// independently and each needs Length of at least 3.
		/// </summary>
		public WaitStatus SubCommand_settbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectImage image = obj as FeScriptObjectImage;
				if (image != null) {
					if (param.Length >= 3) {
						int p1 = param.GetInt(1);
						int p2 = param.GetInt(2);
						image.SetIDTable(p1, p2);
					}
				}
				FeScriptObjectDifImage difImage = obj as FeScriptObjectDifImage;
				if (difImage != null) {
					if (param.Length >= 3) {
						int p1 = param.GetInt(1);
						int p2 = param.GetInt(2);
						difImage.SetIDTable(p1, p2);
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_loadlist(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Resolves a file from the player's image register table using arguments 1 to 3 (each
		/// falling back to 0) and loads it into every image or diff-image object.
		/// </summary>
		public WaitStatus SubCommand_loadlist2(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1, 0);
			int p2 = param.GetInt(2, 0);
			int p3 = param.GetInt(3, 0);
			// The lookup runs once before the loop, so all targets load the same file.
			string file = fesCommand.imageRegistTable.GetFile(p1,p2,p3);
			// A null result becomes an empty string, so LoadImage is never passed null.
			if (file == null) file = "";

			foreach (FeScriptObject obj in objects) {
				FeScriptObjectImage image = obj as FeScriptObjectImage;
				if (image != null) {
					image.LoadImage(file);
				} else {
					FeScriptObjectDifImage difImage = obj as FeScriptObjectDifImage;
					if (difImage != null) {
						difImage.LoadImage(file);
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Shows or hides panel IDs: argument 1 is the on/off flag and each argument from index 2
		/// names an ID or ID range.
		/// </summary>
		public WaitStatus SubCommand_dispid(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			bool disp = param.GetBool(1,false);
			foreach (FeScriptObject obj in objects) {
				{
					FeScriptObjectPanel panel = obj as FeScriptObjectPanel;
					if (panel != null) {
						int begin;
						int end;
						// Every ID string after the flag is handled, so one command can set
						// several ranges.
						for (int i=2; i<param.Length; i++) {
							string idstr = param.GetString(i);
							
							// GetIDArea turns the string into an inclusive range. Example: begin 3
							// and end 5 set IDs 3, 4 and 5; a string it cannot resolve is skipped.
							if (fesCommand.objectManager.GetIDArea(idstr, out begin, out end)) {
								for (int id=begin; id<=end; id++) {
									panel.SetDispID(id, disp);
								}
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Builds one SavePanelProp from the arguments and hands it to every save panel in the
		/// list, keyed by argument 2.
		/// </summary>
		public WaitStatus SubCommand_ptype(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			// Initialize sets every field to its start value, so the panel types that read no
			// further arguments still pass a complete prop.
			FeScriptObjectSavePanel.SavePanelProp prop = new FeScriptObjectSavePanel.SavePanelProp();
			prop.Initialize(); // ひとまず初期化

			// Argument 1 picks the panel type; the "S" forms (SIMAGE, SSTR) select the same type
			// as their plain form but set saveLink, and NUM_O2 is NUM_O with direct set.
			string p1 = param.GetString(1);
			// Argument 2 is read before the type is checked and is used only as the first value
			// passed to SetProp below.
			int p2 = param.GetInt(2);

			bool saveLink = false;
			if (p1 != null) {
				switch (p1) {
					case "NORM": prop.type = FeScriptObjectPanel.PanelType.NORMAL; break;
					case "IMAGE": prop.type = FeScriptObjectPanel.PanelType.IMAGE; break;
					case "SIMAGE": prop.type = FeScriptObjectPanel.PanelType.IMAGE; saveLink = true; break;
					case "IMAGEOBJ": prop.type = FeScriptObjectPanel.PanelType.IMAGEOBJ; break;
					case "STR": prop.type = FeScriptObjectPanel.PanelType.STRING; break;
					case "SSTR": prop.type = FeScriptObjectPanel.PanelType.STRING; saveLink = true; break;
					case "NUM_S": prop.type = FeScriptObjectPanel.PanelType.NUMBER_S; break;
					case "NUM_O": prop.type = FeScriptObjectPanel.PanelType.NUMBER_O; break;
					case "NUM_O2": prop.type = FeScriptObjectPanel.PanelType.NUMBER_O; prop.direct = true; break;
					case "NUM_I": prop.type = FeScriptObjectPanel.PanelType.NUMBER_I; break;
					// An unknown type keyword leaves every panel untouched.
					default: return emptyWaitStatus;
				}
			} else {
				// A missing type keyword also returns before any panel is changed.
				return emptyWaitStatus;
			}

			// Reads the type-specific arguments; NORMAL, NUMBER_S, NUMBER_I and plain IMAGE read
			// nothing more and keep the initialized fields.
			switch (prop.type)
			{
				case FeScriptObjectPanel.PanelType.IMAGE:
					// Only SIMAGE reads an ID and size; a plain IMAGE keeps its initialized
					// values.
					if (saveLink) {
						prop.id = param.GetInt(3);
						prop.dx = 0;
						prop.dy = 0;

						// A fifth entry switches to the scaled form, reading the target size from
						// arguments 4 and 5 and a clip rectangle from arguments 6 to 9.
						if (param.Length >= 5) {
							//拡大
							prop.dx = param.GetInt(4);
							prop.dy = param.GetInt(5);
							prop.clip.xMin = param.GetInt(6);
							prop.clip.yMin = param.GetInt(7);
							prop.clip.xMax = param.GetInt(8);
							prop.clip.yMax = param.GetInt(9);
							// A clip with zero xMax or yMax is replaced by the whole scaled area.
							// Example: dx 200 and dy 150 give a clip from (0,0) to (199,149).
							if (prop.clip.xMax==0 || prop.clip.yMax==0) {
								prop.clip.xMin = prop.clip.yMin = 0;
								prop.clip.xMax = prop.dx-1;
								prop.clip.yMax = prop.dy-1;
							}
							// Both the panel type and the save-panel type become IMAGE_SCALE, so
							// the panel treats the scaled case separately from the plain image.
							prop.type = FeScriptObjectPanel.PanelType.IMAGE_SCALE;
							prop.stype = FeScriptObjectSavePanel.SavePanelType.IMAGE_SCALE;
						} else {
							prop.stype = FeScriptObjectSavePanel.SavePanelType.IMAGE;
						}
					}
					break;
				case FeScriptObjectPanel.PanelType.IMAGEOBJ:
					string _panelObject;
					int _panelObjectDim;
					string panelObjectName = param.GetString(3);
					// The object name in argument 3 is resolved into the name and dimension stored
					// in the prop.
					fesCommand.objectManager.GetObjectName(panelObjectName, out _panelObject, out _panelObjectDim);
					prop.obj = _panelObject;
					prop.dim = _panelObjectDim;
					break;
				case FeScriptObjectPanel.PanelType.STRING:
					// These defaults are in place while GetPTypeParam runs; arguments 9 and 10
					// overwrite them further down.
					prop.line = 1;
					prop.line_h = 0;
					// GetPTypeParam reads argument 3 into the prop by reference, which may set
					// stype and number.
					FeScriptObjectSavePanel.GetPTypeParam(param.GetString(3), ref prop);
					// A NUMBER result is turned into a STRING panel whose id is the parsed number;
					// any other result gets id -1.
					if (prop.stype == FeScriptObjectSavePanel.SavePanelType.NUMBER) {
						prop.id = prop.number;
						prop.stype = FeScriptObjectSavePanel.SavePanelType.STRING;
					} else {
						prop.id = -1;
					}

					prop.ssize = param.GetInt(4);
					prop.slen = param.GetInt(5);

					{
						// The int packs one colour channel per byte, red lowest. Example:
						// 0x80FF0000 gives r 0, g 0, b 255, a 128.
						int color = param.GetInt(6);
						byte r = (byte)((color>>0) & 0xff);
						byte g = (byte)((color>>8) & 0xff);
						byte b = (byte)((color>>16) & 0xff);
						byte a = (byte)((color>>24) & 0xff);
						prop.scolor = new Color32(r,g,b,a);
					}

					// Arguments 7 and 8 are read and their values discarded, so the fields after
					// them keep their positions 9 to 11.
					param.GetInt(7);

					param.GetInt(8);

					// Line count, line height and face name come from arguments 9, 10 and 11.
					prop.line = param.GetInt(9);
					prop.line_h = param.GetInt(10);
					prop.face = param.GetString(11); 
					break;
				case FeScriptObjectPanel.PanelType.NUMBER_O:
					string _panelObject2;
					int _panelObjectDim2;
					string panelObjectName2 = param.GetString(3);
					fesCommand.objectManager.GetObjectName(panelObjectName2, out _panelObject2, out _panelObjectDim2);
					prop.obj = _panelObject2;
					prop.dim = _panelObjectDim2;
					// NUMBER_O resolves its object like IMAGEOBJ and then parses argument 4 into
					// the same prop.
					FeScriptObjectSavePanel.GetPTypeParam(param.GetString(4), ref prop);
					break;
			}

			// The same prop is given to each save panel; objects of other types are ignored.
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSavePanel _panel = obj as FeScriptObjectSavePanel;
				if (_panel != null) {
					_panel.SetProp(p2, prop);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Passes arguments 1 and 2 to SetPropNumber on save panels and on panels.
		/// </summary>
		public WaitStatus SubCommand_setnum(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1);
			int p2 = param.GetInt(2);
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSavePanel _panel = obj as FeScriptObjectSavePanel;
				if (_panel != null) {
					_panel.SetPropNumber(p1,p2);
				}
				// Both checks run for every object, so an object that is both kinds receives the
				// call twice.
				FeScriptObjectPanel panel = obj as FeScriptObjectPanel;
				if (panel != null) {
					panel.SetPropNumber(p1,p2);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Reads three ints once and passes them to SetSaveData on every save panel.
		/// </summary>
		public WaitStatus SubCommand_setsave(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1);
			int p2 = param.GetInt(2);
			int p3 = param.GetInt(3);
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSavePanel _panel = obj as FeScriptObjectSavePanel;
				if (_panel != null) {
					_panel.SetSaveData(p1,p2,p3);
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_pl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Stores an object's VRAM position in the global variables named by arguments 1 (x) and 2
		/// (y); -1 or a missing argument skips that variable.
		/// </summary>
		public WaitStatus SubCommand_getpos2(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1,-1);
			int p2 = param.GetInt(2,-1);
			foreach (FeScriptObject obj in objects) {
				// Objects that are not CImage report (0,0), and because each object writes the
				// same variables, the last object in the list decides the result.
				Vector3 pos = Vector3.zero;

				FeScriptObjectCImage cimage = obj as FeScriptObjectCImage;
				if (cimage != null) {
					pos = cimage.GetVramPosition();
				}

				if (p1 != -1) {
					fesCommand.SetGlobalVariable(p1, (int)pos.x);
				}
				if (p2 != -1) {
					fesCommand.SetGlobalVariable(p2, (int)pos.y);
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_setact(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets ranges on sliders (two values) and Scroll2 objects (three values) and turns pages
		/// on log strings; each type needs its full set of arguments.
		/// </summary>
		public WaitStatus SubCommand_page(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSlider slider = obj as FeScriptObjectSlider;
				if (slider != null) {
					if (param.Length >= 3) {
						int p1 = param.GetInt(1,0);
						int p2 = param.GetInt(2,0);
						slider.SetRange(p1, p2);
					}
				} else {
					FeScriptObjectScroll2 scroll2 = obj as FeScriptObjectScroll2;
					if (scroll2 != null) {
						if (param.Length >= 4) {
							int p1 = param.GetInt(1,0);
							int p2 = param.GetInt(2,0);
							int p3 = param.GetInt(3,0);
							scroll2.SetRange(p1, p2, p3);
						}
					} else {
						FeScriptObjectLogString logString = obj as FeScriptObjectLogString;
						if (logString != null) {
							if (param.Length >= 2) {
								int p1 = param.GetInt(1,0);
								logString.MovePage(p1);
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Writes the size of the first matching type (CPlane, then CImage, then String) into the
		/// variables in arguments 1 and 2; -1 skips a variable.
		/// </summary>
		public WaitStatus SubCommand_getsize(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1,-1);
			int p2 = param.GetInt(2,-1);
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectCPlane cplane = obj as FeScriptObjectCPlane;
				if (cplane != null) {
					if (p1 != -1) {
						// Sizes are truncated to ints, so a width of 12.7 is stored as 12.
						fesCommand.SetGlobalVariable(p1, (int)cplane.Size.x);
					}
					if (p2 != -1) {
						fesCommand.SetGlobalVariable(p2, (int)cplane.Size.y);
					}
				} else {
					FeScriptObjectCImage cimage = obj as FeScriptObjectCImage;
					if (cimage != null) {
						if (p1 != -1) {
							fesCommand.SetGlobalVariable(p1, (int)cimage.Size.x);
						}
						if (p2 != -1) {
							fesCommand.SetGlobalVariable(p2, (int)cimage.Size.y);
						}
					} else {
						FeScriptObjectString str = obj as FeScriptObjectString;
						if (str != null) {
							if (p1 != -1) {
								fesCommand.SetGlobalVariable(p1, (int)str.Size.x);
							}
							if (p2 != -1) {
								fesCommand.SetGlobalVariable(p2, (int)str.Size.y);
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_ref(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_clip(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_lock(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Asks BgTable2 objects whether the entry at arguments 1 and 2 exists and stores 1 or 0 in
		/// the variable from argument 3; without argument 3 nothing is written.
		/// </summary>
		public WaitStatus SubCommand_exist(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectBgTable2 bgTable = obj as FeScriptObjectBgTable2;
				if (bgTable != null) {
					int p1 = param.GetInt(1, 0);
					int p2 = param.GetInt(2, 0);
					int p3 = param.GetInt(3, -1);
					if (p3 != -1) {
						int isExist = (bgTable.IsExist(p1, p2) ? 1 : 0);
						fesCommand.SetGlobalVariable( p3, isExist );
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Stores an object's maximum in the variable from argument 1 for log strings, BgTable2 and
		/// ChTable3; -1 or a missing argument skips the write.
		/// </summary>
		public WaitStatus SubCommand_max(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectLogString logString = obj as FeScriptObjectLogString;
				if (logString != null) {
					int p1 = param.GetInt(1,-1);
					if (p1 != -1) {
						int max = logString.GetMax();
						fesCommand.SetGlobalVariable(p1, max);
					}
				} else {
					FeScriptObjectBgTable2 bgTable = obj as FeScriptObjectBgTable2;
					if (bgTable != null) {
						int p1 = param.GetInt(1,-1);
						if (p1 != -1) {
							int max = bgTable.GetMax();
							fesCommand.SetGlobalVariable(p1, max);
						}
					} else {
						FeScriptObjectChTable3 chTable = obj as FeScriptObjectChTable3;
						if (chTable != null) {
							int p1 = param.GetInt(1,-1);
							if (p1 != -1) {
								// ChTable3 takes every argument from index 2 on as a key. Example:
								// Length 5 gives an array from arguments 2, 3 and 4.
								int[] p = new int[param.Length-2];
								for (int i=0; i<p.Length; i++) {
									p[i] = param.GetInt(i+2);
								}
								int max = chTable.GetMax(p);
								fesCommand.SetGlobalVariable(p1, max);
							}
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets the key position of CImage objects; a missing argument leaves off, x or y at false
		/// or 0.
		/// </summary>
		public WaitStatus SubCommand_keypos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				{
					FeScriptObjectCImage cimage = obj as FeScriptObjectCImage;
					if (cimage != null) {
						bool on = false;
						int x = 0;
						int y = 0;
						if (param.Length >= 2) {
							on = param.GetInt(1, 0) != 0;
						}
						if (param.Length >= 3) {
							x = param.GetInt(2, 0);
						}
						if (param.Length >= 4) {
							y = param.GetInt(3, 0);
						}
						cimage.SetKeyPosition(on, x, y);
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_attach(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getflag(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_userfont(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_channel(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_stype(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets the tone of CImage objects from arguments 1 to 3 as red, green and blue.
		/// </summary>
		public WaitStatus SubCommand_tone(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectCImage cimage = obj as FeScriptObjectCImage;
				if (cimage != null) {
					// Every channel, alpha included, starts at 100, and alpha is never changed by
					// an argument.
					Color32 col = new Color32(100,100,100,100);
					if (param.Length >= 2) {
						// The int is cast to a byte without range checks, so 300 becomes 44 and -1
						// becomes 255.
						col.r = (byte)param.GetInt(1, 100);
					}
					if (param.Length >= 3) {
						col.g = (byte)param.GetInt(2, 100);
					}
					if (param.Length >= 4) {
						col.b = (byte)param.GetInt(3, 100);
					}
					cimage.SetTone(col);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Passes the file name in argument 1 to LoadToneTable on BgTable2 objects.
		/// </summary>
		public WaitStatus SubCommand_tonetbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectBgTable2 bgTable = obj as FeScriptObjectBgTable2;
				if (bgTable != null) {
					string file = param.GetString(1);
					bgTable.LoadToneTable(file);
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Copies the current tone of BgTable2 objects into the variables from arguments 1 to 3; a
		/// missing or -1 argument skips that channel.
		/// </summary>
		public WaitStatus SubCommand_gettonetbl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectBgTable2 bgTable = obj as FeScriptObjectBgTable2;
				if (bgTable != null) {
					int variable_r = -1;
					int variable_g = -1;
					int variable_b = -1;
					if (param.Length >= 2) {
						variable_r = param.GetInt(1,-1);
					}
					if (param.Length >= 3) {
						variable_g = param.GetInt(2,-1);
					}
					if (param.Length >= 4) {
						variable_b = param.GetInt(3,-1);
					}
					Color32 col = bgTable.GetCurrentTone();
					if (variable_r != -1) {
						fesCommand.SetGlobalVariable(variable_r, col.r);
					}
					if (variable_g != -1) {
						fesCommand.SetGlobalVariable(variable_g, col.g);
					}
					if (variable_b != -1) {
						fesCommand.SetGlobalVariable(variable_b, col.b);
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_coordmode(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_setanm(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_anm(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_keyblock(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Argument 1 selects a layout setting for string and log-string objects; the String type
		/// is tried first for each object.
		/// </summary>
		public WaitStatus SubCommand_layout(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			if (param.Length >= 2) {
				string p1 = param.GetString(1);
				switch (p1) {
				// Margins come from arguments 2 to 5 in left, up, right, down order, each falling
				// back to 0.
				case "margin":
					{
						int left = param.GetInt(2, 0);
						int up = param.GetInt(3, 0);
						int right = param.GetInt(4, 0);
						int down = param.GetInt(5, 0);
						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.SetMargin(left, up, right, down);
							} else {
								FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
								if (logStr != null) {
									logStr.SetMargin(left, up, right, down);
								}
							}
						}
					}
					break;

				// Feed x and y come from arguments 2 and 3, each falling back to 0.
				case "move":
					{
						int x = param.GetInt(2, 0);
						int y = param.GetInt(3, 0);
						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.SetFeed(x, y);
							} else {
								FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
								if (logStr != null) {
									logStr.SetFeed(x, y);
								}
							}
						}
					}
					break;

				// Only String objects have a scroll speed; the frame count falls back to 10.
				case "frame":
					{
						int frame = param.GetInt(2, 10);
						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.scrollSpeed = frame;
							}
						}
					}
					break;

				// With at least two size values (Length above 3) five sizes are set; otherwise one
				// size is set, falling back to 20.
				case "size":
					if (param.Length > 3) {
						// Sizes 2 to 5 fall back to the first size. Example: "size 24 18" gives
						// 24, 18, 24, 24, 24.
						int[] sizelist = new int[5];
						sizelist[0] = param.GetInt(2, 20);
						for (int i=1; i<5; i++) {
							sizelist[i] = param.GetInt(2+i, sizelist[0]);
						}

						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.SetFontSize(sizelist[0], sizelist[1], sizelist[2], sizelist[3], sizelist[4]);
							} else {
								FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
								if (logStr != null) {
									logStr.SetFontSize(sizelist[0], sizelist[1], sizelist[2], sizelist[3], sizelist[4]);
								}
							}
						}
					} else {
						int fontSize = param.GetInt(2, 20);
						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.SetFontSize(fontSize);
							} else {
								FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
								if (logStr != null) {
									logStr.SetFontSize(fontSize);
								}
							}
						}
					}
					break;

				// Sets the ruby size from argument 2, falling back to 10.
				case "rsize":
					{
						int fontSize = param.GetInt(2, 10);
						foreach (FeScriptObject obj in objects) {
							FeScriptObjectString str = obj as FeScriptObjectString;
							if (str != null) {
								str.SetRubySize(fontSize);
							} else {
								FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
								if (logStr != null) {
									logStr.SetRubySize(fontSize);
								}
							}
						}
					}
					break;

				// An unknown setting name, like a missing one, changes nothing.
				default:
					break;
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Replaces the text of each String object with all arguments from 1 on joined by single
		/// spaces.
		/// </summary>
		public WaitStatus SubCommand_str(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					// The object is cleared before the length check, so a command with no text
					// leaves it empty.
					str.Clear();
					if (param.Length >= 2) {
						string setText = param.GetString(1);
						// Example: arguments "Hello" and "world" produce the text "Hello world".
						for (int i=2; i<param.Length; i++) {
							setText += " ";
							setText += param.GetString(i);
						}
						str.SetText( setText );
					}
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Shares SubCommand_str's behaviour in full.
		/// </summary>
		public WaitStatus SubCommand_strsj(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return SubCommand_str(fesCommand, objects, param);
		}

		/// <summary>
		/// Resets String objects, or log strings when the object is not a String.
		/// </summary>
		public WaitStatus SubCommand_reset(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					str.Reset();
				} else {
					FeScriptObjectLogString logStr = obj as FeScriptObjectLogString;
					if (logStr != null) {
						logStr.Reset();
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_locator(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_pos2(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_baseopt(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_init(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_param(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_start(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Passes only argument 1 to SetText; unlike "str" it does not clear first or join further
		/// arguments.
		/// </summary>
		public WaitStatus SubCommand_apend(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					str.SetText( param.GetString(1) );
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_apendmark(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Clears each String object; other types are ignored.
		/// </summary>
		public WaitStatus SubCommand_clear(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					str.Clear();
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// Reports whether a String object is drawing by writing 1 or 0 into local variable 0.
		/// </summary>
		public WaitStatus SubCommand_isdraw(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					bool outputing = str.IsDraw();
					// Each String object writes the same local variable, so the last one in the
					// list decides the result.
					fesCommand.SetLocalVariable(0, outputing ? 1 : 0);
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_isdrawmark(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Calls SkipScroll on each String object; other types are ignored.
		/// </summary>
		public WaitStatus SubCommand_skip(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectString str = obj as FeScriptObjectString;
				if (str != null) {
					str.SkipScroll();
				}
			}
			return emptyWaitStatus;
		}

		/// <summary>
		/// With no reference ID, or -1, CImage objects release their reference image; otherwise
		/// they take the player's graphic with that ID.
		/// </summary>
		public WaitStatus SubCommand_refex(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int vid = param.GetInt(1, -1);
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectCImage image = obj as FeScriptObjectCImage;
				if (image != null) {
					if (vid == -1) {
						image.ReleaseReferenceImage();
					} else {
						CsGraphic refImage = fesCommand.GetReferenceGraphic(vid);
						// An ID with no graphic leaves the current reference in place.
						if (refImage != null) {
							image.ReferenceImage(refImage);
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_setlog(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Fetches four values for the block in argument 1 from each log string and stores them in
		/// the variables from arguments 2 to 5.
		/// </summary>
		public WaitStatus SubCommand_blockinfo(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = -1;
			int p2 = -1;
			int p3 = -1;
			int p4 = -1;
			int p5 = -1;
			// At least two arguments are needed; with fewer the command returns before any object
			// is queried.
			if (param.Length > 2) {
				p1 = param.GetInt(1, 0);
				p2 = param.GetInt(2, -1);
				p3 = param.GetInt(3, -1);
				p4 = param.GetInt(4, -1);
				p5 = param.GetInt(5, -1);
			} else {
				return emptyWaitStatus;
			}
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectLogString log = obj as FeScriptObjectLogString;
				if (log != null) {
					int line_b, chg_ed, bkg_ed, blk_len;
					log.GetBlockInfo(p1, out line_b, out chg_ed, out bkg_ed, out blk_len);
					// Each output is optional; a -1 or missing destination skips that value.
					if (p2 != -1) {
						fesCommand.SetGlobalVariable(p2, line_b);
					}
					if (p3 != -1) {
						fesCommand.SetGlobalVariable(p3, chg_ed);
					}
					if (p4 != -1) {
						fesCommand.SetGlobalVariable(p4, bkg_ed);
					}
					if (p5 != -1) {
						fesCommand.SetGlobalVariable(p5, blk_len);
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_linecolor(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_blockcolor(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// For each log-string object, with at least three arguments, stores the value of argument
		/// 1 in the global variable numbered by argument 3.
		/// </summary>
		public WaitStatus SubCommand_lineinfo(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectLogString log = obj as FeScriptObjectLogString;
				if (log != null) {
					if (param.Length >= 4) {
						int p1 = param.GetInt(1);
						int p2 = param.GetInt(3);
						fesCommand.SetGlobalVariable(p2, p1);
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_endpos(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Reads the attribute in argument 1 from image and diff-image objects and stores its
		/// rectangle's left and top in the variables from arguments 2 and 3.
		/// </summary>
		public WaitStatus SubCommand_attr(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			int p1 = param.GetInt(1);
			int x = param.GetInt(2, -1);
			int y = param.GetInt(3, -1);
			foreach (FeScriptObject obj in objects) {
				{
					FeScriptObjectImage image = obj as FeScriptObjectImage;
					Rect rect;
					int depth;
					// Nothing is written when GetAttribute returns false; the depth it returns is
					// not stored.
					if (image != null && image.GetAttribute(p1, out rect, out depth)) {
						if (x != -1) {
							fesCommand.SetGlobalVariable(x, (int)rect.xMin);
						}
						if (y != -1) {
							fesCommand.SetGlobalVariable(y, (int)rect.yMin);
						}
					}
				}
				{
					// Runs independently of the block above, so an object matching both types
					// writes the variables twice.
					FeScriptObjectDifImage image = obj as FeScriptObjectDifImage;
					Rect rect;
					int depth;
					if (image != null && image.GetAttribute(p1, out rect, out depth)) {
						if (x != -1) {
							fesCommand.SetGlobalVariable(x, (int)rect.xMin);
						}
						if (y != -1) {
							fesCommand.SetGlobalVariable(y, (int)rect.yMin);
						}
					}
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_refparentpl(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_mag(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_time(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_userfontobj(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_delay(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_ismot(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_insert(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}
		public WaitStatus SubCommand_name(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getdiv(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_redraw(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_refcap(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_filter(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_linecnt(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getbase(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getoffset(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_drag(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_bmode(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_mode(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getfile(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_sndtag(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_strid(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_get(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// For each log-string object, with at least three arguments, copies argument 1 into the
		/// global variable numbered by argument 3, the same as "lineinfo".
		/// </summary>
		public WaitStatus SubCommand_pathinfo(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				if (obj is FeScriptObjectLogString && param.Length >= 4) {
					int p1 = param.GetInt(1);
					int p2 = param.GetInt(3);
					fesCommand.SetGlobalVariable(p2, p1);
				}
			}
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getsavestr(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		/// <summary>
		/// Sets looping on sound tables or, failing that, sound objects; as in "play", a true
		/// argument 1 turns looping off.
		/// </summary>
		public WaitStatus SubCommand_loop(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			foreach (FeScriptObject obj in objects) {
				FeScriptObjectSndTable sndTable = obj as FeScriptObjectSndTable;
				if (sndTable != null) {
					bool p1 = !param.GetBool(1,false);
					sndTable.Loop(p1);
				} else {
					FeScriptObjectSound sound = obj as FeScriptObjectSound;
					if (sound != null) {
						bool p1 = !param.GetBool(1,false);
						sound.Loop(p1);
					}
				}
			}
			return emptyWaitStatus;
		}
		public WaitStatus SubCommand_blur(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_make(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_remake(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_getsavedate(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_pause(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_crossfade(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_drawarea(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}

		public WaitStatus SubCommand_userimage(FeScriptPlayer fesCommand, List<FeScriptObject> objects, CommandParam param)
		{
			return emptyWaitStatus;
		}
	}
}
