/*
 * Shows part of the scene's message log as a fixed number of text rows, one NovelLayer per row,
 * each placed by a position and size read from image data. SetInitializeParam collects the row
 * count, anchor, colour, priority and the file/ID pairs for row positions and sizes. Initialize
 * then builds one layout and one layer per row and fills the rows from the log. currentIndex is
 * the log offset of the entry in the last row. SetPos, Move and MovePage change it and redraw at
 * once, while Reset defers the redraw to the next Update.
 */
using System.Collections.Generic;
using DalraDor.Module.DalraDor2;
using DalraDor.Text;

namespace DalraDor.Module.FeScript
{
    class FeScriptObjectLogString : FeScriptObject
    {
        /// <summary>
        /// Taken from the parent TaskCs2Scene's player in Initialize. It stays null when the parent
        /// task is another type, and UpdateIndex then leaves the rows untouched.
        /// </summary>
        private Cs2LogInfo logInfo;
        public float Priority;          // 優先順位
        /// <summary>
        /// Row count from the COUNT parameter. It sets how many layers and layouts Initialize
        /// creates and is the step size of MovePage.
        /// </summary>
        private int textCount;          // 表示行数
        private int marginX1;
        private int marginY1;
        private int marginX2;
        private int marginY2;
        /// <summary>
        /// Log index shown in the last row; row textCount-1-k shows entry currentIndex+k. Move and
        /// MovePage keep it between 0 and Log.Count - textCount.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Image file and base ID for row positions: row i reads entry idPosition+i. fileSize and
        /// idSize work the same way for row sizes.
        /// </summary>
        private string filePosition;
        private int idPosition;
        private string fileSize;
        private int idSize;
        /// <summary>
        /// Same indexing as listLayout. Dispose disposes the layers and clears this list.
        /// </summary>
        private List<NovelLayer> textMessage = new List<NovelLayer>();        // メッセージレイヤ
        private LayoutFontSize fontSize = new LayoutFontSize();
        /// <summary>
        /// Set by Reset and consumed by the next Update, which redraws the rows once.
        /// </summary>
        private bool needReset;
        private List<Layout> listLayout = new List<Layout> ();

        /// <summary>
        /// One row's position and text-area size. SetMargin uses size as the far corner of the text
        /// area and position as the layer position.
        /// </summary>
        private class Layout
        {
            public UnityEngine.Vector2 position;
            public UnityEngine.Vector2 size;
        }

        // コンストラクタ
        public FeScriptObjectLogString(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.LOGSTRING;
        }

        // 解放処理
        public override void Dispose()
        {
            base.Dispose();

            // Clearing after disposal leaves nothing in the list, so a second Dispose has no
            // layers left to dispose.
            if (textMessage != null)
            {
                // レイヤを確実に消す!
                foreach (var nl in textMessage)
                {
                    nl.Dispose();
                }
                textMessage.Clear();
            }
        }
        
        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);

