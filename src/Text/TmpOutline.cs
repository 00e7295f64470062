/*
 * Pairs an outline color with a thickness and copies both to a TextMeshPro component through Set.
 * The Thicness setter clamps to 0..1, so 1.5 becomes 1, but the constructor stores its argument
 * without clamping. white and black each build a new half-thickness instance on every access.
 */
using UnityEngine;



namespace DalraDor.Text
{
    /// <summary>
    /// TextMeshProTextのアウトラインに関する要素
    /// </summary>
    public class TmpOutline
    {
        public Color Color;

        private float _thickness;
        
        public float Thicness
        {
            // 非常によくわからない。Thicknessって0なんだがなにが影響してるんだ
            get
            {
                return _thickness;
            }
            set
            {
                _thickness = Mathf.Clamp(value, 0f, 1f);
            }
        }



        public TmpOutline(Color color, float thicness = 0.5f)
        {
            Color = color;
            _thickness = thicness;
        }


        /// <summary>
        /// 現在のアウトラインを任意のTMPにセットする
        /// </summary>
        /// <param name="tmp"></param>
        public void Set(TMPro.TextMeshPro tmp)
        {
            tmp.outlineColor = Color;
            tmp.outlineWidth = _thickness;
        }

        public static TmpOutline white
        {
            get
            {
                return new TmpOutline(Color.white, 0.5f);
            }
        }

        public static TmpOutline black
        {
            get
            {
                return new TmpOutline(Color.black, 0.5f);
            }
        }
    }
}
