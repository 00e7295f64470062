/*
 * Save-slot panel that fills its child parts from a chosen save file. SetProp stores a private
 * copy of each part's description keyed by part id, and SetSaveData opens a slot and draws.
 * DrawPanel walks every stored part and turns its source (a global flag, the save message or scene
 * title, file time fields, a set number or a thumbnail) into text, digit graphics or an image
 * through the base panel's setters. Thumbnails are redrawn only when a slot change forces it or
 * their image has no graphic. SetPropNumber defers a redraw to the next Update, and GetPTypeParam
 * parses a script parameter string into a part's source fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectSavePanel : FeScriptObjectPanel
    {

        //セーブ情報
        public class SavePanelProp
        {
            /// <summary>
            /// type chooses how a part is drawn; stype chooses where its value comes from.
            /// </summary>
            public PanelType type;
            public SavePanelType stype;
            public int flag;
            public int place;

            /// <summary>
            /// For STRING sources only ids 512 and 513 are read, selecting the save message and the
            /// scene title.
            /// </summary>
            public int id;
            public int ssize;
            public Color32 scolor;
            public int slen;

            public string obj;
            public int dim;
            /// <summary>
            /// CopyFrom shares this image object rather than duplicating it.
            /// </summary>
            public FeScriptObjectImage img;
            public bool direct;

            public int line;
            public int line_h;
            public int number;
            public string face;

            /// <summary>
            /// Passed to GetThumbnail for IMAGE_SCALE sources; IMAGE sources use 0,0.
            /// </summary>
            public int dx;
            public int dy;
            public Rect clip;

            public void Initialize()
            {
                type = PanelType.NORMAL;
                stype = SavePanelType.FLAG;
                flag = 0;
                place = 0;

                id = 0;
                ssize = 0;
                scolor = Color.clear;
                slen = 0;

                obj = "";
                dim = 0;
                img = null;
                direct = false;

                line = 0;
                line_h = 0;
                number = 0;
                face = "";

                dx = 0;
                dy = 0;
                clip = Rect.zero;
            }

            /// <summary>
            /// Copies fields one by one so SetProp can keep a copy that the caller's later edits do
            /// not reach, apart from the shared img.
            /// </summary>
            public void CopyFrom(SavePanelProp src)
            {
                type = src.type;
                stype = src.stype;
                flag = src.flag;
                place = src.place;

                id = src.id;
                ssize = src.ssize;
                scolor = src.scolor;
                slen = src.slen;

                obj = src.obj;
                dim = src.dim;
                img = src.img;
                direct = src.direct;

                line = src.line;
                line_h = src.line_h;
                number = src.number;
                face = src.face;

                dx = src.dx;
                dy = src.dy;
                clip = src.clip;
            }
        }
        /// <summary>
        /// Filled only by SetProp, where a repeated id replaces the earlier entry; DrawPanel visits
        /// every entry on each redraw.
        /// </summary>
        private Dictionary<int, SavePanelProp> mapSaveProp;

        public enum SavePanelType
        {
            FLAG, IMAGE, STRING, DATE_YEAR, DATE_MONTH, DATE_DAY, DATE_HOUR, DATE_MINUTE, DATE_SECOND, NUMBER, IMAGE_SCALE
        };

        public FeScriptObjectSavePanel(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.SAVEPANEL;
            mapSaveProp = new Dictionary<int, SavePanelProp>();
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Set by SetPropNumber; the next Update redraws without forcing thumbnails and then clears
        /// it.
        /// </summary>
        bool updatePanel;
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (updatePanel)
            {
                DrawPanel(false);
                updatePanel = false;
            }
        }

        public void SetProp(int id, SavePanelProp prop)
        {
            var src = new SavePanelProp();
            src.CopyFrom(prop);
            if (mapSaveProp.ContainsKey(id))
            {
                mapSaveProp[id] = src;
            }
            else
            {
                mapSaveProp.Add(id, src);
            }
        }

        /// <summary>
        /// -1 matches no slot, so after ForceUpdate the next SetSaveData counts as a change and
        /// forces thumbnails.
        /// </summary>
        private int currentDataNo = -1;
        private SaveData saveData;
        public bool SetSaveData(int no, int id, int fstart)
        {
            // A fresh SaveData is opened on every call, even for the same slot; only force depends
            // on whether the slot changed.
            saveData = new SaveData();
            saveData.Open(no);
            // Showing slot 3 after slot 2 forces a redraw; showing slot 3 again does not, so
            // thumbnails already drawn are kept.
            bool force = currentDataNo != no;
            currentDataNo = no;
            return DrawPanel(force);
        }

        public void ForceUpdate()
        {
            currentDataNo = -1;
        }

        public bool DrawPanel(bool force)
        {
            // With no slot opened yet, nothing is drawn and false is returned.
            if (saveData == null)
            {
                return false;
            }

            // Read once and shared by every date field in this pass.
            DateTime dt = saveData.GetFileTime();

            foreach (var kvp in mapSaveProp)
            {
                int id = kvp.Key;
                var P = kvp.Value;
                switch (P.type)
                {
                    // NORMAL parts are reset through the base setter whatever their stype.
                    case PanelType.NORMAL:
                        {
                            //変化なし。このままでいい
                            SetProp_Normal(id);
                        }
                        break;

                    case PanelType.IMAGE:
                        {
                            // IMAGE parts are drawn only with an IMAGE source; other stypes leave
                            // them untouched.
                            if (P.stype != SavePanelType.IMAGE)
                            {
                                break;
                            }
                            //セーブのサムネイルにするとき
                            if (!force)
                            {
                                // Unforced draws skip a thumbnail whose child image already has a
                                // graphic, so repeated redraws of the same slot keep it.
                                string pname = MakeChildObjectName(id);
                                var img = objectManager.GetObject(pname, 0) as FeScriptObjectImage;
                                if (img != null)
                                {
                                    if (img.csGraphic != null)
                                    {
                                        break;
                                    }
                                }
                            }
                            SearchProp(id, false);
                            Vector3 pos = Vector3.zero;
                            pos.z = GetOrgPriority(id);
                            SetProp_Image(id, saveData.GetThumbnail(0, 0), true);
                        }
                        break;

                    case PanelType.IMAGEOBJ:
                        {
                            // IMAGEOBJ parts are not touched by save data.
                            ;
                        }
                        break;

                    default:
                        {
                            // Other panel types first derive a value from stype and then render it
                            // according to type; flg records whether a value was found.
                            string str_buff = "";
                            int buff = 0;
                            bool flg = false;
                            switch (P.stype)
                            {
                                case SavePanelType.FLAG:
                                    {
                                        buff = scriptPlayer.GetGlobalVariable(P.flag);
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.STRING:
                                    {
                                        // Other ids with a STRING source leave flg false, so the
                                        // part is not redrawn.
                                        if (P.id == 512)
                                        {
                                            str_buff = saveData.GetMessage();
                                            flg = true;
                                        }
                                        else if (P.id == 513)
                                        {
                                            str_buff = saveData.GetSceneTitle();
                                            flg = true;
                                        }
                                    }
                                    break;

                                case SavePanelType.DATE_YEAR:
                                    {
                                        // Date parts use the save file's time: a file written at
                                        // 14:05 gives 14 for DATE_HOUR and 5 for DATE_MINUTE, with
                                        // no zero padding.
                                        buff = dt.Year;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.DATE_MONTH:
                                    {
                                        buff = dt.Month;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.DATE_DAY:
                                    {
                                        buff = dt.Day;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.DATE_HOUR:
                                    {
                                        buff = dt.Hour;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.DATE_MINUTE:
                                    {
                                        buff = dt.Minute;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.DATE_SECOND:
                                    {
                                        buff = dt.Second;
                                        str_buff = string.Format("{0}", buff);
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.NUMBER:
                                    {
                                        // NUMBER leaves str_buff empty, so STRING and NUMBER_S
                                        // panels receive an empty string while NUMBER_O and
                                        // NUMBER_I receive the number.
                                        buff = P.number;
                                        flg = true;
                                    }
                                    break;

                                case SavePanelType.IMAGE_SCALE:
                                    {
                                        //サムネイルイメージ
                                        if (!force)
                                        {
                                            string pname = MakeChildObjectName(id);
                                            var img = objectManager.GetObject(pname, 0) as FeScriptObjectImage;
                                            if (img != null)
                                            {
                                                if (img.csGraphic != null)
                                                {
                                                    // This break leaves only the inner switch; flg is
                                                    // still false, so nothing further is drawn for the
                                                    // part.
                                                    break;
                                                }
                                            }
                                        }
                                        SearchProp(id, false);
                                        Vector3 pos = Vector3.zero;
                                        pos.z = GetOrgPriority(id);

                                        //セーブデータからサムネイル用のイメージを取得
                                        SetProp_Image(id, saveData.GetThumbnail(P.dx, P.dy), true);
                                    }
                                    // IMAGE_SCALE never sets flg, so the rendering switch below is
                                    // skipped for it.
                                    break;

                            }

                            if (flg == true)
                            {
                                // STRING and NUMBER_S draw text with the part's size, colour,
                                // length, line and face settings; NUMBER_O draws through obj and
                                // dim, NUMBER_I through img, and any other type draws nothing.
                                switch (P.type)
                                {
                                    case PanelType.STRING:
                                        {
                                            SetProp_String(id, str_buff, P.ssize, P.scolor, P.slen, P.line, P.line_h, P.face);
                                        }
                                        break;

                                    case PanelType.NUMBER_S:
                                        {
                                            SetProp_String(id, str_buff, P.ssize, P.scolor, P.slen, P.line, P.line_h, P.face);
                                        }
                                        break;

                                    case PanelType.NUMBER_O:
                                        {
                                            SetProp_Number_O(id, buff, P.obj, P.dim, P.place, P.direct);
                                        }
                                        break;

                                    case PanelType.NUMBER_I:
                                        {
                                            SetProp_Number_I(id, buff, P.img, P.place, P.direct);
                                        }
                                        break;
                                }
                            }
                        }
                        break;
                }
            }

            // True means a save slot is open, not that any part changed.
            return true;
        }

        public override bool SetPropNumber(int id, int num)
        {
            // Unknown ids are refused before the base panel sees the number.
            if (!mapSaveProp.ContainsKey(id))
            {
                return false;
            }
            mapSaveProp[id].number = num;
            base.SetPropNumber(id, num);
            // The redraw is deferred to Update and is unforced, so existing thumbnails stay.
            updatePanel = true;
            return true;
        }

        /// <summary>
        /// Fields of prop that the chosen key does not set, including type, keep their previous
        /// values.
        /// </summary>
        public static bool GetPTypeParam(string param, ref SavePanelProp prop)
        {
            // Splits on either '.' or ':', so FLAG.10.3 and FLAG:10:3 parse alike; the second and
            // third fields are evaluated as expressions into ext and repl.
            string[] param_buff = param.Split('.', ':');
            int ext = 0;
            int repl = 0;

            if (param_buff.Length < 1)
            {
                return false;
            }
            else if (param_buff.Length >= 2)
            {
                string out_str;
                // Each result is read back from the variable store's ResultValue after evaluation,
                // so evaluating and then reading must stay in this order.
                SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(param_buff[1], out out_str);
                SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out ext);
            }
            if (param_buff.Length >= 3)
            {
                string out_str;
                SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(param_buff[2], out out_str);
                SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out repl);
            }

            switch (param_buff[0])
            {
                // FLAG.10.3 sets flag 10 and place 3; the date keys keep only the second field, as
                // place.
                case "FLAG":
                    prop.stype = SavePanelType.FLAG;
                    prop.flag = ext;
                    prop.place = repl;
                    break;
                case "DATE_Y":
                    prop.stype = SavePanelType.DATE_YEAR;
                    prop.place = ext;
                    break;
                case "DATE_M":
                    prop.stype = SavePanelType.DATE_MONTH;
                    prop.place = ext;
                    break;
                case "DATE_D":
                    prop.stype = SavePanelType.DATE_DAY;
                    prop.place = ext;
                    break;
                case "DATE_H":
                    prop.stype = SavePanelType.DATE_HOUR;
                    prop.place = ext;
                    break;
                case "DATE_N":
                    prop.stype = SavePanelType.DATE_MINUTE;
                    prop.place = ext;
                    break;
                case "DATE_S":
                    prop.stype = SavePanelType.DATE_SECOND;
                    prop.place = ext;
                    break;
                // Any other key is evaluated whole as a number expression: "7" sets number 7 and
                // overwrites repl, and any extra fields are evaluated but not stored.
                default:
                    prop.stype = SavePanelType.NUMBER;
                    {
                        string out_str;
                        SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(param_buff[0], out out_str);
                        SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out repl);
                        prop.number = repl; 
                    }
                    break;
            }

            return true;
        }
    }
}
