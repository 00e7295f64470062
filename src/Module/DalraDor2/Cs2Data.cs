/*
 * Holds the per-session state of a script player (modes, message window, lookup tables, route and
 * log data) and builds the planes, graphics, sound slots and camera that the commands work on. The
 * constructor binds the player and then runs Initialize. Initialize depends on its order: vramInfo
 * is read before planes and graphics are built, the camera exists before planes link to it, and
 * the message window exists before face graphics register with it. SetPlayer rebinds the command
 * objects and the flow manager later, OnAfterLoad relinks face graphics after a load, and Dispose
 * saves global data before tearing down graphics, planes and the window.
 */
namespace DalraDor.Module.DalraDor2
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Collider = UnityEngine.Collider;
    using Random = System.Random;
    using Value;

    /// <summary>
    /// Shared state for one player instance; one object owns the plane and graphic slots it creates
    /// through the controllers until Dispose removes them.
    /// </summary>
    public class Cs2Data
    {
        /// <summary>
        /// Assigned only through SetPlayer, so the command objects and flow manager are rebound
        /// whenever it changes.
        /// </summary>
        public Cs2Player cs2Player { get; private set; }

        public Cs2FlowManager flowManager;
        public NovelCommand novelCommand;
        bool debugFlag;
        public bool DebugFlag { get { return debugFlag; } set { debugFlag = value; } }

        public GlobalMode GlobalMode;
        public GlobalMode NextGlobalMode;
        public LocalMode LocalMode;
        public LocalMode NextLocalMode;
        public KeySkipStatus KeySkip;

        int _nextPcmIndex;
        /// <summary>
        /// Reading this property has a side effect: it returns the current index and advances it,
        /// wrapping from 9 back to 0, so successive reads give 0,1,…,9,0. Read it only once per
        /// use.
        /// </summary>
        public int nextPcmIndex
        {
            get
            {
                int ret = _nextPcmIndex;
                _nextPcmIndex += 1;
                if (_nextPcmIndex >= 10) _nextPcmIndex = 0;
                return ret;
            }
        }

        public string playMovieFileName;
        public int playMovieCancelFlag;
        public string playFesFileName;

        /// <summary>
        /// Starts true for a new instance; nothing in this class resets it.
        /// </summary>
        public bool firstPcmPlay = true;
        public Particle.Cs2Particle.EmotionInfo emotionInfo = new Particle.Cs2Particle.EmotionInfo();

        public List<SelectParam> selectParam;
        public struct SelectParam
        {
            public int no;
            public string next;
            public string str;
        }
        public string waitPcmTagName;
        public float waitPcmTagTime;

        public int nDrawDefTime;
        public int nDrawDefPlane;
        public int nWipeDefTime;
        public int nWipeDefPlane;

        /// <summary>
        /// Fixed size of desyncFes; Initialize fills every slot and Dispose re-initializes each
        /// one.
        /// </summary>
        public const int DesyncFesMaxCount = 4;
        public DesyncFes[] desyncFes;

        public Cs2MessageWindow messageWindow;
        public int parentBgButtonPriority = 1000;
        public float timeFadeWindow;

        public ImageRegistTable imageRegistTable;

        public bool enableToneTable;
        public BGToneTable bgToneTable;

        public bool playModeKaisou;

        public CsColorPlane planeTopMask;
        public bool modeReadSkip;
        public bool modeAutoNext;
        public float remainAutoTime;
        public int calculatedAutoMessageLength;
        public bool autoFace;

        public Module.Setting.VramInfo vramInfo { get; private set; }

        public LayerGroup layerGroup { get; private set; }
        public NovelMainCommand mainCommand { get; private set; }
        public NovelGraphicCommand graphicCommand { get; private set; }
        public NovelSoundCommand soundCommand { get; private set; }

        /// <summary>
        /// Set to 32 in InitializePlane, which also fills every index below it.
        /// </summary>
        public int PlaneCount { get; private set; }
        /// <summary>
        /// Taken from the Bg type's MaxCount only, not from the total across all graphic types.
        /// </summary>
        public int GraphicCount { get; private set; }

        public Sound.SoundTag soundTag { get; private set; }

        public Value.VariableSet localVariableSet { get; private set; }

        public GlobalMotionManager globalMotionManager { get; private set; }

        public bool setFace;
        public bool updateImage;
        public RelativeStatus cs2Camera { get; private set; }

        public string currentMessageName;
        public NameTable nameTable;

        public int loadDataNo;
        public byte[] saveThumbnail;

        public Module.Setting.WndInfo wndInfo;

        public SceneRoutePathInformation routePathInfo;
        public Cs2LogInfo logInfo;
        public SceneRoutePathInformation.InitializeNode logReturnInitializeNode;
        public string logReturnRouteFile;
        public int logReturnStep;

        public bool canQLoad;

        /// <summary>
        /// Static and mutable, so every instance shares one value.
        /// </summary>
        public static string scriptConfig = "config";
        public static string scriptSaveLoad = "saveload";

        /// <summary>
        /// SetPlayer runs before Initialize; at that point every command object is still null, so
        /// it only stores the player.
        /// </summary>
        public Cs2Data(Cs2Player player)
        {
            SetPlayer(player);
            Initialize();
        }

        /// <summary>
        /// Rebinds an existing data object to another player; the null checks let this run both
        /// before and after Initialize.
        /// </summary>
        public void SetPlayer(Cs2Player player)
        {
            cs2Player = player;

            if (novelCommand != null)
                novelCommand.ChangePlayer(cs2Player);

            if (mainCommand != null)
                mainCommand.SetPlayer(cs2Player);
            if (graphicCommand != null)
                graphicCommand.SetPlayer(cs2Player);
            if (soundCommand != null)
                soundCommand.SetPlayer(cs2Player);

            // The flow manager is kept, but it is pointed at the new player's task.
            if (flowManager != null)
                flowManager.ChangeTask(cs2Player.GetTask());
        }

        /// <summary>
        /// Order matters: the message window is needed by InitializeGraphic, vramInfo by the plane
        /// and graphic setup, and the camera by InitializePlane.
        /// </summary>
        void Initialize()
        {
            novelCommand = new NovelCommand(cs2Player);
            var task = cs2Player.GetTask();
            flowManager = new Cs2FlowManager(task);

            layerGroup = new LayerGroup();

            soundTag = new Sound.SoundTag();

            wndInfo = new Module.Setting.WndInfo("meswnd.xml");

            InitializeLocalVariable();

            // Default draw and wipe duration of 30 on plane 0.
            nDrawDefTime = 30;
            nDrawDefPlane = 0;
            nWipeDefTime = 30;
            nWipeDefPlane = 0;
            KeySkip = KeySkipStatus.On;
            // The current modes are built with true and the pending "next" modes with false as the
            // second argument.
            GlobalMode = new GlobalMode(null, true);
            NextGlobalMode = new GlobalMode(null, false);
            LocalMode = new LocalMode(null, true);
            NextLocalMode = new LocalMode(null, false);

            // Must exist before InitializeGraphic, which registers face graphics with this window.
            messageWindow = new Cs2MessageWindow(cs2Player, this);

            // ReadVramInfo must come first: InitializePlane sizes its array from
            // vramInfo.listPlane, and InitializeGraphic reads the image lists.
            ReadVramInfo();
            InitializeCamera();
            InitializePlane();
            InitializeGraphic();
            InitializeSound();
            InitializeInput();

            mainCommand = new NovelMainCommand();
            graphicCommand = new NovelGraphicCommand();
            soundCommand = new NovelSoundCommand();
            globalMotionManager = new GlobalMotionManager(this);
            // Each DesyncFes gets a back reference to this data object through Initialize.
            desyncFes = new DesyncFes[DesyncFesMaxCount];
            for (int i = 0; i < DesyncFesMaxCount; i++)
            {
                desyncFes[i] = new DesyncFes();
                desyncFes[i].Initialize(this);
            }
            emotionInfo.Load("emodef.xml");

            imageRegistTable = new ImageRegistTable();
            imageRegistTable.LoadTable("cglist.lst");

            bgToneTable = new BGToneTable();
            bgToneTable.LoadTable("bgtone.tbl");
            enableToneTable = true;

            nameTable = new NameTable();
            nameTable.LoadTable("nametable.csv");
            // Copied from the module's static field; OnAfterLoad copies it again after a load.
            planeTopMask = Module.ModuleDalraDor2.DalraDor2.planeTopMask;

            routePathInfo = new SceneRoutePathInformation();
            logInfo = new Cs2LogInfo();

            Cs2InputManager.Instance.EnableSceneButton(true);

            // Sets canQLoad from the existing quick-save slots so it is valid once construction
            // ends.
            CheckCanQLoad();
        }

        /// <summary>
        /// Global data is saved first, before any object it might read is torn down. Graphics are
        /// removed before planes.
        /// </summary>
        public void Dispose()
        {
            Module.ModuleDalraDor2.DalraDor2.SaveGlobalData();

            Cs2InputManager.Instance.EnableSceneButton(false);

            DestroyGraphic();
            DestroyPlane();

            if (globalMotionManager != null)
                globalMotionManager.Dispose();

            // The DesyncFes slots are not released; calling Initialize again returns each one to
            // its starting state.
            foreach (var d in desyncFes)
                d.Initialize(this);

            if (messageWindow != null)
            {
                messageWindow.Dispose();
                // Nulling the field keeps a second Dispose from disposing the window twice.
                messageWindow = null;
            }

            // Disposes the flow manager held by the player, which is not necessarily this object's
            // flowManager field.
            cs2Player.flowManager.Dispose();
        }

        void InitializeLocalVariable()
        {
            // Points the shared variable store at the global variable set and installs the default
            // format characters.
            VariableData.Instance.Data.SetVariable(GlobalData.Instance.globalVariableSet);
            VariableData.Instance.Data.SetVariableFormatChars(global::Value.VariableFormatChar.GetDefaultList());
        }

        void ReadVramInfo()
        {
            vramInfo = Module.ModuleDalraDor2.DalraDor2.vramInfo;
        }

        void InitializeCamera()
        {
            // Creates the relative status under the manager's first key and keeps it as cs2Camera;
            // planes link to it so they move with the camera.
            var cont = Controller.RelativeStatusController.Instance;
            var manager = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;
            string key = manager.GetKeyString(0);
            cont.CommandCreate(key);
            cs2Camera = manager[key];
        }

        /// <summary>
        /// Builds one visible-capable CsPlane per vramInfo.listPlane entry, then fills the
        /// remaining indices up to 32 with empty planes. Each entry's Z comes from priority
        /// i*1000+5000: index 0 gives PlanePriorityToZ(5000) = -600 and index 1 gives -590, so
        /// later planes have a Z closer to zero.
        /// </summary>
        void InitializePlane()
        {
            // Guards against building the planes twice on the same instance.
            if (vramDatas != null) return;

            vramDatas = new VramData[vramInfo.listPlane.Count];
            for (int i = 0; i < vramDatas.Length; i++)
            {
                var e = vramInfo.listPlane[i];
                vramDatas[i] = new VramData((int)e.vram.x, (int)e.vram.y, (int)e.size.x, (int)e.size.y, (int)e.posAnchor.x, (int)e.posAnchor.y, (int)e.posView.x, (int)e.posView.y);
                vramDatas[i].Base.z = (int)PlanePriorityToZ(i * 1000 + 5000);
            }

            var layer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
            var manager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
            var cont = Controller.PlaneController.Instance;
            int no = 0;
            // The loop variable is a copy of the struct, so the key has to be written through
            // vramDatas[no] for ResetPlane to find it later.
            foreach (var e in vramDatas)
            {
                string key = manager.GetKeyString(no);
                vramDatas[no].key = key;
                cont.CommandCreate(key, e.VramPosition, e.VramSize);
                cont.CommandBase(key, e.Base);
                cont.CommandPosition(key, e.Position);
                // Only the first six planes start visible; ResetPlane applies the same rule.
                cont.CommandDisp(key, no < 6);
                var p = manager[key] as CsPlane;
                p.SetParentLayer(layer);
                p.SetVram(SingletonMonoBehaviour<global::DalraDor.DalraDorMain>.Instance.SystemData.CurrentVram, e.VramPosition, e.VramSize);
                p.SetStatusDefault();
                p.LinkRelativeStatus(cs2Camera);
                layerGroup.Add(p);
                no += 1;
            }
            // If listPlane has 32 or more entries, the loop below adds no empty planes.
            PlaneCount = 32;
            for (; no < PlaneCount; no++)
            {
                string key = manager.GetKeyString(no);
                cont.CommandCreateEmpty(key);
                var p = manager[key];
                p.SetParentLayer(layer);
                p.SetStatusDefault();
                layerGroup.Add(p);
            }
        }

        /// <summary>
        /// The keys are copied into an array first because resetting a plane can remove and re-add
        /// entries in the manager.
        /// </summary>
        public void ResetPlane()
        {
            var manager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
            string[] keys = new string[manager.Keys.Count];
            manager.Keys.CopyTo(keys, 0);
            ResetPlane(keys);
        }

        public void ResetPlane(string[] keys)
        {
            foreach (var key in keys)
                ResetPlane(key);
        }

        /// <summary>
        /// Resets one plane. If the existing CsPlane still matches its vram rectangle, it is reset
        /// in place (scale, rotation, blend, colour). Otherwise it is disposed and recreated, and
        /// any graphics inside it are relinked to the new plane. A key with no vramDatas entry ends
        /// up as a fresh empty plane.
        /// </summary>
        public void ResetPlane(string key)
        {
            var layer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
            var manager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
            var cont = Controller.PlaneController.Instance;

            // Stays true when the key has no vramDatas entry, the stored plane is not a CsPlane,
            // or its vram position or size differs.
            bool isNew = true;
            foreach (var e in vramDatas)
            {
                if (e.key != key) continue;
                var p = manager[key] as CsPlane;
                if (p == null) break;
                if (p.VramRect.position != e.VramPosition) break;
                if (p.VramRect.size != e.VramSize) break;
                isNew = false;
                break;
            }

            // The child layers are copied before Dispose so their graphics can be relinked to the
            // replacement plane.
            CsLayerBase[] children = null;
            if (isNew)
            {
                var prev = manager[key];
                if (prev != null)
                {
                    if (prev.InnerLayers.Count > 0)
                    {
                        children = new CsLayerBase[prev.InnerLayers.Count];
                        prev.InnerLayers.CopyTo(children);
                    }
                    prev.Dispose();
                    manager.Remove(key);
                    layerGroup.Remove(prev);
                }
            }

            cont.CommandStop(key);
            bool changed = false;
            int no = 0;
            foreach (var e in vramDatas)
            {
                // no counts the vramDatas entries that come before this key, which lets the no < 6
                // visibility rule match InitializePlane.
                if (e.key != key) { no += 1; continue; }

                if (isNew) cont.CommandCreate(key, e.VramPosition, e.VramSize);
                cont.CommandBase(key, e.Base);
                cont.CommandPosition(key, e.Position);
                cont.CommandDisp(key, no < 6);
                var p = manager[key] as CsPlane;
                if (isNew)
                {
                    p.SetParentLayer(layer);
                    p.SetVram(SingletonMonoBehaviour<global::DalraDor.DalraDorMain>.Instance.SystemData.CurrentVram, e.VramPosition, e.VramSize);
                }
                else
                {
                    // Only the in-place path needs an explicit transform reset; recreated planes
                    // get their defaults from SetStatusDefault below.
                    cont.CommandScale(key, Vector3.one);
                    cont.CommandRotate(key, Vector3.zero);
                    cont.CommandBlendMode(key, CsPlaneBase.BlendMode.Normal);
                    p.SetStatusColor(Color.white);
                }
                p.LinkRelativeStatus(cs2Camera);
                if (isNew)
                {
                    p.SetStatusDefault();
                    layerGroup.Add(p);
                    if (children != null)
                        foreach (var g in children)
                        {
                            var gra = g as CsGraphic;
                            if (gra != null) gra.SetLinkPlane(p);
                        }
                }
                p.Invalidate();
                changed = true;
                break;
            }

            // Reached when the key is not in vramDatas; any previous plane was already disposed
            // above, so an empty plane replaces it.
            if (!changed)
            {
                cont.CommandCreateEmpty(key);
                var p = manager[key];
                p.SetParentLayer(layer);
                p.SetStatusDefault();
                layerGroup.Add(p);
            }
        }

        void DestroyPlane()
        {
            var manager = KeyManager<PlaneManager, CsPlaneBase>.Instance;
            var cont = Controller.PlaneController.Instance;

            // The keys are snapshot because CommandRemove may change the manager's key collection.
            string[] keys = new string[manager.Keys.Count];
            manager.Keys.CopyTo(keys, 0);

            foreach (var k in keys)
                cont.CommandRemove(k);
        }

        /// <summary>
        /// Creates MaxCount graphics for each graphic type, linked to plane 0 by default. Entries
        /// present in vramInfo's image list for that type override the position, anchor, shift and
        /// attached plane.
        /// </summary>
        void InitializeGraphic()
        {
            var manager = KeyManager<GraphicManager, CsGraphic>.Instance;
            var cont = Controller.GraphicController.Instance;

            string def = KeyManager<PlaneManager, CsPlaneBase>.Instance.GetKeyString(0);

            foreach (GraphicType type in Enum.GetValues(typeof(GraphicType)))
            {
                // break, not continue: the first non-graphic value in enum order ends the whole
                // loop, so no later values are processed.
                if (type.IsGraphic() == false) break;
                List<Module.Setting.VramInfo.Image> listImage;
                switch (type)
                {
                    case GraphicType.Bg:
                        listImage = vramInfo.listImageBG;
                        break;
                    case GraphicType.Cg:
                        listImage = vramInfo.listImageCG;
                        break;
                    case GraphicType.Eg:
                        listImage = vramInfo.listImageEG;
                        break;
                    case GraphicType.Fg:
                        listImage = vramInfo.listImageFG;
                        break;
                    // Types without an image list keep the default link to plane 0 and their
                    // default status.
                    default:
                        listImage = null;
                        break;
                }

                for (int i = 0; i < type.MaxCount(); i++)
                {
                    string key = manager.GetKeyString(type, i);
                    cont.CommandCreate(key);
                    var p = manager[key];
                    p.SetDefaultLinkPlane(def);
                    if (listImage != null && listImage.Count > i)
                    {
                        p.Status.Position = listImage[i].posView;
                        p.Status.Anchor = listImage[i].posAnchor;
                        p.Status.Shift = listImage[i].shift;
                        p.SetDefaultLinkPlane(KeyManager<PlaneManager, CsPlaneBase>.Instance.GetKeyString(listImage[i].attachPlane));
                    }

                    // Face graphics are registered with the message window, using the slot index
                    // as referenceId; OnAfterLoad repeats this.
                    if (type.IsFace())
                    {
                        p.referenceId = i;
                        messageWindow.SetReferenceGraphic(p);
                    }
                    // The priority becomes the anchor Z and also sets the rendering order as 500 -
                    // pri. For Bg index 0, pri is 500, giving order 0; for index 1, pri is 490,
                    // giving order 10.
                    float pri = GetPriority(type, i);
                    var pos = p.Status.Anchor;
                    pos.z = pri;
                    p.Status.Anchor = pos;
                    p.SetRenderingOrder(500 - (int)pri);
                    p.SetStatusDefault();
                    layerGroup.Add(p);
                }
            }
            // Counts Bg slots only.
            GraphicCount = GraphicType.Bg.MaxCount();
        }

        /// <summary>
        /// Maps a type and index to a priority counted down from 500. Bg uses index*10. Cg, Fg and
        /// Eg interleave at steps 0, 1 and 2 of index*3, offset by that type's own MaxCount. With a
        /// MaxCount of 4, Cg 0 gives 500-40=460, Fg 0 gives 450 and Eg 0 gives 440. Fw index 0
        /// gives 100, and any other type gives 501.
        /// </summary>
        float GetPriority(GraphicType type, int index)
        {
            float ret;
            int offset = type.MaxCount();
            switch (type)
            {
                case GraphicType.Bg:
                    ret = index * 10;
                    break;
                case GraphicType.Cg:
                    ret = (index * 3 + offset) * 10;
                    break;
                case GraphicType.Eg:
                    ret = (index * 3 + 2 + offset) * 10;
                    break;
                case GraphicType.Fg:
                    ret = (index * 3 + 1 + offset) * 10;
                    break;
                case GraphicType.Fw:
                    ret = (index + 40) * 10;
                    break;
                default:
                    ret = -1;
                    break;
            }
            return 500 - ret;
        }

        void DestroyGraphic()
        {
            var manager = KeyManager<GraphicManager, CsGraphic>.Instance;
            var cont = Controller.GraphicController.Instance;

            // Removes every graphic through the controller at once, whichever type created it.
            cont.CommandRemoveAll();
        }

        /// <summary>
        /// Unlike InitializeGraphic, this walks every SoundType with no early exit and creates
        /// MaxCount slots for each.
        /// </summary>
        void InitializeSound()
        {
            var manager = KeyManager<Sound.SoundManager, Sound.CsSound>.Instance;
            var cont = Controller.SoundController.Instance;

            foreach (SoundType type in Enum.GetValues(typeof(SoundType)))
            {
                for (int i = 0; i < type.MaxCount(); i++)
                {
                    string key = manager.GetKeyString(type, i);
                    cont.CommandCreate(key);
                }
            }
        }

        void InitializeInput()
        {
            // Only accesses the singleton's Instance; the value is discarded.
            var _ = Cs2InputManager.Instance;
        }

        /// <summary>
        /// Per-plane layout copied from vramInfo: the source rectangle in vram, the base (anchor)
        /// point with Z filled in later, and the on-screen position.
        /// </summary>
        public struct VramData
        {
            public string key;
            public Vector2Int VramPosition;
            public Vector2Int VramSize;
            public Vector3Int Base;
            public Vector3Int Position;

            public VramData(int x, int y, int w, int h, int bx, int by, int px, int py)
            {
                // Empty until InitializePlane assigns the manager key; ResetPlane matches on it.
                key = "";
                VramPosition = new Vector2Int(x, y);
                VramSize = new Vector2Int(w, h);
                Base = new Vector3Int(bx, by, 0);
                Position = new Vector3Int(px, py, 0);
            }
        }
        VramData[] vramDatas;
        /// <summary>
        /// Worked values: 65000 maps to 0, 5000 to -600 and 0 to -650, so a higher priority gives a
        /// Z closer to zero.
        /// </summary>
        public float PlanePriorityToZ(float pri)//CS2のPRI値(0～65000)から仮想Z座標へ変更します
        {
            return -((65000 - pri) / 100);
        }

        /// <summary>
        /// Called after loading save data. It clears the window's face references and re-registers
        /// every face graphic by index, also handing each one to SetFace, so the window points at
        /// the graphics now in the manager.
        /// </summary>
        public void OnAfterLoad()
        {
            var manager = KeyManager<GraphicManager, CsGraphic>.Instance;
            var cont = Controller.GraphicController.Instance;

            messageWindow.ClearReferenceGraphic();

            planeTopMask = Module.ModuleDalraDor2.DalraDor2.planeTopMask;

            foreach (GraphicType g in Enum.GetValues(typeof(GraphicType)))
            {
                if (g.IsFace())
                {
                    for (int i = 0; i < g.MaxCount(); i++)
                    {
                        string key = manager.GetKeyString(g, i);
                        var p = manager[key];
                        p.referenceId = i;
                        messageWindow.SetReferenceGraphic(p);
                        messageWindow.SetFace(i, p);
                    }
                }
            }
        }

        /// <summary>
        /// canQLoad becomes true if any slot from QuickSaveNo to QuickSaveNo+QuickSaveCount-1 holds
        /// save data; with a QuickSaveCount of 0 it stays false.
        /// </summary>
        public void CheckCanQLoad()
        {
            canQLoad = false;
            var info = Config.ConfigData.Instance.SaveInfo;
            for (int i = 0; i < info.QuickSaveCount; i++)
            {
                if (Module.FeScript.SaveData.IsExistSaveData(i + info.QuickSaveNo))
                {
                    canQLoad = true;
                    // The first slot found is enough, so the search stops there.
                    return;
                }
            }
        }
    }
}
