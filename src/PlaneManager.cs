/*
 * Keyed registry of plane layers that can be saved and loaded. When a plane is replaced under a
 * key, BeforeOverWrite copies the old plane's status into the new one and disposes the old one.
 * PushStatus and PopStatus take a snapshot of each plane's current visual status and then restore
 * it; PopStatus consumes the snapshot. Saving stores each plane under "key:typename", using the
 * names in PlaneTypes. Loading parses that form, uses ChangePlane to switch the plane to the
 * recorded type, and then reads the data into it.
 */
namespace DalraDor
{
    using File;
    using Status;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// PlaneBase管理クラス
    /// </summary>
    public class PlaneManager : KeyManager<PlaneManager, CsPlaneBase>, ISaveData
    {
        /// <summary>
        /// Snapshot written by PushStatus. It is null when no snapshot is pending, and PopStatus
        /// sets it back to null.
        /// </summary>
        private Dictionary<string, CommonVisualStatus> statusBuffer = null;

        /// <summary>
        /// ポインタ上書き前の動作
        /// </summary>
        /// <param name="key"></param>
        /// <param name="newPlane"></param>
        public override void BeforeOverWrite(string key, CsPlaneBase newPlane)
        {
            CsPlaneBase plane = this[key];
            // Reassigning the same instance returns early, so the plane being installed is never
            // disposed.
            if (plane == newPlane)
            {
                return;
            }

            if (plane != null)
            {
                // ステータス引継ぎ
                newPlane.CopyStatus(plane);

                // 破棄
                plane.Dispose();
            }
        }

        public string GetKeyString(int index)
        {
            // A negative index yields "pl " with a trailing space. Index 3 yields "pl 3".
            if (index < 0)
            {
                return "pl ";
            }

            return string.Format("pl {0}", index);
        }

        /// <summary>
        /// 描画無効化
        /// </summary>
        public void Invalidate()
        {
            foreach (var pair in objectList)
            {
                // Only CsPlane instances have Invalidate; color, video and base planes are
                // skipped.
                var plane = pair.Value as CsPlane;
                if (plane != null)
                {
                    plane.Invalidate();
                }
            }
        }

        public void PushStatus()
        {
            statusBuffer = new Dictionary<string, CommonVisualStatus>();

            foreach (var pair in objectList)
            {
                var key = pair.Key;
                var plane = pair.Value;

                // The status is copied into a new object, so later changes to Now do not alter the
                // snapshot.
                var buffer = new CommonVisualStatus();
                buffer.Copy(plane.VisualStatusSet.Now);

                statusBuffer[key] = buffer;
            }
        }

        public void PopStatus()
        {
            if (statusBuffer == null)
            {
                return;
            }

            foreach (var pair in objectList)
            {
                var key = pair.Key;
                var plane = pair.Value;

                CommonVisualStatus buffer;
                // Keys added after PushStatus have no snapshot entry and are left as they are.
                // SetUpdate marks the restored status as changed.
                if (statusBuffer.TryGetValue(key, out buffer))
                {
                    var status = plane.VisualStatusSet.Now;
                    status.Copy(buffer);
                    status.SetUpdate();
                }
            }

            statusBuffer = null;
        }

        /// <summary>
        /// Maps each layer type to the type name used in save keys. OnSaveData indexes this map
        /// directly, so every saved plane's LayerType must be one of these four, or the lookup
        /// throws KeyNotFoundException.
        /// </summary>
        private Dictionary<LayerType, string> PlaneTypes = null;

        public PlaneManager()
        {
            Dictionary<LayerType, string> dic = new Dictionary<LayerType, string>();
            dic.Add(LayerType.Plane, "plane");
            dic.Add(LayerType.ColorPlane, "color");
            dic.Add(LayerType.VideoPlane, "video");
            dic.Add(LayerType.PlaneBase, "base");
            this.PlaneTypes = dic;
        }

        /// <summary>
        /// Replaces the plane under key with a fresh instance of the requested type and carries
        /// over its visual status. This happens only when the current status set is a
        /// PlaneVisualStatusSet. The status is copied before the new plane is stored, and the old
        /// plane is disposed last.
        /// </summary>
        private void ChangePlane(string key, LayerType type)
        {
            CsPlaneBase plane = this[key];
            if (plane == null)
            {
                return;
            }

            // 変更が不要
            if (plane.LayerType == type)
            {
                return;
            }

            if (plane.VisualStatusSet is PlaneVisualStatusSet)
            {
                CsPlaneBase newPlane = null;

                switch (type)
                {
                    case LayerType.Plane:
                        newPlane = new CsPlane();
                        break;

                    case LayerType.ColorPlane:
                        newPlane = new CsColorPlane();
                        break;

                    case LayerType.VideoPlane:
                        newPlane = new CsVideoPlane();
                        break;

                    case LayerType.PlaneBase:
                        newPlane = new CsPlaneBase();
                        break;
                }

                if (newPlane == null)
                {
                    return;
                }

                newPlane.VisualStatusSet.Copy(plane.VisualStatusSet);
                this[key] = newPlane;
                plane.Dispose();
            }
        }

        public void OnSaveData(SaveBuffer saveBuffer)
        {
            foreach (var key in Keys)
            {
                SaveBuffer sb = new SaveBuffer();
                CsPlaneBase plane = this[key];
                string layerTypeStr = PlaneTypes[plane.LayerType];

                sb.OnSaveDataProcess(plane, false);

                // Each plane is serialized into its own buffer and stored under a composite key,
                // such as "pl 3:color" for a color plane at index 3.
                saveBuffer[key + ":" + layerTypeStr] = sb.ToByteArray();
            }
        }

        public bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool ret = true;

            foreach (var it in saveBuffer.DataBuffer)
            {
                // Only keys that split into exactly two parts are handled. A key containing a
                // second ':' is ignored.
                string[] keys = it.Key.Split(':');
                if (keys.Length == 2)
                {
                    string key = keys[0];
                    string type = keys[1];
                    // An unknown type name matches nothing, so FirstOrDefault falls back to the
                    // enum's default LayerType value.
                    LayerType layerType = (from pair in PlaneTypes where pair.Value == type select pair.Key).FirstOrDefault();

                    // ChangePlane runs before the lookup, so the data loads into an instance of
                    // the saved type. If no plane is registered under key, nothing changes and the
                    // entry is skipped.
                    ChangePlane(key, layerType);
                    CsPlaneBase plane = this[key];
                    if (plane != null)
                    {
                        SaveBuffer sb = SaveBuffer.FromByteArray(it.Value);
                        if (sb != null)
                        {
                            // One failing entry makes the overall result false, but the remaining
                            // entries are still loaded.
                            ret &= sb.OnLoadDataProcess(plane);
                        }
                    }
                }
            }

            return ret;
        }

        public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
        {
            List<string> keys = new List<string>(saveBuffer.DataBuffer.Keys);
            // Keys are sorted so the debug text comes out in a stable order.
            keys.Sort();

            text.Add("[PlaneManager]");

            foreach (var name in keys)
            {
                string[] parts = name.Split(':');
                if (parts.Length == 2)
                {
                    string key = parts[0];

                    CsPlaneBase plane = this[key];
                    if (plane != null)
                    {
                        SaveBuffer sb = SaveBuffer.FromByteArray(saveBuffer.DataBuffer[name]);
                        if (sb != null)
                        {
                            text.Add(name);
                            sb.OnDebugDataProcess(plane, text);
                        }
                    }
                }
            }
        }

        public List<string> GetSavePackKeys()
        {
            return null;
        }

        public bool OnAfterLoad()
        {
            return true;
        }
    }
}
