/*
 * Sets up the CS2 game module. At Initialize it builds the virtual VRAM areas from vram.xml and
 * adds default "game" and "system" areas when the file does not name them. It then installs the
 * CS2 scene script model as the selected one, creates a hidden full-screen top mask plane, and
 * finally creates the save manager and loads its global data. Save slot numbers come from the
 * nested SaveInformation, which keeps separate rings of quick and auto slots and advances each
 * with wrap-around. Slot saves are passed to SaveManagerCS2, while the global save stores only the
 * two ring positions. The constructor publishes the instance in the static DalraDor2, which
 * SaveInformation uses to reach the save manager.
 */
namespace DalraDor.Module {
    using DalraDor.Config;
    using DalraDor.Module.DalraDor2;
    using DalraDor.Module.Setting;
    using DalraDor.Script;
    using UnityEngine;


    public class ModuleDalraDor2 : ModuleBase, IModuleSave, IModuleGlobalSave {

        //Plane obj layer
        public CsColorPlane planeTopMask;

        /// <summary>
        /// Null until Initialize has run, so the save and load members below need Initialize to
        /// have been called first.
        /// </summary>
        public SaveManagerCS2 SaveManager { get; private set; }
        public SaveDataCS2 PreviewLoad(int no) {
            return SaveManager.PreviewLoad(no);
        }
        public bool LoadData(int no) {
            return SaveManager.Load(no);
        }
        public bool SaveData(int no) {
            return SaveManager.Save(no);
        }
        public bool SaveGlobalData() {
            return SaveManager.SaveGlobal();
        }

        // A slot holds the scene as SaveManagerCS2.SaveScene writes it.
        public void OnModuleSave(StreamFolder save) {
            SaveManager.SaveScene(save);
        }
        public void OnModuleLoad(StreamFolder load) {
            SaveManager.LoadScene(load);
        }

        /// <summary>
        /// The global data keeps the quick and auto rings' current slots, so that the rings go on
        /// from there at the next start.
        /// </summary>
        public void OnModuleGlobalSave(StreamFolder save) {
            // Each index is written as the four bytes BitConverter gives in the machine's byte
            // order, which ToInt32 at offset 0 reads back in OnModuleGlobalLoad.
            save.Streams["quick"] = System.BitConverter.GetBytes(saveInformation.currentQuickIndex);
            save.Streams["auto"] = System.BitConverter.GetBytes(saveInformation.currentAutoIndex);
        }
        public void OnModuleGlobalLoad(StreamFolder load) {
            // Both keys must be present. Otherwise the ring positions stay as they are, which for
            // a fresh SaveInformation is -1.
            if (load.Streams.TryGetValue("quick", out byte[] quick) && load.Streams.TryGetValue("auto", out byte[] auto)) {
                saveInformation.SetCurrentIndex(System.BitConverter.ToInt32(quick, 0), System.BitConverter.ToInt32(auto, 0));
            }
        }

        private void InitializeGame() {
        }
        public ScriptTask LoadScene(string sceneName) {
            var res = ScriptModelScene.AddTaskFromLabel(sceneName, 0);
            if (res == null) {
                // A null task means the label could not be added as a task. The model's collected
                // errors are logged, and the null is still handed back to the caller.
                Debug.Log(string.Join("\n", ScriptModelScene.Errors));
            }
            return res;
        }
        public ScriptTask CreateScene() {
            return ScriptModelScene.AddTask();
        }

        //================================================================================
        // Script
        //================================================================================

        public ScriptModelCs2Scene ScriptModelScene { get; private set; }


        //================================================================================
        // VRAM
        //================================================================================
        public VramInfo vramInfo {
            get;
            private set;
        }

        /// <summary>
        /// Current CS2 player.
        /// </summary>
        public Cs2Player cs2Player { get; set; }

        /// <summary>
        /// CS2モジュールアクセスインスタンス
        /// </summary>
        public static ModuleDalraDor2 DalraDor2 { get; private set; }

        /// <summary>
        /// セーブデータについて
        /// </summary>
        public SaveInformation saveInformation = new SaveInformation();

