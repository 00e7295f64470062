/*
 * Holds screen, log and image-registration settings loaded from serialized data, along with two
 * small width/height structs. After deserialization the unserialized ScreenSize vector is
 * refreshed from the serialized ScreenWidth and ScreenHeight. IsRegistrationImage checks a name
 * against the configured prefixes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Config
{
    /// <summary>
    /// サイズ
    /// </summary>
    public struct Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// VRAMサイズ
    /// </summary>
    public struct Vram
    {
        public int Width;
        public int Height;

        /// <summary>
        /// Writing new Vram() with no arguments gives the struct's zeroed default. The 1024
        /// defaults only apply when at least one argument is passed.
        /// </summary>
        public Vram(int width = 1024, int height = 1024)
        {
            Width = width;
            Height = height;
        }
    }

    /// <summary>
    /// システムコンフィグ
    /// </summary>
    public class SystemSetting : ISerializationCallbackReceiver
    {
        /// <summary>
        /// スクリーン幅サイズ
        /// </summary>
        [SerializeField]
        public int ScreenWidth = 1280;

        /// <summary>
        /// スクリーン高さサイズ
        /// </summary>
        public int ScreenHeight = 720;

        /// <summary>
        /// スクリーンサイズ
        /// </summary>
        [NonSerialized]
        public Vector2 ScreenSize = new Vector2(1280, 720);

        /// <summary>
        /// Jumpメッセージ
        /// </summary>
        public string JumpMessage = "";

        /// <summary>
        /// ログの行数
        /// </summary>
        public int LogLineLimit = 100;

        /// <summary>
        /// 返り値ログの場所
        /// </summary>
        public int LogReturnVarIndex = 519;

        /// <summary>
        /// 画像登録対象の接頭語
        /// </summary>
        public List<string> RegistImagePrifix = null;

        /// <summary>
        /// フラグシーンの挙動方法
        /// </summary>
        public int flagSceneMode = 0;


        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// ScreenSize is not serialized, so it has to be rebuilt here to match the loaded width and
        /// height.
        /// </summary>
        public void OnAfterDeserialize()
        {
            ScreenSize.x = ScreenWidth;
            ScreenSize.y = ScreenHeight;
        }


        /// <summary>
        /// 指定した場所が画像登録範囲にあるかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsRegistrationImage(string name)
        {
            // With no prefix list, no name is registered.
            if (RegistImagePrifix == null)
                return false;

            foreach (var v in RegistImagePrifix)
            {
                // The match is a case-sensitive StartsWith, and the first prefix that matches
                // returns true.
                if (name.StartsWith(v))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
