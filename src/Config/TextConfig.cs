/*
 * Holds text and message-playback options. Two parallel tables, base and character count, give the
 * auto-mode timing values, and the AutoModeSpeed setting picks an index into both. SetDefault
 * stores a reference to another TextConfig, and Reset later copies every field and both tables
 * from it; without a default, Reset changes nothing.
 */
using System;
using UnityEngine;

namespace DalraDor.Config
{
    /// <summary>
    /// テキスト環境設定
    /// </summary>
    public class TextConfig : ISerializationCallbackReceiver
    {
        /// <summary>
        /// Pcmがない場合は次のメッセージに移動しない
        /// </summary>
        public bool StopPcmNextMessage;

        /// <summary>
        /// 未読テキストスキップを許可する設定
        /// </summary>
        public bool EnableSkipUnreadMessage;

        /// <summary>
        /// 続きへ（オート）
        /// </summary>
        public bool ContinueAutoAfterSelected;

        /// <summary>
        /// 続きへ（スキップ）
        /// </summary>
        public bool ContinueSkipAfterSelected;

        /// <summary>
        /// オートモード時にPcmを待つ
        /// </summary>
        public bool WaitPcmAtAuto = true;

        /// <summary>
        /// オートモード/テキスト表示中の決定ボタンの動作が次へ進むようになる
        /// </summary>
        public bool PressDecideToNextAtAuto;


        /// <summary>
        /// メッセージのウィンドウの透過値
        /// </summary>
        [SerializeField]
        public int MessageWindowAlpha = 80;

        /// <summary>
        /// メッセージ送り速度
        /// </summary>
        public int MessageScrollSpeed = 2;

        /// <summary>
        /// オートモードのメッセージの表示時間
        /// </summary>
        public int AutoModeSpeed = 3;

        /// <summary>
        /// スキップによる長文台詞の自動送り速度は一定にするかどうか
        /// </summary>
        public bool SkipScrollReadMessage = true;

        /// <summary>
        /// オートモードのメッセージの表示時間の計算テーブルの基準
        /// </summary>
        public int[] AutoModeSpeedBaseTable = new int[] { 0, 3, 6, 12, 15, 16, 17, 21, 25, 29, 35 };

		/// <summary>
		/// オートモードのメッセージの表示時間の計算テーブルの文字数
		/// </summary>
		public int[] AutoModeSpeedCharTable = new int[] { 0, 5, 7, 7, 5, 9, 12, 11, 12, 16, 20 };

        /// <summary>
        /// オートモードのメッセージの表示時間の計算テーブルから現在値を取得
        /// </summary>
        public int AutoModeSpeedBase
        {
            // Treats AutoModeSpeed as an index and clamps it into the table's range. With the
            // default table, speed 3 gives 12, speed 20 or more gives the last entry, 35, and a
            // negative speed gives the first entry, 0.
            get
            {
                // An empty table gives 0, which avoids indexing into it.
                if(AutoModeSpeedBaseTable.Length == 0)
                {
                    return 0;
                }
                if(AutoModeSpeed < 0)
                {
                    return AutoModeSpeedBaseTable[0];
                }
                if(AutoModeSpeed >= AutoModeSpeedBaseTable.Length)
                {
                    return AutoModeSpeedBaseTable[AutoModeSpeedBaseTable.Length - 1];
                }
                return AutoModeSpeedBaseTable[AutoModeSpeed];
            }
        }

        /// <summary>
        /// オートモードのメッセージの表示時間の計算テーブルから現在値を取得
        /// </summary>
        public int AutoModeSpeedChar
        {
            // Uses the same clamping as AutoModeSpeedBase, applied to the character table. For
            // example, speed 3 gives 7, speed 20 gives 20, and a negative speed gives 0.
            get
            {
                if (AutoModeSpeedCharTable.Length == 0)
                {
                    return 0;
                }
                if (AutoModeSpeed < 0)
                {
                    return AutoModeSpeedCharTable[0];
                }
                if (AutoModeSpeed >= AutoModeSpeedCharTable.Length)
                {
                    return AutoModeSpeedCharTable[AutoModeSpeedCharTable.Length - 1];
                }
                return AutoModeSpeedCharTable[AutoModeSpeed];
            }
        }


        /// <summary>
        /// デフォルト値
        /// </summary>
        [NonSerialized]
        private TextConfig defaultConfing;


        public void OnBeforeSerialize()
        {
        }

        /// <summary>
        /// デシリアライズ後の呼び出し
        /// </summary>
        public void OnAfterDeserialize()
        {

        }

        /// <summary>
        /// Only the reference is kept, so any later changes to that object show up in the next
        /// Reset.
        /// </summary>
        public void SetDefault(TextConfig defaultValue)
        {
            defaultConfing = defaultValue;
        }

        /// <summary>
        /// 設定の初期化
        /// </summary>
        public void Reset()
        {
            // Without a default, none of the fields are changed.
            if(defaultConfing != null)
            {
                MessageWindowAlpha = defaultConfing.MessageWindowAlpha;
                MessageScrollSpeed = defaultConfing.MessageScrollSpeed;
                AutoModeSpeed = defaultConfing.AutoModeSpeed;
                StopPcmNextMessage = defaultConfing.StopPcmNextMessage;
                EnableSkipUnreadMessage = defaultConfing.EnableSkipUnreadMessage;
                SkipScrollReadMessage = defaultConfing.SkipScrollReadMessage;
                ContinueAutoAfterSelected = defaultConfing.ContinueAutoAfterSelected;
                ContinueSkipAfterSelected = defaultConfing.ContinueSkipAfterSelected;
                WaitPcmAtAuto = defaultConfing.WaitPcmAtAuto;
                PressDecideToNextAtAuto = defaultConfing.PressDecideToNextAtAuto;

                // A table is only reallocated when its length differs from the default's.
                // Otherwise it is overwritten in place, so anything else holding the same array
                // sees the reset values.
                if(AutoModeSpeedBaseTable.Length != defaultConfing.AutoModeSpeedBaseTable.Length)
                {
                    AutoModeSpeedBaseTable = new int[defaultConfing.AutoModeSpeedBaseTable.Length];
                }
                defaultConfing.AutoModeSpeedBaseTable.CopyTo(AutoModeSpeedBaseTable, 0);

                if (AutoModeSpeedCharTable.Length != defaultConfing.AutoModeSpeedCharTable.Length)
                {
                    AutoModeSpeedCharTable = new int[defaultConfing.AutoModeSpeedCharTable.Length];
                }
                defaultConfing.AutoModeSpeedCharTable.CopyTo(AutoModeSpeedCharTable, 0);

            }
            // OnAfterDeserialize is empty, so this call has no effect as things stand.
            OnAfterDeserialize();
        }

    }
}
