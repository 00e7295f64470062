/*
 * Keeps the script engine's runtime objects in one map keyed by a name plus an index, so that a
 * name created as btn[3] stands for three objects at indexes 0 to 2. Script text creates them
 * through a type-word table and a switch that picks the concrete class, gives each a running
 * numeric ID and records how many indexes the name was created with. Initialization is two-step:
 * SetInitializeObjectHead first fixes what each column means, then each SetInitializeParam row
 * converts its strings by that column's kind and hands them to every object the target name
 * selects. Update, the motion calls and deletion all walk the same map.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace DalraDor.Module.FeScript
{
    /// <summary>
    /// Each object is built with a reference to this manager and its own ID, and every call here
    /// reaches objects through objectList.
    /// </summary>
    public class FeScriptObjectManager
    {
        /// <summary>
        /// Public getter with a private setter; assigned only in the constructor from the player
        /// passed in.
        /// </summary>
        public FeScriptPlayer scriptPlayer { get; private set; } = null;

        /// <summary>
        /// Live objects keyed by name and index; CreateObject treats a key holding null the same as
        /// a missing key.
        /// </summary>
        private Dictionary<ObjectName, FeScriptObject> objectList;
        /// <summary>
        /// Index count per name as given at first creation; GetObjects needs a positive count here
        /// before a bare name selects anything.
        /// </summary>
        private Dictionary<string, int> dimantionList = null;
        /// <summary>
        /// Next ID to hand out; starts at 1 and advances once for each free slot CreateObject
        /// visits, even when the switch builds nothing for that type.
        /// </summary>
        private int nextObjectID = 1;

        /// <summary>
        /// Script type words to ObjectType, built once by MakeObjectTypeTable.
        /// </summary>
        private Dictionary<string, FeScriptObject.ObjectType> objectTypeTable = null;
        /// <summary>
        /// Column header words to InitializeHead kinds, built once by MakeObjectParamTable.
        /// </summary>
        private Dictionary<string, FeScriptObject.InitializeHead> objectInitializeParamTable = null;
        /// <summary>
        /// Current column layout from SetInitializeObjectHead; entry i says how value i of each
        /// parameter row is converted.
        /// </summary>
        private List<FeScriptObject.InitializeHead> objectInitializeHead = null;

        /// <summary>
        /// Split characters for "name[index]" text; with empty entries removed, "btn[2]" gives
        /// {"btn", "2"}.
        /// </summary>
        private static char[] spritObjectSeparator = new char[] { '[', ']' };

        /// <summary>
        /// Default object name used when a caller gives none, both for CreateObject and GetObject.
        /// </summary>
        private const string tempObjectName = "$";

        /// <summary>
        /// Both tables must exist before any CreateObject or SetInitializeObjectHead call, since
        /// those index them without null checks.
        /// </summary>
        public FeScriptObjectManager(FeScriptPlayer player)
        {
            objectList = new Dictionary<ObjectName, FeScriptObject>();
            dimantionList = new Dictionary<string, int>();
            objectInitializeHead = new List<FeScriptObject.InitializeHead>();

            scriptPlayer = player;

            MakeObjectTypeTable();
            MakeObjectParamTable();
        }

        ~FeScriptObjectManager()
        {
        }

        /// <summary>
        /// Parses objName as "name" or "name[count]"; the bracket value here is a count, not an
        /// index. Fails when the type word is not in the table. A missing or zero count becomes 1,
        /// so "btn" makes btn[0] and "btn[3]" makes btn[0], btn[1] and btn[2]. The count goes
        /// through the plain integer parse in GetObjectName, so non-numeric count text reads as 0
        /// and also becomes 1.
        /// </summary>
        public bool CreateObject(string typeName, string objName = tempObjectName)
        {
            if( objectTypeTable.ContainsKey(typeName) == false )
                return false;

            FeScriptObject.ObjectType objType = objectTypeTable[typeName];

            string name;
            int dim;
            if( GetObjectName(objName, out name, out dim) == false )
                return false;

            if( dim == 0 )
                dim = 1;

            return CreateObject(objType, name, dim);
        }

        /// <summary>
        /// Fills indexes 0 to dimantion-1 of name. A slot that already holds an object is kept
        /// untouched, so calling again with a larger count only adds the new indexes. Returns true
        /// even when nothing was created, including for a count of 0 or less.
        /// </summary>
        public bool CreateObject(FeScriptObject.ObjectType objectType, string name, int dimantion)
        {
            for (int i = 0; i < dimantion; i++)
            {
                ObjectName objName = new ObjectName();
                objName.name = name;
                objName.dimantion = i;
                // Only free slots, absent or null, get a new object and use up an ID.
                if (objectList.ContainsKey(objName) == false || objectList[objName] == null)
                {
                    FeScriptObject obj = null;
                    // Several types share a class: VIEW builds a plain FeScriptObject, and the
                    // three UTF8 string kinds build the same classes as STRING, LOGSTRING and
                    // NVSTRING. A type with no case here leaves obj null.
                    switch (objectType)
                    {
                        case FeScriptObject.ObjectType.BASE:
                            obj = new FeScriptObject(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.CIMAGE:
                            obj = new FeScriptObjectCImage(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.IMAGE:
                            obj = new FeScriptObjectImage(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.CPLANE:
                            obj = new FeScriptObjectCPlane(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.PLANE:
                            obj = new FeScriptObjectPlane(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.VIEW:
                            obj = new FeScriptObject(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.BUTTON:
                            obj = new FeScriptObjectButton(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.DRAW:
                            obj = new FeScriptObjectDraw(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.WIPE:
                            obj = new FeScriptObjectWipe(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SOUND:
                            obj = new FeScriptObjectSound(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SNDTABLE:
                            obj = new FeScriptObjectSndTable(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.PANEL:
                            obj = new FeScriptObjectPanel(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SAVEPANEL:
                            obj = new FeScriptObjectSavePanel(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SCROLL:
                            obj = new FeScriptObjectScroll(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SCROLL2:
                            obj = new FeScriptObjectScroll2(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.SLIDER:
                            obj = new FeScriptObjectSlider(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.BGTABLE:
                            obj = new FeScriptObjectBgTable(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.BGTABLE2:
                            obj = new FeScriptObjectBgTable2(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.CHTABLE:
                            obj = new FeScriptObjectChTable(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.CHTABLE2:
                            obj = new FeScriptObjectChTable2(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.CHTABLE3:
                            obj = new FeScriptObjectChTable3(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.STRING:
                            obj = new FeScriptObjectString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.IMGWND:
                            obj = new FeScriptObjectImgWnd(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.PARTICLE:
                            obj = new FeScriptObjectParticle(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.LOGSTRING:
                            obj = new FeScriptObjectLogString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.DIFIMAGE:
                            obj = new FeScriptObjectDifImage(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.RDRAW:
                            obj = new FeScriptObjectRDraw(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.RWIPE:
                            obj = new FeScriptObjectRWipe(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.NVSTRING:
                            obj = new FeScriptObjectNvString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.WBREAK:
                            obj = new FeScriptObjectWBreak(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.RWMOS:
                            obj = new FeScriptObjectRWMos(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.RFMOS:
                            obj = new FeScriptObjectRFMos(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.STRTABLE:
                            obj = new FeScriptObjectStrTable(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.FILELIST:
                            obj = new FeScriptObjectFileList(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.M2PLANE:
                            obj = new FeScriptObjectM2Plane(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.EFKPLANE:
                            obj = new FeScriptObjectEfkPlane(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.STRINGUTF8:
                            obj = new FeScriptObjectString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.LOGSTRINGUTF8:
                            obj = new FeScriptObjectLogString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.NVSTRINGUTF8:
                            obj = new FeScriptObjectNvString(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType.VIEWPORT:
                            obj = new FeScriptObjectViewport(this, nextObjectID);
                            break;
                        case FeScriptObject.ObjectType._BGBUTTON_:
                            obj = new FeScriptObjectBgButton(this, nextObjectID);
                            break;
                    }
                    if (obj != null)
                    {
                        // A key holding null is overwritten in place, because Add throws for a key
                        // that already exists.
                        if (objectList.ContainsKey(objName) == true)
                        {
                            objectList[objName] = obj;
                        }
                        else
                        {
                            objectList.Add(objName, obj);
                        }
                        // Tells the object its own name and index; the manager otherwise finds
                        // them only by scanning the map.
                        obj.SetObjectName(name, i);
                    }
                    nextObjectID++;
                }
            }
            // Only the first count recorded for a name is kept: creating "btn[3]" then "btn[5]"
            // adds btn[3] and btn[4] to the map, but GetDimention("btn") stays 3.
            if (dimantionList.ContainsKey(name) == false)
            {
                dimantionList.Add(name, dimantion);
            }
            return true;
        }

        /// <summary>
        /// Returns the recorded count, or 0 when the name was never created or DeleteAllObject has
        /// cleared the counts; DeleteObject does not remove a name's count.
        /// </summary>
        public int GetDimention(string name)
        {
            if( dimantionList.ContainsKey(name) == false )
                return 0;
            else
                return dimantionList[name];
        }

        /// <summary>
        /// Deletes an object after first deleting its whole child tree, depth first. The loop keeps
        /// asking for child 0 until none is returned, so it depends on each nested deletion
        /// detaching that child from its parent.
        /// </summary>
        public void DeleteObject(FeScriptObject obj)
        {
            FeScriptObject child;
            while ((child = obj.GetChildObject(0)) != null)
                DeleteObject(child);

            obj.Dispose();

            // Removes only the first map entry holding this object and leaves the loop right
            // after, so the enumeration never continues over a changed map.
            foreach( var item in objectList )
            {
                if( item.Value == obj )
                {
                    objectList.Remove(item.Key);
                    break;
                }
            }
        }

        /// <summary>
        /// Re-reads the first value on each pass instead of iterating, because one DeleteObject
        /// call can remove several map entries when the object has children stored in the map.
        /// </summary>
        public void DeleteAllObject()
        {
            while (objectList.Count > 0)
                DeleteObject(objectList.Values.First());

            // The map is already empty after the loop; this also resets dimantionList, so bare
            // names stop resolving in GetObjects.
            objectList.Clear();
            dimantionList.Clear();
        }

        /// <summary>
        /// Exact lookup of one index; returns null when the slot is absent or holds null. With no
        /// arguments it returns the temporary object "$" at index 0.
        /// </summary>
        public FeScriptObject GetObject( string name = tempObjectName, int dimantion = 0)
        {
            FeScriptObject obj = null;

            ObjectName objName = new ObjectName();
            objName.name = name;
            objName.dimantion = dimantion;

            objectList.TryGetValue(objName, out obj);

            return obj;
        }

        /// <summary>
        /// Resolves a target name to objects. "name[expr]" selects one object; the index text is
        /// turned into a number by VariableData.GetParamInt with -1 as first argument, and a
        /// negative result or missing object gives null. A bare name selects every map entry with
        /// that name, in map enumeration order, which need not follow the index, but only when a
        /// positive count is recorded. Returns null when nothing is selected, except a bare name
        /// whose objects were all deleted, which gives an empty list.
        /// </summary>
        public List<FeScriptObject> GetObjects(string name)
        {
            List<FeScriptObject> objList = null;

            string[] sptName = name.Split(spritObjectSeparator, StringSplitOptions.RemoveEmptyEntries);
            if (sptName.Length >= 2)
            {
                int dim = SingletonClass<DalraDor.Value.VariableData>.Instance.GetParamInt(-1, sptName[1]);
                if (dim >= 0)
                {
                    FeScriptObject obj = GetObject(sptName[0], dim);
                    if (obj != null)
                    {
                        objList = new List<FeScriptObject>();
                        objList.Add(obj);
                    }
                }
            }
            else
            {
                if( GetDimention(sptName[0]) > 0 )
                {
                    objList = new List<FeScriptObject>();

                    foreach( var obj in objectList )
                    {
                        if( obj.Key.name == sptName[0] )
                        {
                            objList.Add(obj.Value);
                        }
                    }
                }
            }


            return objList;
        }

        /// <summary>
        /// Reverse lookup by a linear scan over the map; returns false with null and -1 when the
        /// object is not stored.
        /// </summary>
        public bool GetObjectName(FeScriptObject obj, out string name, out int dim)
        {
            name = null;
            dim = -1;

            foreach (var item in objectList)
            {
                if (item.Value == obj)
                {
                    name = item.Key.name;
                    dim = item.Key.dimantion;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Splits "name[n]" text without looking anything up. n uses the local integer parse, so
        /// "btn[2]" gives btn and 2 while a variable or expression index reads as 0, unlike in
        /// GetObjects. Fails only when nothing but brackets remains, as for "" or "[]".
        /// </summary>
        public bool GetObjectName(string param, out string name, out int dim)
        {
            name = null;
            dim = -1;

            string[] sptName = param.Split(spritObjectSeparator, StringSplitOptions.RemoveEmptyEntries);
            if (sptName.Length == 0)
                return false;

            name = sptName[0];
            if (sptName.Length >= 2)
                dim = GetParamInt(sptName[1]);
            else
                dim = 0;

            return true;
        }

        /// <summary>
        /// Advances every object by deltaTime, then removes those that set isDestroy. Unlike
        /// DeleteObject, this path disposes only the flagged objects and does not walk their
        /// children.
        /// </summary>
        public void Update(float deltaTime)
        {
            bool isDelete = false;
            foreach (var obj in objectList.Values)
            {
                obj.Update(deltaTime);
                if (obj.isDestroy)
                    isDelete = true;
            }

            // The second scan runs only when some object is flagged, so an ordinary update costs
            // one pass over the map.
            if( isDelete )
            {
                // Entries are collected first and removed in a separate loop, so the map is not
                // changed while its own foreach is running.
                List<KeyValuePair<ObjectName, FeScriptObject>> deleteList = new List<KeyValuePair<ObjectName, FeScriptObject>>();
                foreach( var obj in objectList )
                {
                    if (obj.Value.isDestroy)
                        deleteList.Add(obj);
                }
                foreach( var obj in deleteList )
                {
                    obj.Value.Dispose();
                    objectList.Remove(obj.Key);
                }
            }
        }

        /// <summary>
        /// Passes a language prefix change on to every object in the map.
        /// </summary>
        public void ChangeLangPrefixUI()
        {
            foreach (var obj in objectList)
            {
                obj.Value.ChangeLangPrefixUI();
            }
        }

        /// <summary>
        /// Sets the column layout used by later SetInitializeParam rows, which are read by position
        /// against this list, so call it before them. Words not in the table become UNKOWN so
        /// column positions still line up. For "ID.x" the suffix N, D, F or P becomes 0 to 3, any
        /// other suffix is parsed as an integer, and the column kind is 0x10000 plus that number.
        /// Example: {"FILE", "POS", "ID.D"} gives FILE, POSISION and 0x10001.
        /// </summary>
        public void SetInitializeObjectHead(string[] head)
        {
            objectInitializeHead.Clear();

            foreach (string s in head)
            {
                if (s.IndexOf('.') >= 0)
                {
                    string[] prm = s.Split('.');
                    if (prm.Length >= 2)
                    {
                        if (objectInitializeParamTable.ContainsKey(prm[0]))
                        {
                            if (objectInitializeParamTable[prm[0]] == FeScriptObject.InitializeHead.ID)
                            {
                                int cno = 0;
                                switch (prm[1])
                                {
                                    case "N":
                                        cno = 0;
                                        break;
                                    case "D":
                                        cno = 1;
                                        break;
                                    case "F":
                                        cno = 2;
                                        break;
                                    case "P":
                                        cno = 3;
                                        break;
                                    default:
                                        cno = GetParamInt(prm[1]);
                                        break;
                                }
                                // Kinds at or above 0x10000 mark ID columns;
                                // GetInitializeObjectParam reads their values as plain integers.
                                objectInitializeHead.Add((FeScriptObject.InitializeHead)( 0x10000 + cno));
                                continue;
                            }
                            else
                            {
                                // A dotted word with a known prefix other than ID, such as
                                // "POS.x", becomes UNKOWN; a dotted word with an unknown prefix
                                // falls through to the whole-word lookup below.
                                objectInitializeHead.Add(FeScriptObject.InitializeHead.UNKOWN);
                                continue;
                            }
                        }
                    }
                }
                if (objectInitializeParamTable.ContainsKey(s))
                    objectInitializeHead.Add(objectInitializeParamTable[s]);
                else
                    objectInitializeHead.Add(FeScriptObject.InitializeHead.UNKOWN);
            }
        }

        /// <summary>
        /// Applies one row of initialization values to every object the name selects. The row is
        /// converted once and the same converted list is shared by all selected objects; a name
        /// that selects nothing does nothing.
        /// </summary>
        public void SetInitializeParam(string objname, string[] param)
        {
            List<FeScriptObject> objList = GetObjects(objname);

            if (objList != null )
            {
                List<FeScriptObject.InitializeParam> iparamList = GetInitializeObjectParam(param);

                SetInitializeParam(objList, iparamList);
            }
        }

        private void SetInitializeParam(List<FeScriptObject> objList, List<FeScriptObject.InitializeParam> param)
        {
            foreach (var obj in objList)
            {
                // Each object receives the current header list alongside the values, so both must
                // keep the same column order.
                obj.SetInitializeParam( objectInitializeHead, param);
            }
        }

        /// <summary>
        /// Calls Initialize on every object in the map, including ones that received no parameter
        /// row.
        /// </summary>
        public void InitializeObject()
        {
            foreach (var obj in objectList)
            {
                obj.Value.Initialize();
            }
        }

        /// <summary>
        /// Steps each stored object's motion by the same deltaTime.
        /// </summary>
        public void PlayMotion( float deltaTime )
        {
            foreach( var obj in objectList.Values )
            {
                obj.ExecMotion(deltaTime);
            }
        }

        /// <summary>
        /// True as soon as one object reports a running motion; false for an empty map.
        /// </summary>
        public bool IsExecMotion()
        {
            foreach( var obj in objectList.Values )
            {
                if (obj.IsExecMotion())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With no list, stops motions on every object in the map; otherwise only on the given
        /// objects, which need not be in the map.
        /// </summary>
        public void TerminateMotion(List<FeScriptObject> objList = null)
        {
            if (objList == null)
            {
                foreach (var obj in objectList.Values)
                {
                    obj.TerminateMotion();
                }
            }
            else
            {
                foreach (var obj in objList)
                {
                    obj.TerminateMotion();
                }
            }
        }

        /// <summary>
        /// Splits "file:id" at colons and needs exactly one, so "a:b:c" and "abc" both fail with
        /// null and 0. The id part is not parsed here but handed to VariableData.GetParamInt with 0
        /// as first argument.
        /// </summary>
        public bool GetFilenameAndID(string param, out string filename, out int id)
        {
            filename = null;
            id = 0;

            if( param == null )
                return false;

            string[] s = param.Split(':');
            if( s.Length != 2 )
                return false;

            filename = s[0];
            id = SingletonClass<DalraDor.Value.VariableData>.Instance.GetParamInt(0, s[1]);

            return true;
        }

        /// <summary>
        /// The null check keeps an existing table if called again. Some words differ from their
        /// enum names: STRING8, LOGSTRING8 and NVSTRING8 give the UTF8 kinds. _BGBUTTON_ has a case
        /// in CreateObject but no word here, so it is reachable only through the ObjectType
        /// overload.
        /// </summary>
        private void MakeObjectTypeTable()
        {
            if (objectTypeTable != null)
                return;

            objectTypeTable = new Dictionary<string, FeScriptObject.ObjectType>
            {
                { "BASE", FeScriptObject.ObjectType.BASE },
                { "CIMAGE", FeScriptObject.ObjectType.CIMAGE },
                { "IMAGE", FeScriptObject.ObjectType.IMAGE },
                { "CPLANE", FeScriptObject.ObjectType.CPLANE },
                { "PLANE", FeScriptObject.ObjectType.PLANE },
                { "VIEW", FeScriptObject.ObjectType.VIEW },
                { "BUTTON", FeScriptObject.ObjectType.BUTTON },
                { "DRAW", FeScriptObject.ObjectType.DRAW },
                { "WIPE", FeScriptObject.ObjectType.WIPE },
                { "SOUND", FeScriptObject.ObjectType.SOUND },
                { "SNDTABLE", FeScriptObject.ObjectType.SNDTABLE },
                { "PANEL", FeScriptObject.ObjectType.PANEL },
                { "SAVEPANEL", FeScriptObject.ObjectType.SAVEPANEL },
                { "SCROLL", FeScriptObject.ObjectType.SCROLL },
                { "SCROLL2", FeScriptObject.ObjectType.SCROLL2 },
                { "SLIDER", FeScriptObject.ObjectType.SLIDER },
                { "BGTABLE", FeScriptObject.ObjectType.BGTABLE },
                { "BGTABLE2", FeScriptObject.ObjectType.BGTABLE2 },
                { "CHTABLE", FeScriptObject.ObjectType.CHTABLE },
                { "CHTABLE2", FeScriptObject.ObjectType.CHTABLE2 },
                { "CHTABLE3", FeScriptObject.ObjectType.CHTABLE3 },
                { "STRING", FeScriptObject.ObjectType.STRING },
                { "IMGWND", FeScriptObject.ObjectType.IMGWND },
                { "PARTICLE", FeScriptObject.ObjectType.PARTICLE },
                { "LOGSTRING", FeScriptObject.ObjectType.LOGSTRING },
                { "DIFIMAGE", FeScriptObject.ObjectType.DIFIMAGE },
                { "RDRAW", FeScriptObject.ObjectType.RDRAW },
                { "RWIPE", FeScriptObject.ObjectType.RWIPE },
                { "NUMIMG", FeScriptObject.ObjectType.NUMIMG },
                { "NVSTRING", FeScriptObject.ObjectType.NVSTRING },
                { "WBREAK", FeScriptObject.ObjectType.WBREAK },
                { "RWMOS", FeScriptObject.ObjectType.RWMOS },
                { "RFMOS", FeScriptObject.ObjectType.RFMOS },
                { "M2PLANE", FeScriptObject.ObjectType.M2PLANE },
                { "STRTABLE", FeScriptObject.ObjectType.STRTABLE },
                { "FILELIST", FeScriptObject.ObjectType.FILELIST },
                { "EFKPLANE", FeScriptObject.ObjectType.EFKPLANE },
                { "STRING8", FeScriptObject.ObjectType.STRINGUTF8 },
                { "LOGSTRING8", FeScriptObject.ObjectType.LOGSTRINGUTF8 },
                { "NVSTRING8", FeScriptObject.ObjectType.NVSTRINGUTF8 },
                { "VIEWPORT", FeScriptObject.ObjectType.VIEWPORT },
            };
        }

        /// <summary>
        /// The null check keeps an existing table if called again. POS and PL map to POSISION and
        /// PLANE, and ID is the kind SetInitializeObjectHead checks for dotted "ID.x" words.
        /// </summary>
        private void MakeObjectParamTable()
        {
            if (objectInitializeParamTable != null)
                return;

            objectInitializeParamTable = new Dictionary<string, FeScriptObject.InitializeHead>
            {
                { "FILE", FeScriptObject.InitializeHead.FILE },
                { "POS", FeScriptObject.InitializeHead.POSISION },
                { "PL", FeScriptObject.InitializeHead.PLANE },
                { "BLEND", FeScriptObject.InitializeHead.BLEND },
                { "PARENT", FeScriptObject.InitializeHead.PARENT },
                { "BASE", FeScriptObject.InitializeHead.BASE },
                { "SIZE", FeScriptObject.InitializeHead.SIZE },
                { "VRAM", FeScriptObject.InitializeHead.VRAM },
                { "IDN", FeScriptObject.InitializeHead.IDN },
                { "PRI", FeScriptObject.InitializeHead.PRI },
                { "DISP", FeScriptObject.InitializeHead.DISP },
                { "ENABLE", FeScriptObject.InitializeHead.ENABLE },
                { "DEF", FeScriptObject.InitializeHead.DEF },
                { "COLOR", FeScriptObject.InitializeHead.COLOR },
                { "STYPE", FeScriptObject.InitializeHead.STYPE },
                { "CHANNEL", FeScriptObject.InitializeHead.CHANNEL },
                { "KEY_U", FeScriptObject.InitializeHead.KEY_U },
                { "KEY_D", FeScriptObject.InitializeHead.KEY_D },
                { "KEY_L", FeScriptObject.InitializeHead.KEY_L },
                { "KEY_R", FeScriptObject.InitializeHead.KEY_R },
                { "POS2", FeScriptObject.InitializeHead.POS2 },
                { "SIZE2", FeScriptObject.InitializeHead.SIZE2 },
                { "PRI_P", FeScriptObject.InitializeHead.PRI_P },
                { "TYPE", FeScriptObject.InitializeHead.TYPE },
                { "KEYBLOCK", FeScriptObject.InitializeHead.KEYBLOCK },
                { "TABLE", FeScriptObject.InitializeHead.TABLE },
                { "SGROUP", FeScriptObject.InitializeHead.SGROUP },
                { "SYSKEY", FeScriptObject.InitializeHead.SYSKEY },
                { "MASK", FeScriptObject.InitializeHead.MASK },
                { "COUNT", FeScriptObject.InitializeHead.COUNT },
                { "BTYPE", FeScriptObject.InitializeHead.BTYPE },
                { "DIV", FeScriptObject.InitializeHead.DIV },
                { "EXPOS", FeScriptObject.InitializeHead.EXPOS },
                { "DIRECTPATH", FeScriptObject.InitializeHead.DIRECTPATH },
                { "VIEWPORT", FeScriptObject.InitializeHead.VIEWPORT },
                { "ID", FeScriptObject.InitializeHead.ID },
                { "GROUP", FeScriptObject.InitializeHead.GROUP }
            };
        }

        /// <summary>
        /// Converts one row by pairing value i with column kind i and stops at the shorter of the
        /// row and the header list, so extra values are dropped. Every visited column adds one
        /// InitializeParam, and a column with no conversion case adds one with no field set, so
        /// list positions keep matching header positions.
        /// </summary>
        private List<FeScriptObject.InitializeParam> GetInitializeObjectParam(string[] param)
        {
            List<FeScriptObject.InitializeParam> iParam = new List<FeScriptObject.InitializeParam>();
            DalraDor.StringVariable svar = SingletonClass<GlobalData>.Instance.stringVariable;
            for ( int i = 0; i < param.Length && i < objectInitializeHead.Count; i++)
            {
                FeScriptObject.InitializeParam p = new FeScriptObject.InitializeParam();
                // ID columns, 0x10000 and above, always hold a plain integer.
                if ((int)objectInitializeHead[i] >= 0x10000){
                    p.paramInt = GetParamInt(param[i]);
                }
                else
                {
                    switch (objectInitializeHead[i])
                    {
                        case FeScriptObject.InitializeHead.FILE:
                        case FeScriptObject.InitializeHead.DEF:
                        case FeScriptObject.InitializeHead.STYPE:
                        case FeScriptObject.InitializeHead.KEY_U:
                        case FeScriptObject.InitializeHead.KEY_D:
                        case FeScriptObject.InitializeHead.KEY_L:
                        case FeScriptObject.InitializeHead.KEY_R:
                        case FeScriptObject.InitializeHead.POS2:
                        case FeScriptObject.InitializeHead.SIZE2:
                        case FeScriptObject.InitializeHead.TYPE:
                        case FeScriptObject.InitializeHead.TABLE:
                        case FeScriptObject.InitializeHead.SGROUP:
                        case FeScriptObject.InitializeHead.SYSKEY:
                        case FeScriptObject.InitializeHead.GROUP:
                            // String columns pass through the global string-variable converter
                            // before being stored.
                            p.paramString = svar.Convert(param[i]);
                            break;
                        case FeScriptObject.InitializeHead.POSISION:
                        case FeScriptObject.InitializeHead.BASE:
                        case FeScriptObject.InitializeHead.SIZE:
                        case FeScriptObject.InitializeHead.VRAM:
                            // "x,y" pairs; see GetParamVector2 for missing parts.
                            p.paramVector2 = GetParamVector2(param[i]);
                            break;
                        // Reference columns resolve "name[n]" to an object already in the map, so
                        // the referenced object must be created before this row is read; otherwise
                        // paramObject is null.
                        case FeScriptObject.InitializeHead.PLANE:
                        case FeScriptObject.InitializeHead.PARENT:
                            FeScriptObject obj = null;
                            string name;
                            int dim;
                            if (GetObjectName(param[i], out name, out dim))
                            {
                                obj = GetObject(name, dim);
                            }
                            p.paramObject = obj;
                            break;
                        case FeScriptObject.InitializeHead.BLEND:
                        case FeScriptObject.InitializeHead.IDN:
                        case FeScriptObject.InitializeHead.PRI:
                        case FeScriptObject.InitializeHead.CHANNEL:
                        case FeScriptObject.InitializeHead.PRI_P:
                        case FeScriptObject.InitializeHead.MASK:
                        case FeScriptObject.InitializeHead.COUNT:
                        case FeScriptObject.InitializeHead.BTYPE:
                            p.paramInt = GetParamInt(param[i]);
                            break;
                        case FeScriptObject.InitializeHead.DISP:
                        case FeScriptObject.InitializeHead.ENABLE:
                            // Any nonzero integer is true; "0" and non-numeric text are false.
                            p.paramBool = GetParamBool(param[i]);
                            break;
                        case FeScriptObject.InitializeHead.COLOR:
                            // A packed color value; see GetParamColor for the byte order.
                            p.paramColor = GetParamColor(param[i]);
                            break;
                        case FeScriptObject.InitializeHead.KEYBLOCK:
                            // Up to three comma-separated integers; see GetParamInt3.
                            p.paramInt3 = GetParamInt3(param[i]);
                            break;
                        default:
                            break;
                    }
                }
                iParam.Add(p);
            }

            return iParam;
        }

        /// <summary>
        /// Reads "x,y"; missing or unparsable parts stay 0, so "3" gives (3, 0) and "a,2" gives (0,
        /// 2). Parts after the second are ignored.
        /// </summary>
        private Vector2 GetParamVector2( string param)
        {
            string[] s = param.Split(',');

            Vector2 vec = new Vector2(0.0f, 0.0f);
            if (s.Length >= 1)
            {
                vec.x = GetParamFloat(s[0]);
            }
            if (s.Length >= 2)
            {
                vec.y = GetParamFloat(s[1]);
            }

            return vec;
        }

        /// <summary>
        /// Returns 0 on failure, since TryParse sets its out value to 0 then; this TryParse
        /// overload follows the current culture's number format.
        /// </summary>
        private float GetParamFloat(string param)
        {
            float value = 0.0f;

            float.TryParse(param, out value);

            return value;
        }

        /// <summary>
        /// Same pattern as GetParamVector2 with integers: "4,5" gives (4, 5, 0).
        /// </summary>
        private Vector3Int GetParamInt3(string param)
        {
            string[] s = param.Split(',');

            Vector3Int vec = new Vector3Int(0, 0, 0);
            if (s.Length >= 1)
            {
                vec.x = GetParamInt(s[0]);
            }
            if (s.Length >= 2)
            {
                vec.y = GetParamInt(s[1]);
            }
            if (s.Length >= 3)
            {
                vec.z = GetParamInt(s[2]);
            }

            return vec;
        }

        /// <summary>
        /// Plain integer parse with no variable lookup; non-numeric text gives 0.
        /// </summary>
        private int GetParamInt(string param)
        {
            int value = 0;

            int.TryParse(param, out value);

            return value;
        }

        private bool GetParamBool(string param)
        {
            int value = 0;

            int.TryParse(param, out value);

            return value != 0;
        }

        /// <summary>
        /// Unpacks a 32-bit value with red in the lowest byte and alpha in the highest. Example:
        /// 0x80FF0000 gives r 0, g 0, b 255 and a 128.
        /// </summary>
        private Color32 GetParamColor(string param)
        {
            Color32 c = new Color32(0, 0, 0, 0);

            uint colorValue = (uint)SingletonClass<DalraDor.Value.VariableData>.Instance.GetParamInt(0, param);
            c.r = (byte)(colorValue & 0x000000ff);
            c.g = (byte)((colorValue & 0x0000ff00) >> 8);
            c.b = (byte)((colorValue & 0x00ff0000) >> 16);
            c.a = (byte)((colorValue & 0xff000000) >> 24);

            return c;
        }

        /// <summary>
        /// Map key of name plus index. As a struct with default equality, two keys match when both
        /// fields are equal, so lookups work with freshly built keys.
        /// </summary>
        struct ObjectName
        {
            public string name;
            public int dimantion;
        }

        /// <summary>
        /// Reads an ID range: "[a-b]" evaluates a and b separately, while "[a]" and text without a
        /// bracket give min equal to max. Each part is evaluated by CalcExpression and read back
        /// from ResultValue, so those two calls must stay paired and in this order. id must be
        /// non-empty since id[0] is read unchecked. Always returns true. Example: if the parts
        /// evaluate to 2 and 6, "[2-6]" gives min 2 and max 6.
        /// </summary>
        public bool GetIDArea(string id, out int min, out int max)
        {
            if (id[0] == '[')
            {
                string s = "";
                int p = 1;
                // Collects text up to '-', ']', a NUL character or the end, so "[-3]" yields an
                // empty first part and a missing closing bracket just ends at the string's end.
                while (p < id.Length && id[p] != 0 && id[p] != '-' && id[p] != ']')
                {
                    s = s + id[p];
                    p++;
                }
                SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(s, out s);
                SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out min);

                // Without a '-', the range is a single value and max repeats min.
                if (p < id.Length && id[p] == '-')
                {
                    s = "";
                    p++;
                    while (p < id.Length && id[p] != 0 && id[p] != ']')
                    {
                        s = s + id[p];
                        p++;
                    }
                    SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(s, out s);
                    SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out max);
                }
                else
                {
                    max = min;
                }
            }
            else
            {
                string s;
                SingletonClass<DalraDor.Value.VariableData>.Instance.CalcExpression(id, out s);
                SingletonClass<DalraDor.Value.VariableData>.Instance.ResultValue.GetInt(out min);
                max = min;
            }

            return true;
        }

    }

}
