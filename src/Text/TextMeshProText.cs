/*
 * Text layer that renders through a separate GameObject carrying a TextMeshProTextGameObject
 * component. The constructor builds that object, applies the font manager's default font and keeps
 * it inactive. Update turns it on once the new visual status reports display, and passes color
 * changes to the TextMeshPro component. The font size and text setters update both the base fields
 * and the renderer. UpdateStatus writes position, rotation and scale to the base transform before
 * the base status update, and it is skipped once the layer is disposed.
 */
using UnityEngine;
using UnityEngine.UI;
using DalraDor.Status;

namespace DalraDor.Text
{
    /// <summary>
    /// TextMeshPro
    /// TextMeshProはフレームワーク根幹を触ることが出来ない為、GameObjectを分ける
    /// </summary>
    public class TextMeshProText : FontText
    {

        #region メンバ

        public TextMeshProTextGameObject TextGameObject { get; private set; }

        protected TMPro.TextMeshPro tmp { get { return TextGameObject?.textMeshPro; } }

        #endregion

        /// <summary>
        /// レイヤー有効化フラグ
        /// </summary>
        private bool isEnable = true;  // デフォルトは有効

        #region コンストラクタ

        public TextMeshProText() : base()
        {
            LayerType = LayerType.Text;
            Initialize();
        }

        #endregion
        
        /// <summary>
        /// 破棄処理
        /// </summary>
        public override void Dispose()
        {
            if(!isDispose)
            {
                // The isDispose check keeps DestroyObject, which nulls TextGameObject, from
                // running on a layer that is already disposed.
                DestroyObject();
            }

            base.Dispose();
        }

        ~TextMeshProText()
        {
            FinalizeQueue.Add(Dispose);
        }

        #region  メンバ関数

        void Initialize()
        {
            // コンポーネントを追加するベースゲームオブジェクトを生成する
            this.BaseGameObject = new GameObject();

            TextGameObject = this.BaseGameObject.AddComponent<TextMeshProTextGameObject>();
            
            // The owner is passed so that SetHierarchy can later reach its ParentLayer.
            TextGameObject.Initialize(this);

            // CsLayerBaseはプロトタイプ用の物なのでMonoBehaviourのインスタンスでは無い
            var font = SingletonClass<TextMeshProFontManager>.Instance.DefaultFont;
            TextGameObject.SetFont(font);

            // いきなり表示しない
            TextGameObject.gameObject.SetActive(false);
        }

        void DestroyObject()
        {
            this.BaseGameObject = null;
            // TextGameObject sits on the BaseGameObject created in Initialize, so destroying its
            // gameObject also removes the base object whose reference was just cleared.
            TextGameObject.Dispose();
            UnityEngine.GameObject.Destroy(TextGameObject.gameObject);
            TextGameObject = null;
        }

        public void SetActive(bool flag)
        {
            isEnable = flag;

            // isEnable also gates Update, so passing false both hides the object and stops
            // per-frame updates.
            TextGameObject.SetActive(flag);
        }

        /// <summary>
        /// 親子関係のHierarchyを管理する
        /// </summary>
        protected override void OnChangeParent(CsLayerBase parentLayer)
        {
            // ベースのTextMesh管理
            base.OnChangeParent(parentLayer);

            // textMeshProの子GameObjectにする
            TextGameObject.SetHierarchy();
        }

        /// <summary>
        /// 毎フレーム更新処理
        /// </summary>
        public override void Update()
        {
            // 表示していない場合は処理しない
            if(!isEnable)
            {
                return;
            }

            // 固定表示中はアップデートしない
            if (IsHold)
            {
                return;
            }

            base.Update();

            // カラーを更新する
            if (VisualStatusSet.GetUpdateColor(out Color32 color))
            {
                // 表示色を更新する
                tmp.color = color;
                // Note:Colorコマンドは頻発しているので入力、出力用で分けない場合がある
            }

            // データを表示させる
            if (newVisualStatus.IsDisplay)
            {
                // This step only ever activates the object; a false display flag does not
                // deactivate it here, and hiding goes through SetActive(false).
                TextGameObject.gameObject.SetActive(true);
            }

        }

        public override bool SetMotion(string[] param)
        {
            return base.SetMotion(param);
        }

        public override void UpdateStatus()
        {
            // DisposeされたらNullチェックに引っ掛かる
            if(isDispose)
            {
                return;
            }

            // 1つ目の処理
            UpdatePosition();

            // 2つ目の処理
            base.UpdateStatus();
        }

        private void UpdatePosition()
        {
            // 現在のステータスからゲームオブジェクトの情報を更新する
            var status = Status;

            // TextMeshProは親Layerで座標を保持してる
            var t = BaseGameObject.transform;
            // Position goes to localPosition, relative to the parent set by SetHierarchy, with Y
            // passed through FlipY. Rotation, by contrast, is set in world space.
            t.localPosition = status.Position.FlipY();
            t.rotation = status.Quaternion;
            t.localScale = status.Scale;
        }

        #endregion


        #region オーバーライドメソッド

        /// <summary>
        /// フォントサイズを入力
        /// </summary>
        /// <param name="size"></param>
        public override void SetFontSize(int size)
        {
            base.SetFontSize(size);
            // TextGameObject multiplies the size by ten, so a size of 3 becomes a fontSize of 30.
            TextGameObject.SetFontSize(size);
        }

        
        /// <summary>
        /// 文字列を入力
        /// </summary>
        /// <param name="text"></param>
        public override void SetText(string text)
        {
            base.SetText(text);
            TextGameObject.SetText(text);
        }
        
        #endregion
    }
}