        public class SaveInformation {
            /// <summary>
            /// Quick slots are numbered from startQuick up to startQuick + countQuick - 1, so 5000
            /// to 5009 with these defaults, unless the constructor replaces them from the save
            /// config.
            /// </summary>
            public int startQuick { get; private set; } = 5000;
            public int countQuick { get; private set; } = 10;
            public int startAuto { get; private set; } = 6000;
            public int countAuto { get; private set; } = 10;
            /// <summary>
            /// -1 means no slot of the ring has been used yet.
            /// </summary>
            public int currentQuickIndex { get; private set; } = -1;
            public int currentAutoIndex { get; private set; } = -1;
            public int currentQuickNo {
                get {
                    return startQuick + currentQuickIndex;
                }
            }
            public int currentAutoNo {
                get {
                    return startAuto + currentAutoIndex;
                }
            }
            public int startCommonNo { get; private set; }

            public int nextQuickNo {
                get {
                    // nextQuickNo gives the slot that IncrementQuickNo will make current, for
                    // indices from -1 to countQuick - 1. With countQuick 10, index -1 and index 9
                    // both give startQuick, and index 3 gives startQuick + 4.
                    if (currentQuickIndex < 0) {
                        return startQuick;
                    }
                    if (currentQuickIndex + 1 >= countQuick) {
                        return startQuick;
                    }
                    return startQuick + currentQuickIndex + 1;
                }
            }

            public int nextAutoNo {
                get {
                    // Same ring rule as nextQuickNo, applied to the auto range.
                    if (currentAutoIndex < 0) {
                        return startAuto;
                    }
                    if (currentAutoIndex + 1 >= countAuto) {
                        return startAuto;
                    }
                    return startAuto + currentAutoIndex + 1;
                }
            }

            public SaveInformation() {
                SaveConfig saveInfo = SingletonClass<ConfigData>.Instance.SaveInfo;
                // Without a save config the field defaults are kept.
                if(saveInfo != null) {
                    startQuick = saveInfo.QuickSaveNo;
                    countQuick = saveInfo.QuickSaveCount;
                    startAuto = saveInfo.AutoSaveNo;
                    countAuto = saveInfo.AutoSaveCount;
                }
            }

            public void IncrementQuickNo() {
                // From -1 the first increment lands on 0. From countQuick - 1 it wraps back to 0,
                // so with 10 slots the index runs 0 to 9 and then starts again from 0.
                currentQuickIndex++;
                if (currentQuickIndex >= countQuick) {
                    currentQuickIndex = 0;
                }
            }
            public void IncrementAutoNo() {
                currentAutoIndex++;
                if (currentAutoIndex >= countAuto) {
                    currentAutoIndex = 0;
                }
            }
            public void SetCurrentIndex(int quick, int auto) {
                currentQuickIndex = quick;
                // Indices at or above the ring size reset to 0, which covers a global save written
                // with a larger count. Values below the count, -1 included, are kept as given.
                if(currentQuickIndex >= countQuick) {
                    currentQuickIndex = 0;
                }
                currentAutoIndex = auto;
                if (currentAutoIndex >= countAuto) {
                    currentAutoIndex = 0;
                }
            }
            /// <summary>
            /// Returns the first slot SortTimeStump gives for the quick range, or -1 when it
            /// returns nothing or that slot has no file. Relies on the static DalraDor2 and its
            /// SaveManager being set.
            /// </summary>
            public int NewestQuickSaveNo() {
                SaveManagerCS2 manager = ModuleDalraDor2.DalraDor2.SaveManager;
                // The bounds are the ring's first and last slot numbers, 5000 and 5009 with the
                // default quick ring.
                int[] sorted = manager.SortTimeStump(startQuick, startQuick + countQuick - 1);
                if (sorted == null) {
                    return -1;
                }
                if (sorted.Length == 0) {
                    return -1;
                }
                if(!manager.IsExistSaveFile(sorted[0])) {
                    return -1;
                }
                return sorted[0];
            }
        }

        /// <summary>
        /// Each construction overwrites the static DalraDor2, so it refers to the last instance
        /// built.
        /// </summary>
        public ModuleDalraDor2() {
            //Keeping the instance of this class in a static variable.
            DalraDor2 = this;
        }

        public override void OnToggleDevelopView(bool isActive) {
            // With no current CS2 player the toggle is ignored. Otherwise, opening the develop
            // view pauses the player and closing it resumes it.
            if (cs2Player != null) {
                if (isActive) {
                    cs2Player.PauseEnter();
                } else {
                    cs2Player.PauseExit();
                }
            }
        }

