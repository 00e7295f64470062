/*
 * Save settings read from serialized data: after deserialization an empty SavePath falls back to
 * Unity's persistentDataPath, and Default sets only the thumbnail size to 640×360, leaving the
 * slot numbers and counts as they are.
 */
using UnityEngine;

namespace DalraDor.Config
{
    public class SaveConfig : ISerializationCallbackReceiver
    {
        [SerializeField]
        public string SavePath;
        
        public int ThumbnailWidth;
        public int ThumbnailHeight;

        public int QuickSaveNo;
        public int QuickSaveCount;
        public int AutoSaveNo;
        public int AutoSaveCount;

        public void OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
            if(string.IsNullOrEmpty(SavePath))
            {
                SavePath = Application.persistentDataPath;
            }
        }

        public void Default()
        {
            ThumbnailWidth = 640;
            ThumbnailHeight = 360;
        }
    }
}
