/*
 * Unity component that owns the TextMeshPro renderer for one TextMeshProText layer. Initialize
 * must run before any setter: it adds a RectTransform, a MeshRenderer and the TextMeshPro
 * component, then builds a material on the mobile distance-field shader. The owning layer drives
 * it through the setters, and SetHierarchy moves it under the parent layer's GameObject. Its
 * material is destroyed on Dispose and replaced whenever SetFont rebuilds it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DalraDor.Text
{
    /*
     *  TextMesh Pro GameObject
     * 
     */
    public class TextMeshProTextGameObject : MonoBehaviour
    {
        #region メンバ

        public TMPro.TextMeshPro textMeshPro { get; protected set; }

        TextMeshProText Owner;

        RectTransform rectTransform;

        MeshRenderer meshRenderer;

        UnityEngine.Material textMaterial;

        #endregion

        #region インタフェース

        void Start()
        {
        }

        void Update()
        {
        }

        public void Dispose()
        {
            // Only the material built in InitializeMaterial is destroyed here; the GameObject
            // itself is destroyed by the owning TextMeshProText.
            Destroy(textMaterial);
        }

        public void Initialize(TextMeshProText owner)
        {
            Owner = owner;
            InitializeRectTransform();
            meshRenderer = gameObject.AddComponent<MeshRenderer>();
            InitializeTextMeshPro();
        }

        /// <summary>
        /// RectTransformコンポーネントを取得する
        /// </summary>
        void InitializeRectTransform()
        {
            // Centred anchors and pivot make the transform position the middle of a 64 by 64 rect,
            // so text is laid out around that point.
            rectTransform = gameObject.AddComponent<RectTransform>();
            
            // 位置
            rectTransform.position = Vector3.zero;        
            // RectTransformのサイズ
            rectTransform.sizeDelta = new Vector2Int(64,64);

            // アンカーは中央
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// TextMeshProを初期化する
        /// </summary>
        void InitializeTextMeshPro()
        {
            textMeshPro = gameObject.AddComponent<TMPro.TextMeshPro>();
            InitializeMaterial();
        }

        /// <summary>
        /// TextMeshのマテリアルを初期化する。
        /// TMProComponentはマテリアルに決して触れない。
        /// </summary>
        void InitializeMaterial()
        {
            // 使用するシェーダーを読み込む
            var shader = Shader.Find("TextMeshPro/Mobile/Distance Field");

            // マテリアルを生成してシェーダをセット (前のマテリアルは破棄する)
            if (textMaterial != null)
            {
                // SetFont calls this again after construction, so the earlier material is
                // destroyed before a new one replaces it.
                Destroy(textMaterial);
            }
            textMaterial = new UnityEngine.Material(shader);

            // 初期カラーは白
            textMaterial.color = new Color(1, 1, 1, 1);
            // The face color starts white and the outline color property of the shader starts
            // black.
            textMaterial.SetColor("_OutlineColor", Color.black);

            // 文章の中央揃え
            textMeshPro.alignment = TMPro.TextAlignmentOptions.Center;

            // マテリアルセット
            textMeshPro.material = textMaterial;

            // レイキャストターゲットはすべて無効
            textMeshPro.raycastTarget = false;

            // 文字折り返しを有効
            textMeshPro.enableWordWrapping = true;

            // RectTransformを超えたらOverflow
            textMeshPro.overflowMode = TMPro.TextOverflowModes.Overflow;
        }

        /// <summary>
        /// フォントアセットを設定する
        /// </summary>
        /// <param name="font"></param>
        public void SetFont(TextMeshProFont font)
        {
            // After the font asset changes, InitializeMaterial runs again once the mesh is
            // updated; it creates a fresh material and reapplies alignment, raycast, wrapping and
            // overflow settings.
            textMeshPro.font = font.Asset;
            // マテリアルを初期化する方法がわからないから トラブルの原因になるよ～
            textMeshPro.UpdateFontAsset();
            textMeshPro.ForceMeshUpdate();
            InitializeMaterial();
        }

        /// <summary>
        /// 親レイヤーを見て、同じゲームオブジェクト配下に配置する
        /// </summary>
        public void SetHierarchy()
        {
            // The owner must have a parent layer with a BaseGameObject. Passing false for
            // worldPositionStays keeps the local transform values instead of the world ones.
            var p = Owner.ParentLayer.BaseGameObject;
            this.gameObject.transform.SetParent(p.transform, false);
        }

        /// <summary>
        /// アクティブ状態にする
        /// </summary>
        /// <param name="flag"></param>
        public void SetActive(bool flag)
        {
            gameObject.SetActive(flag);
        }

        /// <summary>
        /// フォントサイズをセットする
        /// 10倍した値をセットする
        /// </summary>
        /// <param name="size"></param>
        public void SetFontSize(float size)
        {
            // Size is scaled by ten, so 3 becomes 30; the owner passes its int size, which widens
            // to float.
            textMeshPro.fontSize = size * 10;
        }

        /// <summary>
        /// テキストをセットする
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            textMeshPro.text = text;
            // レイアウトが変わる場合としない場合がある。TextMeshProはよく分からない。 Processは基本必須だろ
            textMeshPro.ForceMeshUpdate();
        }

        /// <summary>
        /// テキストマテリアルのカラーをセットする
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            // This writes the material's color, not the vertex color that TextMeshProText.Update
            // sets through tmp.color.
            textMeshPro.material.color = color;
        }

        public void SetColor(string name, Color color)
        {
            textMeshPro.material.SetColor(name, color);
        }

        /// <summary>
        /// テキストアウトラインのカラーをセットする
        /// </summary>
        /// <param name="outline"></param>
        public void SetOutline(TmpOutline outline)
        {
            outline.Set(textMeshPro);
        }
        
        /// <summary>
        /// テキストのスタイルを変更する
        /// </summary>
        /// <param name="fontStyles"></param>
        public void SetFontStyles(TMPro.FontStyles fontStyles)
        {
            textMeshPro.fontStyle = fontStyles;
        }

        
        /// <summary>
        /// テキストの太さを変更する
        /// </summary>
        /// <param name="fontWeights"></param>
        public void SetFontWeight(TMPro.FontWeights fontWeights)
        {
            textMeshPro.fontWeight = (int)fontWeights;
        }


        #endregion


    }
}
