/*
 * Turns one graphics script line, already split into words, into a NovelCommandModel whose Action
 * later drives the camera, graphic or plane controllers. QueueCommand picks the target keys and
 * copies the words from the command word onward into the shared param array. It then dispatches
 * through the inherited TryGetCommand lookup and then a table for the target's kind; graphic
 * targets fall back to a colour box or an image load, and plane targets to a colour plane. The
 * fields keys, param, paramLength and graphicType are set by QueueCommand and read by every
 * handler, so handlers must run right after it. Handlers read their arguments at queue time and
 * capture them in closures, because the Action runs later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor;
using DalraDor.Value;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Besides the inherited NovelCommands table, it holds three lookup tables, one for each kind
	/// of target: graphic, plane and camera.
	/// </summary>
	public class NovelGraphicCommand : NovelCommandTable<NovelGraphicCommand>
	{
		/// <summary>
		/// Maps words to handlers for graphic types. CommandGraphic checks it before the inherited
		/// lookup.
		/// </summary>
		private Dictionary<string, NovelCommandDelegate> GraphicCommands;
		/// <summary>
		/// Maps words to handlers for plane types. IsCommand also uses it to recognize command
		/// words.
		/// </summary>
		private Dictionary<string, NovelCommandDelegate> PlaneCommands;
		/// <summary>
		/// Maps words to handlers for camera types, consulted by CommandCs2Camera.
		/// </summary>
		private Dictionary<string, NovelCommandDelegate> CameraCommands;
		/// <summary>
		/// The kind of target for the command in progress. QueueCommand sets it, and all handlers
		/// branch on it.
		/// </summary>
		protected GraphicType graphicType;
		/// <summary>
		/// Target keys for the command in progress, in raw form: either slot numbers as text or the
		/// result of NormalizeKey. Handlers convert them with GetConvertKeyList or
		/// GetGraphicKeyParam.
		/// </summary>
		private string[] keys;

		private bool TryGetGraphicCommand(string command)
		{
			// The inherited commandDelegate is reset before the lookup. Callers invoke CallCommand
			// only after a true result.
			commandDelegate = null;
			return GraphicCommands.TryGetValue(command, out commandDelegate);
		}

		private bool TryGetPlaneCommand(string command)
		{
			commandDelegate = null;
			return PlaneCommands.TryGetValue(command, out commandDelegate);
		}

		private bool TryGetCameraCommand(string command)
		{
			commandDelegate = null;
			return CameraCommands.TryGetValue(command, out commandDelegate);
		}

		/// <summary>
		/// Decides whether the second script word is a command rather than a key list.
		/// CameraCommands is not checked, but each of its words is also a PlaneCommands key, so
		/// camera words are still recognized.
		/// </summary>
		private bool IsCommand(string command)
		{
			if (NovelCommands.ContainsKey(command))
			{
				return true;
			}
			if (GraphicCommands.ContainsKey(command))
			{
				return true;
			}
			if (PlaneCommands.ContainsKey(command))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The base initialization runs first. NovelCommands is then assigned a new dictionary,
		/// which replaces whatever the base stored there.
		/// </summary>
		protected override void _Initialize()
		{
			base._Initialize();
			// Collection initializers call Add, so a word may appear only once in each table, or
			// construction throws. The same word may appear in different tables, as "stop" does in
			// the graphic and plane tables.
			NovelCommands = new Dictionary<string, NovelCommandDelegate>
			{
				{
					"raster",
					CommandRaster
				},
				{
					"persmode",
					CommandPersmode
				},
				{
					"attr",
					CommandAttr
				},
				{
					"attr_def",
					CommandAttr_def
				},
				{
					"packpl",
					CommandPackpl
				},
				{
					"attpos",
					CommandAttpos
				},
				{
					"lipbank",
					CommandLipbank
				},
				{
					"veff",
					CommandVeff
				},
				{
					"anm",
					CommandAnm
				},
				{
					"anmset",
					CommandAnmset
				},
				{
					"anmframe",
					CommandAnmframe
				},
				{
					"attach",
					CommandAttach
				},
				{
					"loc",
					CommandLoc
				},
				{
					"skip",
					CommandSkip
				},
				{
					"plmode",
					CommandPlmode
				},
				{
					"Command",
					CommandCommand
				},
				{
					"action",
					CommandAction
				},
				{
					"wait",
					CommandWait
				},
				{
					"camera",
					CommandCamera
				},
				{
					"topmask",
					CommandTopmask
				},
				{
					"actcnv",
					CommandActcnv
				},
				{
					"autosave",
					CommandAutosave
				},
				{
					"m2eff",
					CommandM2eff
				},
				{
					"m2att",
					CommandM2att
				},
				{
					"m2fspeed",
					CommandM2fspeed
				},
				{
					"m2prmscale",
					CommandM2prmscale
				},
				{
					"m2body",
					CommandM2body
				},
				{
					"m2iner",
					CommandM2iner
				},
				{
					"m2enable_blink",
					CommandM2enable_blink
				},
				{
					"m2enable_lip",
					CommandM2enable_lip
				},
				{
					"m2splay",
					CommandM2splay
				},
				{
					"m2draw",
					CommandM2draw
				},
				{
					"m2wmot",
					CommandM2wmot
				},
				{
					"touch",
					CommandTouch
				}
			};
			// Unlike the plane and camera tables, this table has no rotation or animated-scale
			// words such as "rot", "mscale" or "arot1". Motion words all route to CommandMotion,
			// which passes the whole word list on unchanged.
			GraphicCommands = new Dictionary<string, NovelCommandDelegate>
			{
				{
					"def",
					CommandDef
				},
				{
					"blur",
					CommandBlur
				},
				{
					"mode",
					CommandMode
				},
				{
					"tone",
					CommandTone
				},
				{
					"pl",
					CommandPl
				},
				{
					"stop",
					CommandStop
				},
				{
					"base",
					CommandMotion
				},
				{
					"pos",
					CommandMotion
				},
				{
					"scale",
					CommandMotion
				},
				{
					"blend",
					CommandMotion
				},
				{
					"disp",
					CommandMotion
				},
				{
					"shift",
					CommandMotion
				},
				{
					"pri",
					CommandMotion
				},
				{
					"color",
					CommandMotion
				},
				{
					"fade",
					CommandMotion
				},
				{
					"fade2",
					CommandMotion
				},
				{
					"cfade",
					CommandMotion
				},
				{
					"move",
					CommandMotion
				},
				{
					"amove1",
					CommandMotion
				},
				{
					"amove2",
					CommandMotion
				},
				{
					"amove3",
					CommandMotion
				},
				{
					"arc",
					CommandMotion
				},
				{
					"quake",
					CommandMotion
				},
				{
					"shake",
					CommandMotion
				},
				{
					"spline",
					CommandMotion
				},
				{
					"mcquake",
					CommandMotion
				},
				{
					"mcshake",
					CommandMotion
				},
				{
					"mcspline",
					CommandMotion
				},
				{
					"mcmove",
					CommandMotion
				},
				{
					"mcfade",
					CommandMotion
				},
				{
					"mcdisp",
					CommandMotion
				},
				{
					"mcmovest",
					CommandMotion
				},
				{
					"mcarc",
					CommandMotion
				},
				{
					"m2arc",
					CommandMotion
				},
				{
					"m2fade",
					CommandMotion
				},
				{
					"m2move",
					CommandMotion
				},
				{
					"m2quake",
					CommandMotion
				},
				{
					"m2spline",
					CommandMotion
				},
				{
					"m2shake",
					CommandMotion
				},
				{
					"m2amove1",
					CommandMotion
				},
				{
					"m2amove2",
					CommandMotion
				},
				{
					"m2amove3",
					CommandMotion
				},
				{
					"m2amove1p",
					CommandMotion
				},
				{
					"m2amove2p",
					CommandMotion
				},
				{
					"m2amove3p",
					CommandMotion
				},
				{
					"m2splinep",
					CommandMotion
				}
			};
			// The plane table adds video, blend-mode and rotation/scale words to the graphic
			// motion set. It has no "def", "blur", "mode", "tone" or "pl".
			PlaneCommands = new Dictionary<string, NovelCommandDelegate>
			{
				{
					"vram",
					CommandVram
				},
				{
					"bmode",
					CommandBmode
				},
				{
					"after",
					CommandAfter
				},
				{
					"video",
					CommandVideo
				},
				{
					"vcom",
					CommandVcom
				},
				{
					"stop",
					CommandStop
				},
				{
					"base",
					CommandMotion
				},
				{
					"pos",
					CommandMotion
				},
				{
					"scale",
					CommandMotion
				},
				{
					"blend",
					CommandMotion
				},
				{
					"disp",
					CommandMotion
				},
				{
					"shift",
					CommandMotion
				},
				{
					"rot",
					CommandMotion
				},
				{
					"pri",
					CommandMotion
				},
				{
					"color",
					CommandMotion
				},
				{
					"fade",
					CommandMotion
				},
				{
					"fade2",
					CommandMotion
				},
				{
					"cfade",
					CommandMotion
				},
				{
					"move",
					CommandMotion
				},
				{
					"amove1",
					CommandMotion
				},
				{
					"amove2",
					CommandMotion
				},
				{
					"amove3",
					CommandMotion
				},
				{
					"arc",
					CommandMotion
				},
				{
					"quake",
					CommandMotion
				},
				{
					"shake",
					CommandMotion
				},
				{
					"spline",
					CommandMotion
				},
				{
					"mcquake",
					CommandMotion
				},
				{
					"mcshake",
					CommandMotion
				},
				{
					"mcspline",
					CommandMotion
				},
				{
					"mcmove",
					CommandMotion
				},
				{
					"mcfade",
					CommandMotion
				},
				{
					"mcdisp",
					CommandMotion
				},
				{
					"mcmovest",
					CommandMotion
				},
				{
					"mcarc",
					CommandMotion
				},
				{
					"m2arc",
					CommandMotion
				},
				{
					"m2fade",
					CommandMotion
				},
				{
					"m2move",
					CommandMotion
				},
				{
					"m2quake",
					CommandMotion
				},
				{
					"m2spline",
					CommandMotion
				},
				{
					"m2shake",
					CommandMotion
				},
				{
					"m2amove1",
					CommandMotion
				},
				{
					"m2amove2",
					CommandMotion
				},
				{
					"m2amove3",
					CommandMotion
				},
				{
					"m2amove1p",
					CommandMotion
				},
				{
					"m2amove2p",
					CommandMotion
				},
				{
					"m2amove3p",
					CommandMotion
				},
				{
					"m2splinep",
					CommandMotion
				},
				{
					"mscale",
					CommandMotion
				},
				{
					"spline_s",
					CommandMotion
				},
				{
					"mrot",
					CommandMotion
				},
				{
					"spline_r",
					CommandMotion
				},
				{
					"pend",
					CommandMotion
				},
				{
					"ascale1",
					CommandMotion
				},
				{
					"ascale2",
					CommandMotion
				},
				{
					"ascale3",
					CommandMotion
				},
				{
					"arot1",
					CommandMotion
				},
				{
					"arot2",
					CommandMotion
				},
				{
					"arot3",
					CommandMotion
				},
				{
					"mcrot",
					CommandMotion
				},
				{
					"mcscale",
					CommandMotion
				},
				{
					"mcscalecos",
					CommandMotion
				},
				{
					"mcscalesin",
					CommandMotion
				},
				{
					"mcspline_r",
					CommandMotion
				},
				{
					"mcspline_s",
					CommandMotion
				},
				{
					"mccfade",
					CommandMotion
				},
				{
					"mcpend",
					CommandMotion
				},
				{
					"m2cfade",
					CommandMotion
				},
				{
					"m2spline_s",
					CommandMotion
				},
				{
					"m2spline_r",
					CommandMotion
				},
				{
					"m2rot",
					CommandMotion
				},
				{
					"m2rotc",
					CommandMotion
				},
				{
					"m2scale",
					CommandMotion
				},
				{
					"m2pend",
					CommandMotion
				},
				{
					"m2ascale1",
					CommandMotion
				},
				{
					"m2ascale2",
					CommandMotion
				},
				{
					"m2ascale3",
					CommandMotion
				},
				{
					"m2ascale1p",
					CommandMotion
				},
				{
					"m2ascale2p",
					CommandMotion
				},
				{
					"m2ascale3p",
					CommandMotion
				}
			};
			// Every camera word routes to CommandMotion. A camera word with no entry here or in
			// the inherited lookup yields a null model.
			CameraCommands = new Dictionary<string, NovelCommandDelegate>
			{
				{
					"pos",
					CommandMotion
				},
				{
					"scale",
					CommandMotion
				},
				{
					"rot",
					CommandMotion
				},
				{
					"move",
					CommandMotion
				},
				{
					"amove1",
					CommandMotion
				},
				{
					"amove2",
					CommandMotion
				},
				{
					"amove3",
					CommandMotion
				},
				{
					"arc",
					CommandMotion
				},
				{
					"quake",
					CommandMotion
				},
				{
					"shake",
					CommandMotion
				},
				{
					"spline",
					CommandMotion
				},
				{
					"mcquake",
					CommandMotion
				},
				{
					"mcshake",
					CommandMotion
				},
				{
					"mcspline",
					CommandMotion
				},
				{
					"mcmove",
					CommandMotion
				},
				{
					"mcmovest",
					CommandMotion
				},
				{
					"mcarc",
					CommandMotion
				},
				{
					"m2arc",
					CommandMotion
				},
				{
					"m2move",
					CommandMotion
				},
				{
					"m2quake",
					CommandMotion
				},
				{
					"m2spline",
					CommandMotion
				},
				{
					"m2shake",
					CommandMotion
				},
				{
					"m2amove1",
					CommandMotion
				},
				{
					"m2amove2",
					CommandMotion
				},
				{
					"m2amove3",
					CommandMotion
				},
				{
					"m2amove1p",
					CommandMotion
				},
				{
					"m2amove2p",
					CommandMotion
				},
				{
					"m2amove3p",
					CommandMotion
				},
				{
					"m2splinep",
					CommandMotion
				},
				{
					"mscale",
					CommandMotion
				},
				{
					"spline_s",
					CommandMotion
				},
				{
					"mrot",
					CommandMotion
				},
				{
					"spline_r",
					CommandMotion
				},
				{
					"pend",
					CommandMotion
				},
				{
					"ascale1",
					CommandMotion
				},
				{
					"ascale2",
					CommandMotion
				},
				{
					"ascale3",
					CommandMotion
				},
				{
					"arot1",
					CommandMotion
				},
				{
					"arot2",
					CommandMotion
				},
				{
					"arot3",
					CommandMotion
				},
				{
					"mcrot",
					CommandMotion
				},
				{
					"mcscale",
					CommandMotion
				},
				{
					"mcscalecos",
					CommandMotion
				},
				{
					"mcscalesin",
					CommandMotion
				},
				{
					"mcspline_r",
					CommandMotion
				},
				{
					"mcspline_s",
					CommandMotion
				},
				{
					"mcpend",
					CommandMotion
				},
				{
					"m2spline_s",
					CommandMotion
				},
				{
					"m2spline_r",
					CommandMotion
				},
				{
					"m2rot",
					CommandMotion
				},
				{
					"m2rotc",
					CommandMotion
				},
				{
					"m2scale",
					CommandMotion
				},
				{
					"m2pend",
					CommandMotion
				},
				{
					"m2ascale1",
					CommandMotion
				},
				{
					"m2ascale2",
					CommandMotion
				},
				{
					"m2ascale3",
					CommandMotion
				},
				{
					"m2ascale1p",
					CommandMotion
				},
				{
					"m2ascale2p",
					CommandMotion
				},
				{
					"m2ascale3p",
					CommandMotion
				}
			};
		}

		/// <summary>
		/// Resolves a script word such as "layer 3" to a plane key string. Only the last
		/// space-separated word is read, through GetParamInt with a default of -1. An index outside
		/// 0..PlaneCount-1 gives null.
		/// </summary>
		private string GetPlaneKeyParam(string key)
		{
			int planeKeyIndex = GetPlaneKeyIndex(key);
			if (planeKeyIndex < 0 || planeKeyIndex >= cs2Data.PlaneCount)
			{
				return null;
			}
			return planeManager.GetKeyString(planeKeyIndex);
		}

		/// <summary>
		/// Reads from the keys field, not from param, so index 0 means the first target key.
		/// </summary>
		private string GetPlaneKeyParam(int index)
		{
			return GetPlaneKeyParam(keys[index]);
		}

		private int GetPlaneKeyIndex(string key)
		{
			// For "a b 2" the split gives three words, and "2" is the one resolved.
			string[] words = key.Split(' ');
			if (words.Length == 0)
			{
				return -1;
			}
			return SingletonClass<VariableData>.Instance.GetParamInt(-1, words[words.Length - 1]);
		}

		/// <summary>
		/// An out-of-range index into keys gives null instead of throwing.
		/// </summary>
		private string GetGraphicKeyParam(GraphicType graphicType, int index)
		{
			if (index < 0 || index >= keys.Length)
			{
				return null;
			}
			return GetGraphicKeyParam(graphicType, keys[index]);
		}

		private string GetGraphicKeyParam(GraphicType graphicType, string key)
		{
			// The key is resolved with GetParamInt, defaulting to -1. The slot must lie in
			// 0..GraphicCount-1 for cs2Data, or null is returned.
			int slot = SingletonClass<VariableData>.Instance.GetParamInt(-1, key);
			if (slot < 0 || slot >= cs2Data.GraphicCount)
			{
				return null;
			}
			return graphicManager.GetKeyString(graphicType, slot);
		}

		/// <summary>
		/// Converts every target key through graphicManager, using the current graphicType. It is
		/// used for plane and camera targets as well as graphics. The list keeps the order of keys.
		/// </summary>
		private List<string> GetConvertKeyList()
		{
			List<string> list = new List<string>();
			foreach (string key in keys)
			{
				list.Add(graphicManager.GetKeyString(graphicType, key));
			}
			return list;
		}

		public NovelCommandModel QueueCommand(GraphicType graphicType, string[] param)
		{
			NovelCommandModel model = null;
			// Handlers read base.NovelCommand inside their Actions, so it is refreshed from the
			// player before any dispatch.
			base.NovelCommand = cs2Player.novelCommand;
			this.graphicType = graphicType;
			// A line with only the type word, such as "cg", clears every target of that type.
			if (param.Length <= 1)
			{
				return CommandGraphicAllClear();
			}
			int top;
			// A command word in second place means no keys were named, so the command applies to
			// every slot. For a MaxCount of 3, keys become "0", "1" and "2", and the command word
			// sits at index 1.
			if (IsCommand(param[1]))
			{
				int count = this.graphicType.MaxCount();
				keys = new string[count];
				for (int i = 0; i < count; i++)
				{
					keys[i] = i.ToString();
				}
				top = 1;
			}
			else
			{
				// Otherwise the second word names the targets. A line with nothing after the keys
				// clears those targets, or does nothing if NormalizeKey gave no keys.
				keys = NormalizeKey(param[1]).ToArray();
				if (param.Length <= 2)
				{
					if (keys.Length != 0)
					{
						return CommandGraphicClear();
					}
					return null;
				}
				top = 2;
			}
			// this.param keeps the command word at index 0, so handlers read their arguments from
			// index 1. For "cg 0 pos 10 20", it becomes ["pos", "10", "20"] with paramLength 3.
			this.param = new string[param.Length - top];
			paramLength = this.param.Length;
			Array.Copy(param, top, this.param, 0, paramLength);
			if (TryGetCommand(param[top]))
			{
				CallCommand(base.NovelCommand, this.param, out model);
				return model;
			}
			// Falls through to the table for the target's kind once the inherited lookup has no
			// match.
			if (this.graphicType.IsCamera())
			{
				return CommandCs2Camera();
			}
			if (this.graphicType.IsGraphic())
			{
				return CommandGraphic();
			}
			return CommandPlane();
		}

		private NovelCommandModel CommandGraphicAllClear()
		{
			NovelCommandModel novelCommandModel = CreateModel();
			if (graphicType.IsCamera())
			{
				novelCommandModel.Action = delegate
				{
					cameraController.CommandClearAll();
				};
			}
			else if (graphicType.IsGraphic())
			{
				// The type is copied into a local because the Action runs later, when a newer
				// QueueCommand may have changed the graphicType field.
				GraphicType type = graphicType;
				novelCommandModel.Action = delegate
				{
					graphicController.CommandClearAll(type);
				};
			}
			else
			{
				novelCommandModel.Action = delegate
				{
					// The plane keys are read when the Action runs, not when it is queued, and
					// written into the shared keys field before ResetPlane.
					int count = planeManager.Keys.Count;
					keys = new string[count];
					planeManager.Keys.CopyTo(keys, 0);
					cs2Data.ResetPlane(keys);
				};
			}
			return novelCommandModel;
		}

		private NovelCommandModel CommandGraphicClear()
		{
			NovelCommandModel novelCommandModel = CreateModel();
			// The converted keys are captured now, because the keys field may be replaced before
			// the Action runs.
			string[] keys = GetConvertKeyList().ToArray();
			if (graphicType.IsCamera())
			{
				novelCommandModel.Action = delegate
				{
					cameraController.CommandClear(keys);
				};
			}
			else if (graphicType.IsGraphic())
			{
				novelCommandModel.Action = delegate
				{
					graphicController.CommandClear(keys);
				};
			}
			else
			{
				novelCommandModel.Action = delegate
				{
					cs2Data.ResetPlane(keys);
				};
			}
			return novelCommandModel;
		}

		/// <summary>
		/// Tries the graphic table first, then the inherited lookup, then a number as a colour. Any
		/// other word is taken as an image file name and handed to CommandLoad.
		/// </summary>
		private NovelCommandModel CommandGraphic()
		{
			NovelCommandModel model = null;
			string word = param[0];
			if (TryGetGraphicCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			if (TryGetCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			// IsOK tells whether this read succeeded; only then is the word a colour.
			uint paramColor = (uint)SingletonClass<VariableData>.Instance.GetParamInt(0, word);
			if (SingletonClass<VariableData>.Instance.IsOK)
			{
				return CommandColorImage(paramColor);
			}
			return CommandLoad();
		}

		/// <summary>
		/// Same order as CommandGraphic, but with a colour plane as the last choice. A word that is
		/// not a number yields a null model.
		/// </summary>
		private NovelCommandModel CommandPlane()
		{
			NovelCommandModel model = null;
			string word = param[0];
			if (TryGetPlaneCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			if (TryGetCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			uint paramColor = (uint)SingletonClass<VariableData>.Instance.GetParamInt(0, word);
			if (SingletonClass<VariableData>.Instance.IsOK)
			{
				return CommandColorPlane(paramColor);
			}
			return model;
		}

		/// <summary>
		/// Cameras have no fallback: a word found in neither lookup yields null.
		/// </summary>
		private NovelCommandModel CommandCs2Camera()
		{
			NovelCommandModel model = null;
			string word = param[0];
			if (TryGetCameraCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			if (TryGetCommand(word))
			{
				CallCommand(base.NovelCommand, param, out model);
				return model;
			}
			return model;
		}

		public NovelCommandModel CommandDelay()
		{
			return null;
		}

		public NovelCommandModel CommandGet()
		{
			return null;
		}

		public NovelCommandModel CommandClone()
		{
			return null;
		}

		/// <summary>
		/// Loads file param[0] into the first key only. The first argument starting with a
		/// backslash is a flip attribute; argumentCount limits how many of param[1..3] become position
		/// values. For "bg01 100 200 0 3" this gives motion "pos 100 200 0" and the plane from "3".
		/// </summary>
		public NovelCommandModel CommandLoad()
		{
			Color32 tone;
			string planeKey = null;
			ImageFlipAttribute flipAttribute = null;
			GraphicType graphicType = this.graphicType;
			// Only the first target key receives the image, even when several keys were named.
			string key = GetGraphicKeyParam(graphicType, 0);
			string fileName = param[0];
			int flipIndex = -1;
			for (int i = 0; i < paramLength; i++)
			{
				// Reads the first character, so the first backslash argument wins and any later
				// ones are ignored.
				if (param[i][0] == '\\')
				{
					flipIndex = i;
					break;
				}
			}
			// The count leaves out the file name. A flip attribute at index 2 cuts it to 1, so
			// only param[1] becomes a position. A flip at index 0 makes it negative, and no
			// position is built.
			int argumentCount = paramLength - 1;
			if (flipIndex != -1)
			{
				argumentCount = flipIndex - 1;
			}
			string[] spos = null;
			if (argumentCount > 0)
			{
				if (argumentCount >= 3)
				{
					spos = new string[4];
					spos[1] = param[1];
					spos[2] = param[2];
					spos[3] = param[3];
				}
				else if (argumentCount >= 2)
				{
					spos = new string[3];
					spos[1] = param[1];
					spos[2] = param[2];
				}
				else if (argumentCount >= 1)
				{
					spos = new string[2];
					spos[1] = param[1];
				}
				if (spos != null)
				{
					spos[0] = "pos";
				}
				// The plane key comes from param[4], or from param[3] when argumentCount is exactly 3.
				if (argumentCount >= 4)
				{
					planeKey = GetPlaneKeyParam(param[4]);
				}
				else if (argumentCount >= 3)
				{
					planeKey = GetPlaneKeyParam(param[3]);
				}
			}
			if (flipIndex != -1)
			{
				flipAttribute = new ImageFlipAttribute();
				// A flip string that ImageFlipAttribute rejects is dropped rather than passed on.
				if (!flipAttribute.Set(param[flipIndex]))
				{
					flipAttribute = null;
				}
			}
			bool settone = false;
			tone = default;
			// The tone table is consulted by file name only when it is enabled. Its channels are
			// percentages, and the Action divides them by 100, so 50 becomes 0.5.
			if (cs2Data.enableToneTable && cs2Data.bgToneTable.GetFromFile(fileName, out tone))
			{
				settone = true;
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				cs2Data.imageRegistTable.RegistFile(fileName);
				// With modeJump set, the preload variants are used: CommandPreLoad, and
				// PresetLinkPlane in place of SetLinkPlane. Face graphics are not passed to the
				// message window on this path.
				if (base.NovelCommand.modeJump)
				{
					graphicController.CommandPreLoad(key, fileName, flipAttribute);
					if (spos != null)
					{
						graphicController.CommandMotion(key, string.Join(" ", spos));
					}
					if (settone && graphicManager[key].enableAutoTone)
					{
						// The file's tone is applied to every Cg key, not only to the key being
						// loaded.
						IReadOnlyList<string> typeKeys = graphicManager.GetTypeKeys(GraphicType.Cg);
						Color toneColor = new Color(tone.r / 100f, tone.g / 100f, tone.b / 100f, tone.a / 100f);
						foreach (string item in typeKeys)
						{
							graphicController.CommandPreTone(item, toneColor);
						}
					}
					if (planeKey != null)
					{
						graphicManager[key].PresetLinkPlane(planeKey);
					}
				}
				else
				{
					graphicController.CommandLoad(key, fileName, flipAttribute);
					CsGraphic csGraphic = graphicManager[key];
					// A face graphic is handed to the message window, and no position, tone or
					// plane link is applied to it.
					if (graphicType.IsFace())
					{
						cs2Data.messageWindow.SetFace(csGraphic.referenceId, csGraphic);
					}
					else
					{
						if (spos != null)
						{
							graphicController.CommandMotion(key, string.Join(" ", spos));
						}
						if (settone && csGraphic.enableAutoTone)
						{
							IReadOnlyList<string> typeKeys = graphicManager.GetTypeKeys(GraphicType.Cg);
							Color toneColor = new Color(tone.r / 100f, tone.g / 100f, tone.b / 100f, tone.a / 100f);
							foreach (string item in typeKeys)
							{
								graphicController.CommandPreTone(item, toneColor);
							}
						}
						if (planeKey != null)
						{
							graphicManager[key].SetLinkPlane(planeKey);
						}
					}
				}
				// Any Cg load raises cs2Data.updateImage, whichever branch ran.
				if (graphicType == GraphicType.Cg)
				{
					cs2Data.updateImage = true;
				}
			};
			// The file is registered on the model at queue time, outside the Action, under the
			// "IMAGE" tag.
			novelCommandModel.AddFile("IMAGE", fileName);
			return novelCommandModel;
		}

		public NovelCommandModel CommandColorImage(uint color)
		{
			Color32 col;
			// Only the first target key is used. The default size is its linked plane's size, read
			// at queue time.
			string key = GetGraphicKeyParam(graphicType, 0);
			Vector2 size = graphicManager[key].GetLinkPlaneSize();
			col = default;
			// The lowest byte is red. 0xFF102030 gives r=0x30, g=0x20, b=0x10, a=0xFF.
			// CommandColorPlane unpacks the same value with red and blue swapped.
			col.r = (byte)(color & 0xFFu);
			col.g = (byte)((color & 0xFF00u) >> 8);
			col.b = (byte)((color & 0xFF0000u) >> 16);
			col.a = (byte)((color & 0xFF000000u) >> 24);
			// Arguments 1 and 2 override width and height, and argument 3 names a plane to link.
			// For example, "0xFF000000 640 480" gives a 640×480 box.
			if (paramLength > 1)
			{
				size.x = GetIntParam(1, (int)size.x);
			}
			if (paramLength > 2)
			{
				size.y = GetIntParam(2, (int)size.y);
			}
			string planeKey = null;
			if (paramLength > 3)
			{
				planeKey = GetPlaneKeyParam(param[3]);
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				graphicController.CommandColorBox(key, col, size);
				if (planeKey != null)
				{
					graphicManager[key].SetLinkPlane(planeKey);
				}
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandDef()
		{
			return null;
		}

		public NovelCommandModel CommandBlur()
		{
			if (!graphicType.IsGraphic())
			{
				return null;
			}
			string key = GetGraphicKeyParam(graphicType, 0);
			// With no argument the level is 1. With an argument that GetIntParam cannot read, the
			// level is 0. The integer becomes a float.
			float level = 1f;
			if (paramLength >= 2)
			{
				level = GetIntParam(1, 0);
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				graphicController.CommandBlur(key, level);
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandMode()
		{
			if (!graphicType.IsGraphic())
			{
				return null;
			}
			string key = GetGraphicKeyParam(graphicType, 0);
			CsGraphic.ColorMode mode = CsGraphic.ColorMode.Normal;
			// An argument other than "mono", "sepia" or "np", or no argument at all, leaves
			// Normal, so a bare "mode" resets the colour mode.
			if (paramLength >= 2)
			{
				string stringParam = GetStringParam(1);
				if (stringParam != null)
				{
					switch (stringParam)
					{
					case "mono":
						mode = CsGraphic.ColorMode.Mono;
						break;
					case "sepia":
						mode = CsGraphic.ColorMode.Sepia;
						break;
					case "np":
						mode = CsGraphic.ColorMode.NP;
						break;
					}
				}
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				graphicController.CommandMode(key, mode);
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandTone()
		{
			Color tone;
			if (graphicType == GraphicType.Pl)
			{
				return null;
			}
			string key = GetGraphicKeyParam(graphicType, 0);
			bool reset = false;
			// With no arguments the tone is white at full alpha, and reset is passed to
			// CommandTone.
			if (paramLength <= 1)
			{
				tone = new Color(1f, 1f, 1f, 1f);
				reset = true;
			}
			else if (paramLength == 2)
			{
				// A single argument names an entry in bgToneTable, whose channels are percentages
				// scaled by 0.01.
				string stringParam = GetStringParam(1);
				cs2Data.bgToneTable.GetFromTable(stringParam, out var table);
				tone.r = table.r * 0.01f;
				tone.g = table.g * 0.01f;
				tone.b = table.b * 0.01f;
				tone.a = table.a * 0.01f;
			}
			else
			{
				// Each component starts at 100 before the script values are copied in. For "tone
				// 50 100 100", red becomes 0.5 and the other channels 1.0.
				Vector4 vector = new Vector4(100f, 100f, 100f, 100f);
				GetVectorParam(1, 4).Copy(ref vector);
				tone = vector;
				tone.r *= 0.01f;
				tone.g *= 0.01f;
				tone.b *= 0.01f;
				tone.a *= 0.01f;
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				// PreTone is applied before Tone, with the same colour, on the first target key.
				graphicController.CommandPreTone(key, tone);
				graphicController.CommandTone(key, tone, reset);
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandColorPlane(uint color)
		{
			Color32 col;
			// The default size is the full screen resolution. Arguments 1 and 2 override width and
			// height.
			Vector2 size = SingletonClass<SystemData>.Instance.ScreenResolution;
			col = default;
			// The lowest byte is blue here, so 0xFF102030 gives b=0x30, g=0x20, r=0x10, a=0xFF.
			col.b = (byte)(color & 0xFFu);
			col.g = (byte)((color & 0xFF00u) >> 8);
			col.r = (byte)((color & 0xFF0000u) >> 16);
			col.a = (byte)((color & 0xFF000000u) >> 24);
			if (paramLength > 1)
			{
				size.x = GetIntParam(1, (int)size.x);
			}
			if (paramLength > 2)
			{
				size.y = GetIntParam(2, (int)size.y);
			}
			string key = GetPlaneKeyParam(0);
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				// The index is resolved again when the Action runs, and a negative result skips
				// the whole setup.
				int planeKeyIndex = GetPlaneKeyIndex(key);
				if (planeKeyIndex >= 0)
				{
					planeController.CommandColorPlane(key, size, col);
					CsPlaneBase ptr = planeManager[key];
					if (ptr != null)
					{
						cs2Data.layerGroup.Add(ptr);
					}
					// The depth grows with the plane index: index 2 gives z = 2×1000 + 5000 =
					// 7000.
					Vector3 pos = new Vector3(0f, 0f, planeKeyIndex * 1000 + 5000);
					Vector3 rot = new Vector3(0f, 0f, 0f);
					planeController.InsertDefaultParam(key, pos, rot);
				}
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandRectanglePlane()
		{
			return null;
		}

		public NovelCommandModel CommandRepeatPlane()
		{
			return null;
		}

		public NovelCommandModel CommandSpecialPlane()
		{
			return null;
		}

		public NovelCommandModel CommandVram()
		{
			return null;
		}

		public NovelCommandModel CommandBmode()
		{
			NovelCommandModel novelCommandModel = CreateModel();
			string[] keys = GetConvertKeyList().ToArray();
			CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;
			if (param.Length >= 2)
			{
				// Codes 0 to 5 map to Normal, Add1, Add2, Multiple, Inversion and Double. Any
				// other code, or no argument, gives Normal.
				switch (GetIntParam(1, 0))
				{
				case 0:
					blendMode = CsPlaneBase.BlendMode.Normal;
					break;
				case 1:
					blendMode = CsPlaneBase.BlendMode.Add1;
					break;
				case 2:
					blendMode = CsPlaneBase.BlendMode.Add2;
					break;
				case 3:
					blendMode = CsPlaneBase.BlendMode.Multiple;
					break;
				case 4:
					blendMode = CsPlaneBase.BlendMode.Inversion;
					break;
				case 5:
					blendMode = CsPlaneBase.BlendMode.Double;
					break;
				default:
					blendMode = CsPlaneBase.BlendMode.Normal;
					break;
				}
			}
			novelCommandModel.Action = delegate
			{
				foreach (string key in keys)
				{
					// Keys whose plane index does not resolve are skipped one by one, so the other
					// keys still get the blend mode.
					if (GetPlaneKeyIndex(key) >= 0)
					{
						planeController.CommandBlendMode(key, blendMode);
					}
				}
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandAfter()
		{
			return null;
		}

		public NovelCommandModel CommandVideo()
		{
			Vector3 def;
			string moviefile = null;
			if (paramLength > 1)
			{
				moviefile = GetStringParam(1);
			}
			// The movie file comes from param[1]. Without it, no model is made.
			if (string.IsNullOrEmpty(moviefile))
			{
				return null;
			}
			string key = GetPlaneKeyParam(0);
			CsPlaneBase plane = planeManager[key];
			if (plane != null)
			{
				// The default vector is the plane's current position. If the plane does not exist
				// yet, it is the screen centre, such as (960, 540, 0) for 1920×1080.
				def = plane.Status.Position;
			}
			else
			{
				def = new Vector3(SingletonClass<SystemData>.Instance.ScreenResolution.x / 2f, SingletonClass<SystemData>.Instance.ScreenResolution.y / 2f, 0f);
			}
			// Script values from index 2 on replace parts of the default through VectorMask.Copy.
			VectorMask vectorParam = GetVectorParam(2, 4);
			if (vectorParam != null)
			{
				vectorParam.Copy(ref def);
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				int planeKeyIndex = GetPlaneKeyIndex(key);
				if (planeKeyIndex >= 0)
				{
					planeController.CommandVideoPlane(key, moviefile);
					plane = planeManager[key];
					if (plane != null)
					{
						cs2Data.layerGroup.Add(plane);
					}
					Vector3 pos = new Vector3(0f, 0f, planeKeyIndex * 1000 + 5000);
					// The vector from the script goes in as the third argument, where
					// CommandColorPlane passes a zero vector. The depth follows the same
					// index×1000+5000 rule.
					planeController.InsertDefaultParam(key, pos, def);
				}
			};
			return novelCommandModel;
		}

		/// <summary>
		/// Subcommands are "play n", "stop" and "vol p". Any other word does nothing. The volume is
		/// a percentage, so 50 becomes 0.5. A missing number is 0.
		/// </summary>
		public NovelCommandModel CommandVcom()
		{
			string com = null;
			if (paramLength > 1)
			{
				com = GetStringParam(1);
			}
			if (string.IsNullOrEmpty(com))
			{
				return null;
			}
			string key = GetPlaneKeyParam(0);
			// A non-empty command word means paramLength is at least 2, so the array size is never
			// negative. The array holds the words after the subcommand.
			string[] arguments = new string[paramLength - 2];
			for (int i = 0; i < paramLength - 2; i++)
			{
				arguments[i] = GetStringParam(i + 2);
			}
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				// The plane is looked up when the Action runs. If it is missing or not a video
				// plane, nothing happens.
				if (planeManager[key] is CsVideoPlane csVideoPlane && com != null)
				{
					string text = com;
					int number;
					if (!(text == "play"))
					{
						if (!(text == "stop"))
						{
							if (!(text == "vol"))
							{
								return;
							}
						}
						else
						{
							csVideoPlane.StopVideo();
							return;
						}
					}
					else
					{
						number = SingletonClass<VariableData>.Instance.GetParamInt(0, arguments.Length > 0 ? arguments[0] : null);
						csVideoPlane.PlayVideo(number);
						return;
					}
					// Only "vol" reaches here, since "play" and "stop" return earlier and any
					// other word returns at once. For "vol 80", the volume is 0.8.
					number = SingletonClass<VariableData>.Instance.GetParamInt(0, arguments.Length > 0 ? arguments[0] : null);
					float volume = number / 100f;
					csVideoPlane.SetVolume(volume);
				}
			};
			return novelCommandModel;
		}

		public NovelCommandModel CommandPl()
		{
			NovelCommandModel novelCommandModel = CreateModel();
			string[] keys = GetConvertKeyList().ToArray();
			string planeKey = null;
			// param[1] names the plane to link. Without it, planeKey stays null and that null goes
			// to CommandPl for every key.
			if (param.Length >= 2)
			{
				planeKey = GetPlaneKeyParam(param[1]);
			}
			// Only graphic types get an Action. For other types, the model is returned without
			// one.
			if (graphicType.IsGraphic())
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						graphicController.CommandPl(key, planeKey);
					}
				};
			}
			return novelCommandModel;
		}

		public NovelCommandModel CommandMotion()
		{
			// Through QueueCommand, paramLength is always at least 1, since the command word
			// itself is kept.
			if (paramLength < 1)
			{
				return null;
			}
			NovelCommandModel novelCommandModel = CreateModel();
			string[] keys = GetConvertKeyList().ToArray();
			// The command word is kept in the string, so for "move 100 200 30" each controller
			// receives "move 100 200 30" and parses the motion name itself.
			string motionParam = string.Join(" ", param, 0, paramLength);
			if (graphicType.IsCamera())
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						cameraController.CommandMotion(key, motionParam);
					}
				};
			}
			else if (graphicType.IsGraphic())
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						graphicController.CommandMotion(key, motionParam);
					}
				};
			}
			else
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						planeController.CommandMotion(key, motionParam);
					}
				};
			}
			return novelCommandModel;
		}

		/// <summary>
		/// The converted keys are captured now, and each one is stopped on the controller for the
		/// target's kind.
		/// </summary>
		public NovelCommandModel CommandStop()
		{
			NovelCommandModel novelCommandModel = CreateModel();
			string[] keys = GetConvertKeyList().ToArray();
			if (graphicType.IsCamera())
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						cameraController.CommandStop(key);
					}
				};
			}
			else if (graphicType.IsGraphic())
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						graphicController.CommandStop(key);
					}
				};
			}
			else
			{
				novelCommandModel.Action = delegate
				{
					foreach (string key in keys)
					{
						planeController.CommandStop(key);
					}
				};
			}
			return novelCommandModel;
		}

		private NovelCommandModel CommandRaster()
		{
			return null;
		}

		private NovelCommandModel CommandPersmode()
		{
			return null;
		}

		private NovelCommandModel CommandAttr()
		{
			if (param.Length < 2)
			{
				return null;
			}
			// param[1] is the attribute id. Arguments 2 to 6 are IntVariable indices that receive
			// x, y, width, height and colour. A missing index defaults to -1, and that value is
			// then skipped.
			int id = GetIntParam(1, 0);
			int varX = GetIntParam(2, -1);
			int varY = GetIntParam(3, -1);
			int varWidth = GetIntParam(4, -1);
			int varHeight = GetIntParam(5, -1);
			int varColor = GetIntParam(6, -1);
			string[] keys = GetConvertKeyList().ToArray();
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				// Every key writes into the same variables, so with several keys the values of the
				// last key remain.
				foreach (string key in keys)
				{
					ValueData data = SingletonClass<VariableData>.Instance.Data;
					graphicController.CommandAttr(ExpansionVariableKey(key), id, out var x, out var y, out var width, out var height, out var color);
					if (varX != -1)
					{
						data.IntVariable[varX] = x;
					}
					if (varY != -1)
					{
						data.IntVariable[varY] = y;
					}
					if (varWidth != -1)
					{
						data.IntVariable[varWidth] = width;
					}
					if (varHeight != -1)
					{
						data.IntVariable[varHeight] = height;
					}
					if (varColor != -1)
					{
						data.IntVariable[varColor] = color;
					}
				}
			};
			return novelCommandModel;
		}

		private NovelCommandModel CommandPackpl()
		{
			return null;
		}

		private NovelCommandModel CommandAttpos()
		{
			if (param.Length < 2)
			{
				return null;
			}
			// Same pattern as CommandAttr, with only x and y stored. With several keys, the last
			// key's values remain.
			int id = GetIntParam(1, 0);
			int varX = GetIntParam(2, -1);
			int varY = GetIntParam(3, -1);
			string[] keys = GetConvertKeyList().ToArray();
			NovelCommandModel novelCommandModel = CreateModel();
			novelCommandModel.Action = delegate
			{
				foreach (string key in keys)
				{
					// Each key is passed through ExpansionVariableKey before the controller call.
					graphicController.CommandAttpos(ExpansionVariableKey(key), id, out var x, out var y);
					ValueData data = SingletonClass<VariableData>.Instance.Data;
					if (varX != -1)
					{
						data.IntVariable[varX] = x;
					}
					if (varY != -1)
					{
						data.IntVariable[varY] = y;
					}
				}
			};
			return novelCommandModel;
		}

		private NovelCommandModel CommandLipbank()
		{
			return null;
		}

		private NovelCommandModel CommandVeff()
		{
			return null;
		}

		private NovelCommandModel CommandAnm()
		{
			return null;
		}

		private NovelCommandModel CommandAnmset()
		{
			return null;
		}

		private NovelCommandModel CommandAnmframe()
		{
			return null;
		}

		private NovelCommandModel CommandAttach()
		{
			return null;
		}

		private NovelCommandModel CommandLoc()
		{
			return null;
		}

		private NovelCommandModel CommandSkip()
		{
			return null;
		}

		private NovelCommandModel CommandPlmode()
		{
			return null;
		}

		private NovelCommandModel CommandCommand()
		{
			return null;
		}

		private NovelCommandModel CommandAction()
		{
			return null;
		}

		private NovelCommandModel CommandWait()
		{
			return null;
		}

		/// <summary>
		/// Reached through the "camera" word in NovelCommands, and produces no model.
		/// </summary>
		private NovelCommandModel CommandCamera()
		{
			return null;
		}

		private NovelCommandModel CommandTopmask()
		{
			return null;
		}

		private NovelCommandModel CommandActcnv()
		{
			return null;
		}

		private NovelCommandModel CommandAutosave()
		{
			return null;
		}

		private NovelCommandModel CommandM2eff()
		{
			return null;
		}

		private NovelCommandModel CommandM2att()
		{
			return null;
		}

		private NovelCommandModel CommandM2fspeed()
		{
			return null;
		}

		private NovelCommandModel CommandM2prmscale()
		{
			return null;
		}

		private NovelCommandModel CommandM2body()
		{
			return null;
		}

		private NovelCommandModel CommandM2iner()
		{
			return null;
		}

		private NovelCommandModel CommandM2enable_blink()
		{
			return null;
		}

		private NovelCommandModel CommandM2enable_lip()
		{
			return null;
		}

		private NovelCommandModel CommandM2splay()
		{
			return null;
		}

		private NovelCommandModel CommandM2draw()
		{
			return null;
		}

		private NovelCommandModel CommandM2wmot()
		{
			return null;
		}

		private NovelCommandModel CommandTouch()
		{
			return null;
		}

		/// <summary>
		/// Reached through the "attr_def" word in NovelCommands, and, like the other handlers with
		/// empty bodies, produces no model.
		/// </summary>
		private NovelCommandModel CommandAttr_def()
		{
			return null;
		}
	}
}