        /// <summary>
        /// initialize module.
        /// </summary>
        public override void Initialize() {

            //================================================================================
            // Initialize VRAM.
            //================================================================================
            ReadVramInfo();
            // ReadVramInfo must come first, since this step iterates the areas it loaded.
            InitializeVram();

            //================================================================================
            // Initialize Script.
            //================================================================================
            InitializeScript();

            //================================================================================
            // Initialize Object
            //================================================================================
            InitializeGame();

            //================================================================================
            // Create Top Plane.
            //================================================================================
            CreateTopMaskPlane();


            //================================================================================
            // Save System.
            //================================================================================
            this.SaveManager = new SaveManagerCS2();
            this.SaveManager.SaveFolderPath = SingletonClass<ConfigData>.Instance.SaveFolder + "/";
            // Loading the global data relies on the folder path set on the line above.
            this.SaveManager.LoadGlobal();
            
        }

        //================================================================================
        //アプリケーション初期化
        //================================================================================
        //--------------------------------------------------------------------------------
        //バーチャルVRAMスペック読み込み
        //--------------------------------------------------------------------------------
        private void ReadVramInfo() {
            vramInfo = new VramInfo("vram.xml");
        }

        private void InitializeVram() {

            /*
             * Create user VRAM
             */
            VramManager vram = KeyManager<VramManager, CsVram>.Instance;
            // Each area named in vram.xml becomes a CsVram with its position and size, registered
            // in the VRAM manager under the area's key.
            foreach (var item in vramInfo.vramArea) {
                //ここだけは KeyValuePairを使います。
                CsVram csVram = new CsVram();
                csVram.SetVramPosition(new Vector2Int(item.Value.x, item.Value.y));
                csVram.SetVramSize(new Vector2Int(item.Value.width, item.Value.height));
                csVram.Initialize();
                vram.Add(item.Key, csVram);
            }

            //==============================================================
            //  Add game VRAM
            //==============================================================
            if (vram.ContainsKey ("game")) {
                DalraDorMain.Instance.SystemData.CurrentVram = vram["game"];
            } else {
                var currentVram = new CsVram();
                currentVram.SetVramPosition(new Vector2Int(0, 0));
                currentVram.SetVramSize(new Vector2Int(3072, 2560) );
                currentVram.Initialize();
                vram.Add("game", currentVram);
                DalraDorMain.Instance.SystemData.CurrentVram = currentVram;
            }

            //==============================================================
            // Add System VRAM
            //==============================================================
            if (vram.ContainsKey("system")) {
                DalraDorMain.Instance.SystemData.SystemVram = vram["system"];
            } else {
                var systemVram = new CsVram();
                // The default system area starts at y 2560, the height of the default game area,
                // so with both defaults it sits directly below it.
                systemVram.SetVramPosition(new Vector2Int(0, 2560));
                systemVram.SetVramSize(new Vector2Int(2048, 2048));
                systemVram.Initialize();
                vram.Add("system", systemVram);
                DalraDorMain.Instance.SystemData.SystemVram = systemVram;
            }
        }

        private void InitializeScript() {
            //================================================================================
            // CS2 Script Model
            //================================================================================
            ScriptModelScene = new ScriptModelCs2Scene();
            ScriptModelScene.SetModelTask(new TaskCs2Scene());
            //現在のスクリプトモデルはCS2に設定
            DalraDorMain.Instance.SetSelectScriptModel(ScriptModelScene);
        }

        private void InitializeInput() {
            _ = Cs2InputManager.Instance;
        }

        //================================================================================
        // Create Plane objects
        //================================================================================

        public void CreateTopMaskPlane() {
            CsColorPlane cs = null;
            cs = new CsColorPlane();
            Vector2Int size = new Vector2Int();
            var scs = SystemData.Instance.ScreenResolution;
            // The screen resolution is truncated to whole pixels, giving the mask the full screen
            // size.
            size.x = (int)scs.x;
            size.y = (int)scs.y;
            cs.SetSize(size);
            cs.UpdateKeyName("TopMask (color)");
            // The mask starts hidden and is kept in planeTopMask for later use.
            cs.SetStatusDisplay(false);
            //奥行きは、300
            cs.SetStatusPosition(new UnityEngine.Vector3(0, 0, 300 / 30.0f));
            
            //Default layer-set for image object needs
            CsLayer layer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
            // The plane is attached to the root layer of the default 2D visual layer set.
            cs.SetParentLayer(layer);

            planeTopMask = cs;
        }

        public override void Update(float deltaTime) {
        }
    }
}