            // Pairs heads and params by index up to the shorter list; heads without a case here
            // are ignored.
            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                switch (head[i])
                {
                    case InitializeHead.BASE:
                        this.Status.Anchor = param[i].paramVector2;
                        break;
                    case InitializeHead.POS2:
                        {
                            string filename;
                            int id;
                            if (objectManager.GetFilenameAndID(param[i].paramString, out filename, out id) == false)
                            {
                                // A failed lookup skips the entry and keeps any earlier file/ID
                                // pair.
                                continue;
                            }
                            filePosition = filename;
                            idPosition = id;
                        }
                        break;
                    case InitializeHead.SIZE2:
                        {
                            string filename;
                            int id;
                            if (objectManager.GetFilenameAndID(param[i].paramString, out filename, out id) == false)
                            {
                                continue;
                            }
                            fileSize = filename;
                            idSize = id;
                        }
                        break;
                    case InitializeHead.COLOR:
                        this.Status.Color = param[i].paramColor;
                        break;
                    case InitializeHead.BLEND:
                        // Replaces only the alpha and keeps the current RGB. Order in the list
                        // matters: a COLOR that comes after a BLEND overwrites this alpha.
                        this.Status.Color = new UnityEngine.Color32(this.Status.Color.r, this.Status.Color.g, this.Status.Color.b, (byte)param[i].paramInt);
                        break;
                    case InitializeHead.PRI:
                        // Stored as a float. Initialize turns it into a z value via SetPriority.
                        Priority = param[i].paramInt;
                        break;
                    case InitializeHead.DISP:
                        this.Status.IsDisplay = param[i].paramBool;
                        break;
                    case InitializeHead.COUNT:
                        textCount = param[i].paramInt;
                        break;
                }
            }
        }

        /// <summary>
        /// The order of steps matters. SetPriority writes z into Status.Anchor before ApplyStatus
        /// pushes the anchor to every layer. SetMargin runs after ApplyStatus, so each row's layout
        /// position replaces the shared Status.Position that ApplyStatus set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            TaskCs2Scene task = scriptPlayer.scriptTask.ParentScriptTask as TaskCs2Scene;
            if (task != null)
            {
                var player = task.GetPlayer();
                logInfo = player.GetCs2Data().logInfo;
            }

            // 表示変更用のレイアウトセット
            for (int i = 0; i < textCount; ++i)
            {
                Layout ly = new Layout();
                // Consecutive IDs per row: with idPosition 10 and three rows, the rows read
                // entries 10, 11 and 12.
                ly.position = scriptPlayer.GetImagePos(filePosition, idPosition + i);
                ly.size = scriptPlayer.GetImageSize(fileSize, idSize + i);
                listLayout.Add(ly);

                NovelLayer layer = new NovelLayer();

                layer.SetTextSpeed(0);
                layer.SetParentLayer(scriptPlayer.fesLayerSet.RootLayer);
                layer.ClearText();

                // 親にアタッチする場合は、NovelLayerに対する座標オフセットの補正を無効にしておく
                if (isAttachParent)
                {
                    layer.enableCorrectPosition = false;
                }

                if (layer.BaseGameObject != null)
                {
                    // Names the GameObject "objectName:row", for example row 2 becomes "...:2".
                    layer.BaseGameObject.name = string.Format("{0}:{1}", finalObjectName, i);
                }

                textMessage.Add(layer);
            }

            // プライオリティ反映
            SetPriority();

            // ステータスを反映
            ApplyStatus();

            // 初期マージン分の文字座標をセット
            SetMargin(0, 0, 0, 0);

            // 行の位置をリセット
            currentIndex = 0;

            // 行ごとの座標を更新
            UpdateIndex();
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            if (needReset)
            {
                // A redraw requested by Reset happens here, one frame later, and only once per
                // request.
                UpdateIndex();

                needReset = false;
            }

            if (textMessage != null)
            {
                foreach (var nl in textMessage)
                {
                    nl.Update();
                }
            }
        }


        /// <summary>
        /// Copies anchor, position, colour and display flag to every row layer. All rows get the
        /// same Status.Position; SetMargin later puts each row at its own layout position.
        /// </summary>
        public override void ApplyStatus()
        {
            foreach (var nl in textMessage)
            {
                nl.SetStatusAnchor(this.Status.Anchor);
                nl.SetStatusPosition(this.Status.Position);
                nl.SetStatusColor(this.Status.Color);
                nl.SetStatusDisplay(this.Status.IsDisplay);
                nl.UpdateStatus();
            }
        }

        // 表示状態設定
        public void SetDisp(bool disp)
        {
            this.Status.IsDisplay = disp;

            foreach (var nl in textMessage)
            {
                // Only the display flag is pushed; the other status values on the layers are left
                // as they are.
                nl.SetStatusDisplay(this.Status.IsDisplay);
                nl.UpdateStatus();
            }
        }


        // カレントの位置から行ごとの座標を更新
        private void UpdateIndex()
        {
            if (logInfo == null)
            {
                return;
            }

            int total = logInfo.Log.Count;
            int lastLayoutNo = textCount - 1;
            // Shortens the range when fewer entries remain than rows. With 3 entries, 5 rows and
            // currentIndex 0, lastLayoutNo is 2: rows 2, 1 and 0 get Log[0], Log[1] and Log[2],
            // and rows 3 and 4 keep their old text.
            if (total - currentIndex < textCount)
            {
                lastLayoutNo = total - 1;
            }

            // Fills from the last row upward. With 20 entries, 5 rows and currentIndex 3, row 4
            // gets Log[3] and row 0 gets Log[7].
            for (int i = lastLayoutNo, ti = 0; i >= 0; --i, ++ti)
            {
                var layer = textMessage[i];
                var info = logInfo.Log[currentIndex + ti];
                // Clears the row first so it shows only the new message.
                layer.ClearText();
                layer.SetText(info.message);
                layer.FlushText();
            }
        }


        // プライオリティをセットする
        protected void SetPriority()
        {
            // Converts the plane priority into a z value and writes it into the anchor's z,
            // keeping its x and y.
            float z = PlanePriorityToZ(Priority);
            UnityEngine.Vector3 v = this.Status.Anchor;
            v.z = z;
            this.Status.Anchor = v;
        }

        // テキストエリアをセットする
        public void SetMargin(int x1, int y1, int x2, int y2)
        {
            marginX1 = x1;
            marginY1 = y1;
            marginX2 = x2;
            marginY2 = y2;

            // Text area per row runs from (x1, y1) to (size.x, size.y - y2), and x2 becomes the
            // kinsoku margin. Example: size (600, 40) with margins (8, 4, 16, 4) gives area (8,
            // 4)-(600, 36) and kinsoku margin 16.
            for (int i = 0; i < textMessage.Count; ++i)
            {
                UnityEngine.Vector2 start = UnityEngine.Vector2.zero;
                UnityEngine.Vector2 end = listLayout[i].size;

                start.x += marginX1;
                start.y += marginY1;
                end.y -= marginY2;
                textMessage[i].SetTextArea(start, end);
                textMessage[i].SetKinsokuMargin(marginX2);
                UnityEngine.Vector3 v = listLayout[i].position;
                // Only x and y come from the layout; z is forced to 0.
                v.z = 0;
                textMessage[i].SetStatusPosition(v);
            }
        }

        // テキストのサイズをセット
        public void SetFontSize(int size)
        {
            foreach (var nl in textMessage)
            {
                nl.SetFontSize(size);
            }
        }

        // テキストのサイズをセット
        public void SetFontSize(int ss, int s, int m, int l, int ll)
        {
            // Replaces the previous size table; m is both the table's base and the size given to
            // each layer.
            fontSize = new LayoutFontSize(m);
            fontSize.SetFontSize("fss", (float)ss);
            fontSize.SetFontSize("fs", (float)s);
            fontSize.SetFontSize("fn", (float)m);
            fontSize.SetFontSize("fl", (float)l);
            fontSize.SetFontSize("fll", (float)ll);

            foreach (var nl in textMessage)
            {
                nl.SetFontSize(m);
                nl.SetFontSize(fontSize);
            }
        }

        // ルビのサイズをセット
        public void SetRubySize(int size)
        {
        }


        //---------------
        // LOG用
        public void Reset()
        {
            // Only sets a flag; the rows are redrawn at the next Update.
            needReset = true;
        }

        public int GetMax()
        {
            // Number of log entries, used as the scroll range.
            return logInfo.Log.Count;
        }

        public int GetPos()
        {
            // Inverse of SetPos. With 20 entries and 5 rows, currentIndex 0 gives 15 and
            // currentIndex 15 gives 0. When the log is shorter than the row count, the result is
            // clamped to 0.
            int val = logInfo.Log.Count - textCount - currentIndex;
            if (val < 0)
            {
                val = 0;
            }
            return val;
        }

        public void SetPos(int pos)
        {
            // SetPos(15) with 20 entries and 5 rows gives currentIndex 0. A result below 0 is
            // clamped to 0.
            currentIndex = logInfo.Log.Count - textCount - pos;
            if (currentIndex < 0)
            {
                currentIndex = 0;
            }
            UpdateIndex();
        }

        public void Move(int dir)
        {
            int old = currentIndex;
            // A positive dir lowers currentIndex. With 20 entries and 5 rows, currentIndex 3 and
            // Move(-2) gives 5, and Move(10) gives -7, which is clamped to 0.
            currentIndex -= dir;
            // The upper clamp runs first. When the log has fewer entries than rows, it goes
            // negative and the lower clamp then sets 0.
            if (currentIndex + textCount >= logInfo.Log.Count)
            {
                currentIndex = logInfo.Log.Count - textCount;
            }
            if (currentIndex <= 0)
            {
                currentIndex = 0;
            }
            // Redraws only when the offset really changed.
            if (old != currentIndex)
            {
                UpdateIndex();
            }
        }

        public void MovePage(int dir)
        {
            int old = currentIndex;
            // Scrolls one page of textCount rows. With 20 entries and 5 rows, MovePage(-1) from 0
            // gives 5, and MovePage(-4) gives 20, which is clamped to 15.
            currentIndex -= dir * textCount;

            if (currentIndex + textCount >= logInfo.Log.Count)
            {
                currentIndex = logInfo.Log.Count - textCount;
            }
            if (currentIndex <= 0)
            {
                currentIndex = 0;
            }
            if (old != currentIndex)
            {
                UpdateIndex();
            }
        }

        public bool GetBlockInfo(int line, out int block, out int min, out int max, out int pcm)
        {
            block = -1;
            min = -1;
            max = -1;
            pcm = 0;
            int index = logInfo.Log.Count - line - 1;
            var node = logInfo.GetNode(index);
            if (node == null)
            {
                // Returns false when GetNode finds no node for that index. On success only pcm is
                // filled in, and block, min and max stay -1.
                return false;
            }

            if (node.pcmlist != null)
            {
                pcm = node.pcmlist.Count;
            }

            return true;
        }


        //--------
        // SCRIPTER3.1
        // FLOW制御
        public void SetFeed(int x, int y)
        {
            foreach (var nl in textMessage)
            {
                // Each row layer gets y as its line-feed size.
                nl.SetLineFeedSize(y);
            }
        }
    }
}
