/*
 * Stores layers keyed by their CsLayerId and takes part in save data. GetLayers is the read path:
 * it first drops entries whose layer reports IsDispose, then returns a snapshot array. ClearMotion
 * and Cleanup therefore loop over a copy and can dispose layers without changing the dictionary
 * mid-loop. Saving writes one nested SaveBuffer for each layer with a non-empty LayerName, keyed
 * by that name. Loading and debug output match saved keys back to current layers by name and skip
 * names that match no layer.
 */
using DalraDor.File;
using System.Collections.Generic;
using System.Linq;

namespace DalraDor
{
    public class LayerGroup : ISaveData
    {
        Dictionary<CsLayerId, CsLayerBase> Layers = new Dictionary<CsLayerId, CsLayerBase>();

        public LayerGroup()
        {
        }

        public void Add(CsLayerBase layer)
        {
            // Assigning through the indexer replaces any layer already stored under the same id
            // instead of throwing.
            Layers[layer.LayerId] = layer;
        }

        public void Remove(CsLayerBase layer)
        {
            // A layer whose LayerId is null is left alone, since Dictionary.Remove throws on a
            // null key.
            if (layer.LayerId != null)
            {
                Layers.Remove(layer.LayerId);
            }
        }

        public IList<CsLayerBase> GetLayers()
        {
            // The Where query is lazy, so the keys are first copied into a list; removing from the
            // dictionary while enumerating its Keys would throw.
            var disposeLayers = Layers.Keys.Where(key => Layers[key].IsDispose);
            // The list is created only once a disposed layer is found, so when nothing needs
            // purging no extra list is allocated.
            List<CsLayerId> deleteLayers = null;
            foreach (var item in disposeLayers)
            {
                if (deleteLayers == null)
                {
                    deleteLayers = new List<CsLayerId>();
                }
                deleteLayers.Add(item);
            }

            if (deleteLayers != null)
            {
                foreach (var item in deleteLayers)
                {
                    Layers.Remove(item);
                }
            }
            // ToArray returns a copy, so callers can iterate it while the group itself changes.
            return Layers.Values.ToArray();
        }

        /// <summary>
        /// モーションのクリア
        /// </summary>
        public void ClearMotion()
        {
            foreach (var item in GetLayers())
            {
                item.ClearMotion();
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Cleanup()
        {
            foreach (var item in GetLayers())
            {
                item.Dispose();
            }
            Layers.Clear();
        }


        //-----------------------------
        // Save Data
        //-----------------------------
        public void OnSaveData(SaveBuffer saveBuffer)
        {
            foreach (var pair in Layers)
            {
                var layer = pair.Value;
                var layerName = layer.LayerName;

                // Unnamed layers are not saved; if two layers share a name, the one enumerated
                // later overwrites the earlier entry.
                if (!string.IsNullOrEmpty(layerName))
                {
                    var buffer = new SaveBuffer();
                    buffer.OnSaveDataProcess(layer);
                    saveBuffer[layerName] = buffer.ToByteArray();
                }
            }
        }

        public bool OnLoadData(SaveBuffer saveBuffer)
        {
            var result = true;
            foreach (var key in saveBuffer.Keys)
            {
                // When no layer has the name, FirstOrDefault yields a default pair whose Value is
                // null, so the saved entry is skipped without error.
                var layer = Layers.FirstOrDefault(x => x.Value.LayerName == key).Value;
                if (layer != null)
                {
                    var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
                    if (buffer == null)
                    {
                        // A failure is recorded but the loop continues, so the remaining layers
                        // still load, and the method returns false if any buffer failed to decode
                        // or load.
                        result = false;
                    }
                    else
                    {
                        if (!buffer.OnLoadDataProcess(layer))
                        {
                            result = false;
                        }
                    }
                }
            }
            return result;
        }

        public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
        {
            foreach (var key in saveBuffer.Keys)
            {
                var layer = Layers.FirstOrDefault(x => x.Value.LayerName == key).Value;
                if (layer != null)
                {
                    var buffer = SaveBuffer.FromByteArray(saveBuffer[key]);
                    if (buffer != null)
                    {
                        // Entries that fail to decode are left out of the debug text with no
                        // message.
                        text.Add($"{key}:");
                        buffer.OnDebugDataProcess(layer, text);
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
