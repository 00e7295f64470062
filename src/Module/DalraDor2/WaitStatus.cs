/*
 * Holds one wait condition for the script runner: a kind from StatusType, a time in seconds, and
 * optional string parameters. Every setter except SetParam resets Param to null, so parameters
 * must be attached after Set or SetTime. Clone builds a new instance and fills it through the
 * virtual CopyMember, giving it its own Param array. IsBreakStatus groups seven kinds, from Break
 * through Video, into a single check.
 */
using System;
using System.Collections.Generic;

namespace DalraDor.Module.DalraDor2
{
    public class WaitStatus
    {
        public enum StatusType
        {
            None,                   //!< 空
            WaitTime,               //!< タイマー
            Effect,                 //!< n2effect
            Particle,               //!< particle
            Se,                     //!< seコマンド
            Pcm,                    //!< voコマンド
            Key,                    //!< waitkeyコマンド
            Input,                  //!< 画面入力
            Bgm,                    //!< BGM 
            Animation3D,            //!< 3d 
            Page,                   //!< page
            Break,                  //!< clevel制御によるBREAK
            ModeChange,             //!< mode制御
            Quit,                   //!< quit制御
            QuitMemories,           //!< quit制御
            QuitTitle,              //!< quit制御
            JumpStop,               //!< jumpスキップ停止コマンド
            Video,                  //!< videoコマンド
            MplPre,                 //!< mpl_preコマンド
            Mpl,                    //!< plコマンド
            TagTick,                //!< TagTick待ち(直前フレームのTagTickから今回のフレームまでの時間を保持
            TagTickDelay,           //!< TagTick待ち(直前フレームのTagTickから今回のフレームまでの時間を保持
            BtTask,                 //!< 布団専用
            SelLogRet,              //!< グラフィック演出中はセレクトログに戻れない
        }

        public StatusType Status { get; private set; }

        public bool IsNone { get { return Status == StatusType.None; } }

        //! wait秒数
        public float WaitTime { get; private set; }

        //! 任意のパラメーター
        public string[] Param { get; private set; }

        //! 構築子
        public WaitStatus()
        {
            Clear();
        }

        //! 構築子
        public WaitStatus(StatusType type, float time = 0.0f)
        {
            // time defaults to 0, so new WaitStatus(StatusType.Key) has a WaitTime of 0.
            Set(type, time);
        }

        //! 構築子
        public WaitStatus(float time)
        {
            // A shorthand for a timer wait that sets the kind to WaitTime.
            SetTime(time);
        }


        //! クリア
        public void Clear()
        {
            Status = StatusType.None;
            WaitTime = 0.0f;
            Param = null;
        }

        //! セット
        public void Set(StatusType type, float time = 0.0f)
        {
            Status = type;
            WaitTime = time;
            Param = null;
        }

        //! セット
        public void SetTime(float time)
        {
            Status = StatusType.WaitTime;
            WaitTime = time;
            Param = null;
        }

        //! セット
        public void SetParam(string[] param)
        {
            Param = param;
        }

        //! 複製
        public virtual WaitStatus Clone()
        {
            var clone = new WaitStatus();
            // CopyMember runs on the new object with this as the source, so a subclass override of
            // CopyMember copies its own fields. This Clone always constructs a plain WaitStatus,
            // so a derived type needs its own Clone to keep its type.
            clone.CopyMember(this);

            return clone;
        }

        //! 複製
        protected virtual void CopyMember(WaitStatus src)
        {
            Status = src.Status;
            WaitTime = src.WaitTime;
            if (src.Param == null)
            {
                Param = null;
            }
            else
            {
                // The array is copied element by element, so later changes to the source array do
                // not reach the clone; the string elements themselves are shared.
                Param = new string[src.Param.Length];
                src.Param.CopyTo(Param, 0);
            }
        }

        //! ブレイクステータスか
        public bool IsBreakStatus()
        {
            // Every kind not listed, None and WaitTime included, returns false.
            switch (Status)
            {
                case StatusType.Break:
                case StatusType.ModeChange:
                case StatusType.Quit:
                case StatusType.QuitMemories:
                case StatusType.QuitTitle:
                case StatusType.JumpStop:
                case StatusType.Video:
                    return true;
            }
            return false;
        }
    }
}
