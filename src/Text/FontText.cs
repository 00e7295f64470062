/*
 * Base text layer that stores font size, text and a hold flag, and exposes the status color as
 * Color. It uses a layer id of -1 and gets its parent layer later. SetPosition converts image
 * coordinates through the parent NovelLayer and does nothing while the parent is missing or of
 * another type. Derived classes override the virtual setters to pass the values on to a renderer.
 */
using DalraDor;
using DalraDor.Status;
using UnityEngine;

/* 
 * ※重要※ テキストの座標参照点は文字の左下になってます。やりたいテキスト処理上気をつけて下さい。
 * 
 * */

namespace DalraDor.Text
{
    public class FontText : CsLayerBase
    {
        public int FontSize { get; protected set; }

        public string Text { get; protected set; }

        /// <summary>
        /// While this is true, TextMeshProText.Update returns early and stops applying status
        /// changes.
        /// </summary>
        public bool IsHold = false;

        public Color32 Color
        {
            get { return Status.Color; }
            set { Status.Color = value; }
        }

        public FontText() : base()
        {
            this.LayerType = LayerType.Text;

            // レイヤーIDは親ではないため-1で統一する
            LayerId = new CsLayerId(this, -1);
            // 親レイヤーの情報は後で(開始時に)受け取る
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        ~FontText()
        {
            // The finalizer only queues Dispose on FinalizeQueue instead of running it.
            FinalizeQueue.Add(Dispose);
        }
        
        /// <summary>
        /// 文字の大きさを入力
        /// </summary>
        /// <param name="size"></param>
        public virtual void SetFontSize(int size)
        {
            this.FontSize = size;
        }


        /// <summary>
        /// 文字の内容を入力
        /// </summary>
        /// <param name="text"></param>
        public virtual void SetText(string text)
        {
            this.Text = text;
        }

        public virtual void SetPosition(Vector3 position)
        {
            var pl = ParentLayer as NovelLayer;
            if (pl != null)
            {
                // IMG → Unity座標系に変更
                newVisualStatus.Position = pl.ConvertPosition( position.x, position.y);
            }
        }
    }
}
