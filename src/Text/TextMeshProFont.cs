/*
 * Unity component that holds a TextMeshPro font asset, a font name and a priority. In Awake it
 * caches the GameObject's name and registers itself with the TextMeshProFontManager singleton.
 */
using UnityEngine;

namespace DalraDor.Text
{
    /// <summary>
    /// TMPフォントデータを保持するC#クラス
    /// TMPを使う場合はデータだけTMPFontを含むオブジェクト配下におく必要があり。
    /// </summary>
    public class TextMeshProFont : MonoBehaviour
    {
        public string Name { get; private set; }

        [SerializeField]
        public TMPro.TMP_FontAsset Asset;

        [SerializeField]
        public string FontName;

        /// <summary>
        /// 優先度
        /// </summary>
        [SerializeField]
        public int Priority;

        void Awake()
        {
            // オブジェクト名を保持する
            this.Name = this.gameObject.name;

            // フォントマネージャに追加
            SingletonClass<TextMeshProFontManager>.Instance.Add(this);
        }
    }

}
