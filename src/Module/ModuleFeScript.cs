/*
 * Runs FeScript scripts and manages two shared resources for them. Initialize creates the FeScript
 * script model, then a hidden layer holding a pool of 50 button planes that callers borrow and
 * return. Images are shared through a reference-counted table keyed by lower-cased file name. Each
 * LoadImage of a name is matched by a ReleaseImage of it, and the image is disposed when the last
 * reference is released.
 */
namespace DalraDor.Module {
    using DalraDor;
    using DalraDor.Module.FeScript;
    using DalraDor.File;
    using System.Collections.Generic;

    using DalraDor.Script;
    using UnityEngine;

    public class ModuleFeScript : ModuleBase {

        /// <summary>
        /// Set by the constructor, so it refers to the last ModuleFeScript built.
        /// </summary>
        public static ModuleFeScript FeScript { get; private set; }

        public static ScriptModelFeScript scriptModel { get; private set; }

        private CsLayer buttonReserveLayer;
        
        private Stack<CsButtonPlane> ReserveButton;

        /// <summary>
        /// 画像イメージ参照テーブル(ハッシュ)
        /// </summary>
        private Dictionary<string, ImageMap> imageReference = new Dictionary<string, ImageMap>();

        // イメージが参照された回数などをカウントする目的の場合は、参照回数を持てばいいでしょう
        class ImageMap {
            private AtxImage image;
            private int refcount;
            /// <summary>
            /// A new entry starts at 1, standing for the LoadImage call that created it.
            /// </summary>
            public ImageMap(AtxImage img) { this.image = img; this.refcount = 1; }
            public int AddRef() { return ++refcount; }
            public int Release() {
                if (--refcount <= 0) {
                    // Once the count reaches 0 the image is disposed and the entry holds null.
                    image.Dispose();
                    image = null;
                }
                return refcount;
            }
            public AtxImage GetImage() { return image; }
        }

        public ModuleFeScript () {
            FeScript = this;
        }


        public override void Initialize()
        {
            scriptModel = new ScriptModelFeScript();
            scriptModel.SetModelTask(new TaskFeScript());
            CreateButtonReserver();
            AddReserveButton(50);
        }
        //================================================================================
        //FeScript/
        //================================================================================

        public ScriptTask LoadScript(string scriptName, int[] exparam = null )
        {
            Debug.Log("Load FeScript : " + scriptName);
            // Settings are reset before each script is added to the model.
            scriptModel.ResetSetting();
            var task = scriptModel.AddTaskFromFile(scriptName, 0);
            if( exparam != null )
            {
                // The extra variables apply only when the task is a TaskFeScript; a null or other
                // task is returned without them.
                if(task is TaskFeScript)
                {
                    //実行時に任意の変数を置きたい
                    (task as TaskFeScript).fesPlayer.SetInitializeVariable(exparam);
                }
            }
            return task;
        }

        public override void Update(float deltaTime)
        {
            
        }

        //================================================================================
        //Image resource
        //================================================================================
        /// <summary>
        /// 画像読み込みメソッド
        /// 参照テーブルを利用するので、読み込みに時間がかかることがある模様
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>イメージ</returns>
        public AtxImage LoadImage( string filename ) {
            // Keys are lower-cased, so "Bg.png" and "bg.png" share one entry, while the file
            // itself is read with the name as given.
            string imgname = filename.ToLower();
            if( imageReference.ContainsKey(imgname) ) {
                imageReference[imgname].AddRef();
                return imageReference[imgname].GetImage();
            }
            var img = FileManager.Instance.ReadAtxImage("IMAGE", filename, true);
            // A failed read is not recorded, so a later call for the same name tries the file
            // again.
            if( img != null ) {
                imageReference.Add(imgname, new ImageMap(img) );
            }
            return img;
        }

        /// <summary>
        /// 読み込んだ画像を参照リストから削除する
        /// </summary>
        /// <param name="filename"></param>
        public void ReleaseImage( string filename ) {
            string imgname = filename.ToLower();
            if( imageReference.ContainsKey(imgname) ) {
                //参照数が1以下になった場合、削除する
                if( imageReference[imgname].Release() <= 0) {
                    imageReference.Remove(imgname);
                }
            }
        }

        private void CreateButtonReserver() {
            ReserveButton = new Stack<CsButtonPlane>();
            buttonReserveLayer = new CsLayer();
            buttonReserveLayer.BaseGameObject.name = "ButtonReserver";
            buttonReserveLayer.SetParentLayer(KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet.RootLayer);
            // Both the layer's display status and its GameObject are switched off, so pooled
            // buttons stay out of sight.
            buttonReserveLayer.Status.IsDisplay = false;
            buttonReserveLayer.BaseGameObject.SetActive(false);
        }

        private void AddReserveButton(int count) {
            for (int i = 0; i < count; i++) {
                CsButtonPlane bp = new CsButtonPlane();
                bp.SetParentLayer(buttonReserveLayer);
                bp.SetName("reserve button");
                ReserveButton.Push(bp);
            }
        }
        public CsButtonPlane BorrowReserveButton() {
            if (ReserveButton.Count > 0) {
                return ReserveButton.Pop();
            }
            // An empty pool grows by 10 buttons, so the recursive call returns a button at the
            // next step.
            AddReserveButton(10);
            return BorrowReserveButton();
        }
        public void ReturnReserveButton(CsButtonPlane btn) {
            // A null button is ignored.
            if (btn != null) {
                btn.SetParentLayer(buttonReserveLayer);
                btn.SetName("reserve button");
                // The button's own display flag is turned on, while the hidden pool layer keeps it
                // out of sight until it is borrowed again.
                btn.SetStatusDisplay(true);
                ReserveButton.Push(btn);
            }
        }
    }
}
