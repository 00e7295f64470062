/*
 * Two background-table script objects built on the image object. The first only tags itself as
 * BGTABLE and leaves Initialize empty. The second reads a TABLE parameter as a list file and loads
 * it in Initialize. It then loads images by row and column lookups and remembers the chosen file,
 * so a separately loaded tone table can report that file's colour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectBgTable : FeScriptObjectImage
    {
        public FeScriptObjectBgTable(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.BGTABLE;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
        }
    }

    internal class FeScriptObjectBgTable2 : FeScriptObjectImage
    {
        BGListTable bgTable = new BGListTable();
        BGToneTable bgToneTable = new BGToneTable();

        /// <summary>
        /// Stays empty unless SetInitializeParam sees a TABLE head; if several appear, the last one
        /// wins.
        /// </summary>
        string tableFile = "";
        string currentFile;

        public FeScriptObjectBgTable2(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.BGTABLE2;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
            for (int i = 0; i < head.Count && i < param.Count; i++)
            {
                if (head[i] == InitializeHead.TABLE)
                {
                    tableFile = param[i].paramString;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            // Runs after SetInitializeParam has filled tableFile, so the table named by the script
            // is the one read here.
            bgTable.LoadTable(tableFile);
        }

        public int GetMax()
        {
            return bgTable.GetMax();
        }

        public bool IsExist(int raw, int col)
        {
            return bgTable.GetFile(raw, col) != null;
        }

        public void LoadImage(int raw, int col)
        {
            var f = bgTable.GetFile(raw, col);
            if (f != null)
            {
                LoadImage(f);
            }
            // Set even when the lookup returns null, so GetCurrentTone then queries the tone table
            // with null rather than with the previous file.
            currentFile = f;
        }

        public void LoadToneTable(string table)
        {
            bgToneTable.LoadTable(table);
        }

        public Color32 GetCurrentTone()
        {
            Color32 col;
            // The tone comes from whichever file LoadImage last chose, not from the image
            // currently shown by other means.
            bgToneTable.GetFromFile(currentFile, out col);
            return col;
        }
    }
}
