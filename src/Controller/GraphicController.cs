/*
 * Sends script graphic commands to graphic objects that live in a shared keyed manager from
 * KeyManager, finding each one by its string key. Each single-key command looks up the entry, does
 * nothing when the lookup yields null, and otherwise calls a setter on the graphic. Each
 * string-array overload loops over its keys and calls the single-key version for each key in
 * order. In this controller, the create, load, preload and color-box commands add entries, and
 * they store a CsGraphicAtrasTexture, reusing the one already under the key when there is one.
 * Update and the bulk methods visit every managed graphic, while the one-shot motion methods skip
 * graphics flagged IsIncludeContinuation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DalraDor.Script;
using DalraDor.Status;

namespace DalraDor.Controller
{
    /// <summary>
    /// GraphicPlaneに対応するGraphicObjectに関する制御を行うコントローラー
    /// </summary>
    public class GraphicController : SingletonClass<GraphicController>
    {

        //! 管理クラス
        private GraphicManager graphicManager = KeyManager<GraphicManager, CsGraphic>.Instance;

        public void Initialize() 
        {
            // 初期化するものが無い
        }
        
        //! グラフィックのクリアを行う
        private void ClearGraphic(CsGraphic graphic)
        {
            graphic.ClearGraphic();
        }

        //! 再生中のすべてのワンショットモーションを終了する
        public void TerminateOneshotMotion()
        {
            // Graphics marked IsIncludeContinuation are left untouched, as are graphics with an
            // empty motion list; each remaining graphic is forced to the end of its motion within
            // the same call.
            foreach (var graphic in graphicManager.Values)
            {
                if (!graphic.IsIncludeContinuation)
                {
                    if (graphic.GetMotionList().Count > 0)
                    {
                        //グラフィックコントローラのステータスを適応する
                        // Updateは0秒にしてステータスに変更を加えないようにする
                        graphic.UpdateMotion(0.0f);
                        graphic.TerminateMotion();
                        graphic.UpdateMotion(0.0f);
                        // ここで残りのステータスを0秒で全て適応してしまう

                        graphic.ClearMotion();
                        // ここでUpdateStatusをかけないとFRAMEコマンドのモーションが終わらない
                        graphic.UpdateStatus();
                    }
                }
            }
        }

        //! グラフィックのステータスを適応する
        public void UpdateStatus()
        {
            foreach (var graphic in graphicManager.Values)
            {
                graphic.UpdateStatus();
            }
        }

        //! グラフィックの更新を停止する
        public void StayUpdateStatus(bool stay)
        {
            foreach (var graphic in graphicManager.Values)
            {
                // The flag is written on every graphic, continuation ones included, and this
                // method does not call UpdateStatus itself.
                graphic.stayUpdate = stay;
            }
        }

        //! 再生中のすべてのワンショットモーションを終了する
        public bool IsTerminateOneshotMotion()
        {
            // This is the polling counterpart to TerminateOneshotMotion. It returns false at the
            // first non-continuation graphic whose IsTerminateMotion is false, and true otherwise,
            // including when the manager is empty.
            foreach (var graphic in graphicManager.Values)
            {
                if(!graphic.IsIncludeContinuation)
                {
                    if (!graphic.IsTerminateMotion)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        //! 一時的に消す
        public void TemporaryHideAll(bool hide)
        {
            foreach (var graphic in graphicManager.Values)
            {
                graphic.TemporaryHide(hide);
            }
        }

        /// <summary>
        /// 連続処理の場合はBaseをTopの先頭に差し込む
        /// </summary>
        /// <param name="key"></param>
        /// <param name="anchor"></param>
        /// <param name="position"></param>
        public void InsertDefaultParam(string key, Vector3 anchor, Vector3 position)
        {
            //! モーション
            var graphic = graphicManager[key];
            // Builds three motion entries, each a command followed by two arguments, and inserts
            // each at the top of the graphic's motion list. Every vector component is cast to int,
            // which truncates toward zero, so an anchor of (12.9, -3.7, 5) gives "base 12 -3" and
            // "pri 5". The same string array is refilled between the three calls.
            if (graphic != null)
            {
                string[] motion = new string[3];
                motion[0] = "base";
                motion[1] = ((int)anchor.x).ToString();
                motion[2] = ((int)anchor.y).ToString();

                graphic.InsertTopMotion(motion);

                motion[0] = "pri";
                motion[1] = ((int)anchor.z).ToString();
                // pri carries a single argument, the anchor's z value. Without blanking this slot,
                // it would still hold the anchor y string written for base.
                motion[2] = "";

                graphic.InsertTopMotion(motion);

                motion[0] = "pos";
                motion[1] = ((int)position.x).ToString();
                motion[2] = ((int)position.y).ToString();

                graphic.InsertTopMotion(motion);
            }
        }

        public void Update()
        {
            foreach (var graphic in graphicManager.Values)
            {
                var vss = graphic.VisualStatusSet as GraphicVisualStatusSet;
                // Only a GraphicVisualStatusSet can request a manual update; any other set type
                // gives null from the cast and is skipped.
                if(vss != null && vss.IsManualUpdate)
                {
                    // オペコードの更新処理がここに渡されないコードなので
                    // ここでUpdateStatusをかけて更新する
                    graphic.UpdateStatus();
                    // もうしたから不要にする
                    vss.IsManualUpdate = false;
                }
            }
        }


        //! 全てのグラフィック削除
        public void CommandRemoveAll()
        {
            // コレクションが処理中に変更されてしまうのでここだけこうしてる

            //グラフィックIDに一致した情報を全て削除する
            string[] keys = new string[graphicManager.Keys.Count];
            graphicManager.Keys.CopyTo(keys, 0);
            foreach (var key in keys)
            {
                // CommandRemove acts only on CsGraphicAtrasTexture entries, so entries of any
                // other graphic type stay in the manager after this loop.
                CommandRemove(key);
            }
        }

        //! グラフィック削除
        public void CommandRemove(string key)
        {
            //グラフィックIDに一致した情報を全て削除する
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            // An entry that is not a CsGraphicAtrasTexture fails the cast and is left in place,
            // neither disposed nor removed.
            if (graphic != null)
            {
                graphic.Dispose();
                graphicManager.Remove(key);
            }
        }

        public void CommandCreate(string key)
        {
            // An existing CsGraphicAtrasTexture under the key is kept as it is; an entry of any
            // other type fails the cast and is replaced by a new one.
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            if(graphic != null)
            {
                return;
            }

            graphicManager[key] = new CsGraphicAtrasTexture();
        }

        public void CommandClearAll(GraphicType type)
        {
            // Only the keys the manager returns for the given type are cleared, and their entries
            // stay in the manager.
            foreach (var key in graphicManager.GetTypeKeys(type))
            {
                CommandClear(key);
            }
        }

        //! グラフィッククリア
        public void CommandClear(string key)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                ClearGraphic(graphic);
            }
        }

        //! アンカー指定
        public void CommandBase(string key, Vector3 position)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusAnchor(position);
            }
        }
        public void CommandBase(string key, VectorMask position)
        {
            var graphic = graphicManager[key];
            if(graphic != null)
            {
                graphic.SetStatusAnchor(position);
            }
        }

        //! 位置指定
        public void CommandPosition(string key, Vector3 position)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusPosition(position);
            }
        }
        public void CommandPosition(string key, VectorMask position)
        {
            var graphic = graphicManager[key];
            if(graphic != null)
            {
                graphic.SetStatusPosition(position);
            }
        }
        //! スケール指定
        public void CommandScale(string key, Vector3 scale)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusScale(scale);
            }
        }
        public void CommandScale(string key, VectorMask scale)
        {
            var graphic = graphicManager[key];
            if(graphic != null)
            {
                graphic.SetStatusScale(scale);
            }
        }
        //! 透明度指定
        public void CommandBlend(string key, float blendRatio)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                var color = graphic.Status.Color;
                // Mathf.Lerp clamps the ratio to 0..1, so 0.5 gives 127.5, which the byte cast
                // turns into 127, and 1.5 gives 255. Only alpha changes; the other channels are
                // kept from the current status color.
                color.a = (byte)Mathf.Lerp(0.0f, 255.0f, blendRatio);
                graphic.SetStatusColor(color);
            }
        }

        //! 表示有無
        public void CommandDisp(string key, bool isDisplay)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusDisplay(isDisplay);
            }
        }
        
        /// <summary>
        /// 一時停止
        /// motionDelay処理で対応
        /// </summary>
        /// <param name="key"></param>
        /// <param name="second"></param>
        public void CommandDelay(string key, float second)
        {
        }

        /// <summary>
        /// 未実装
        /// </summary>
        /// <param name="key"></param>
        /// <param name="param"></param>
        public void CommandGet(string key, string param)
        {
        }

        public void CommandClone(string destinationKey, string sourceKey)
        {
        }

        //! 加算位置
        public void CommandShift(string key, Vector3 offsetPosition)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusShift(offsetPosition);
            }
        }
        public void CommandShift(string key, VectorMask offsetPosition)
        {
            var graphic = graphicManager[key];
            if(graphic != null)
            {
                graphic.SetStatusShift(offsetPosition);
            }
        }

        //! モーション
        public void CommandMotion(string key, string motionParam)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetMotion(motionParam);
            }
        }

        /// <summary>
        /// プレーンリンク
        /// </summary>
        /// <param name="key"></param>
        /// <param name="plkey"></param>
        public void CommandPl(string key, string plkey)
        {
            // plコマンドはプレーンリンクを0で解除できる

            var graphic = graphicManager[key];
            // A null plkey unlinks the graphic at once. Otherwise a SetLinkPlane call that returns
            // false is also followed by ResetLinkPlane.
            if (graphic != null)
            {
                // そもそも指定した鍵がnullなら解除扱いに
                if(plkey == null)
                {
                    graphic.ResetLinkPlane();
                    return;
                }

                // プレーンのリンクに失敗したならリンクレイヤーを解除する

                if(!graphic.SetLinkPlane(plkey))
                {
                      graphic.ResetLinkPlane();
                }
            }
        }
        

        /// <summary>
        /// ワンショットモーションを停止する
        /// </summary>
        /// <param name="key"></param>
        public void CommandStop(string key)
        {
            var graphic = graphicManager[key];

            if (graphic != null)
            {
                // This works on one graphic whatever its continuation flag. Unlike
                // TerminateOneshotMotion, it does not update before terminating and does not call
                // UpdateStatus after clearing.
                graphic.TerminateMotion();
                // FRAME 0で更新する
                graphic.UpdateMotion(0.0f);
                graphic.ClearMotion();
            }
        }

        //! 画像コマンドロード
        public void CommandLoad(string key, string fileName, ImageFlipAttribute attribute = null)
        {
            // A missing or non-atlas entry is replaced by a new CsGraphicAtrasTexture, and a null
            // attribute becomes a default ImageFlipAttribute.
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            if (graphic == null)
            {
                graphic = new CsGraphicAtrasTexture();
            }

            if (attribute == null)
            {
                attribute = new ImageFlipAttribute();
            }
            graphic.SetStatusFileName(fileName, attribute);
            // Load applies the status at once; CommandPreLoad differs only in leaving out this
            // call.
            graphic.UpdateStatus();

            // The graphic is stored last, so on a first load it enters the manager only after its
            // file name and status are set.
            graphicManager[key] = graphic;
        }

        //! 画像の事前読み込み img4_ld_pre
        public void CommandPreLoad(string key, string fileName, ImageFlipAttribute attribute = null)
        {
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            if (graphic == null)
            {
                graphic = new CsGraphicAtrasTexture();
            }

            if (attribute == null)
            {
                attribute = new ImageFlipAttribute();
            }
            graphic.SetStatusFileName(fileName, attribute);
            graphicManager[key] = graphic;
        }

        //! 単色テクスチャ
        public void CommandColorBox(string key, Color32 color, Vector2 size)
        {
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            if (graphic == null)
            {
                graphic = new CsGraphicAtrasTexture();
            }

            // Uses the same replace-or-reuse rule as CommandLoad, but no UpdateStatus call
            // follows.
            graphic.SetStatusColorBox(color, size);
            graphicManager[key] = graphic;
        }

        //! toneコマンド
        public void CommandTone(string key, Color tone, bool reset)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetStatusTone(tone);
                // reset is stored as enableAutoTone after the tone itself is set.
                graphic.enableAutoTone = reset;
            }
        }

        //! pretoneコマンド
        public void CommandPreTone(string key, Color tone)
        {
            // Unlike CommandTone, only a CsGraphicAtrasTexture entry accepts a pretone, and the
            // tone is written both as the status tone and as the pretone.
            var graphic = graphicManager[key] as CsGraphicAtrasTexture;
            if(graphic != null)
            {
                graphic.SetStatusTone(tone);
                graphic.SetPreTone(tone);
            }
        }

        //! modeコマンド
        public void CommandMode(string key, CsGraphic.ColorMode mode)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetColorMode(mode);
                // The color mode is set before the file is reloaded.
                graphic.ReloadFile();
            }
        }

        //! blurコマンド
        public void CommandBlur(string key, float level)
        {
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                graphic.SetBlurLevel(level);
            }
        }
        //! attrコマンド
        public void CommandAttr(string key, int id, out int x, out int y, out int width, out int height, out int color)
        {
            // All outputs start at zero, so a missing graphic and an unknown attribute id both
            // read back as a zero rectangle with color 0.
            x = 0;
            y = 0;
            width = 0;
            height = 0;
            color = 0;
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                CsGraphic.AttributeInfo attr = graphic.GetAttribute(id);
                if (attr != null)
                {
                    x = attr.x;
                    y = attr.y;
                    width = attr.width;
                    height = attr.height;
                    color = attr.color;
                }
            }
            return;
        }

        //! atrpos
        public void CommandAttpos(string key, int id, out int x, out int y)
        {
            x = 0;
            y = 0;
            var graphic = graphicManager[key];
            if (graphic != null)
            {
                CsGraphic.AttributeInfo attr = graphic.GetAttribute(id);
                if (attr != null)
                {
                    //画像の原点を取ってみるか
                    Vector2 imageAnchor;
                    // An atlas texture supplies its own image anchor; any other graphic falls back
                    // to the x and y of its status anchor.
                    var texture = graphic as CsGraphicAtrasTexture;
                    if (texture != null)
                    {
                        imageAnchor = texture.GetImageAnchor();
                    }
                    else
                    {
                        // テクスチャ以外は無い
                        imageAnchor = (Vector2)graphic.Status.Anchor;
                    }

                    Vector3 position = graphic.Status.Position;

                    // Moves the attribute point by the anchor and the graphic position. With
                    // attr.x 100, image anchor x 40 and position x 300 the result is 360, and the
                    // int cast truncates any fraction toward zero.
                    x = (int)(attr.x - imageAnchor.x + position.x);
                    y = (int)(attr.y - imageAnchor.y + position.y);
                }
            }
            return;
        }
        
        //! 全てのグラフィック削除
        public void CommandRemove(string[] keys)
        {
            foreach (var key in keys)
            {
                CommandRemove(key);
            }
        }

        //! グラフィッククリア
        public void CommandClear(string[] keys)
        {
            foreach (var key in keys)
            {
                CommandClear(key);
            }
        }

        //! アンカー指定
        public void CommandBase(string[] keys, Vector3 position)
        {
            foreach (var key in keys)
            {
                CommandBase(key, position);
            }
        }

        //! 位置指定
        public void CommandPosition(string[] keys, Vector3 position)
        {
            foreach (var key in keys)
            {
                CommandPosition(key, position);
            }
        }
        //! スケール指定
        public void CommandScale(string[] keys, Vector3 scale)
        {
            foreach (var key in keys)
            {
                CommandScale(key, scale);
            }
        }

        //! 透明度指定
        public void CommandBlend(string[] keys, float blendRatio)
        {
            foreach (var key in keys)
            {
                CommandBlend(key, blendRatio);
            }
        }

        //! 表示有無
        public void CommandDisp(string[] keys, bool isDisplay)
        {
            foreach (var key in keys)
            {
                CommandDisp(key, isDisplay);
            }
        }

        //! 待ち
        public void CommandDelay(string[] keys, float second)
        {
            foreach (var key in keys)
            {
                CommandDelay(key, second);
            }
        }

        //! 加算位置
        public void CommandShift(string[] keys, Vector3 offsetPosition)
        {
            foreach (var key in keys)
            {
                CommandShift(key, offsetPosition);
            }
        }

        //! モーション
        public void CommandMotion(string[] keys, string motionParam)
        {
            foreach (var key in keys)
            {
                CommandMotion(key, motionParam);
            }
        }

        //! モーション
        public void CommandPl(string[] keys, string plkey)
        {
            foreach (var key in keys)
            {
                CommandPl(key, plkey);
            }
        }

        //! モーション
        public void CommandStop(string[] keys)
        {
            foreach (var key in keys)
            {
                CommandStop(key);
            }
        }

        //! toneコマンド
        public void CommandTone(string[] keys, Color32 tone, bool reset)
        {
            foreach (var key in keys)
            {
                // Each Color32 tone converts implicitly to Color, so a channel of 255 becomes 1.0
                // before the single-key CommandTone receives it.
                CommandTone(key, tone, reset);
            }
        }

        //! modeコマンド
        public void CommandMode(string[] keys, CsGraphic.ColorMode mode)
        {
            foreach (var key in keys)
            {
                CommandMode(key, mode);
            }
        }
    }
}
