/*
 * Checks F12 every frame to toggle the panel and pass the new state to ModuleManager. While the
 * panel is open, it copies the selected object's position, scale and rotation into the vector
 * fields. Entries come back through OnValueChanged, which writes them into the same status object.
 * SetTarget and SetBank choose which object GetStatus looks up, and every step skips a missing
 * object.
 */
using UnityEngine;
using DalraDor.Module;
using DalraDor.Status;

namespace DalraDor.UnityUI
{
    /// <summary>
    /// 開発ビュー: F12 で Panel を出し入れし、出している間はシーンを止める.
    /// 選んだオブジェクト (ターゲットの種類とバンク番号) の状態を Vectors に出し、入力で書き換える.
    /// ターゲット: 0-3 画像 (bg, cg, eg, fg), 4 プレーン (pl), 5 カメラ (cam). バンクはその番号.
    /// Vectors の InputID: 0 位置, 1 拡大率 (%), 2 回転 (ラジアンの%).
    /// </summary>
    public class VisualStatusView : MonoBehaviour, IParentInputVector
    {
        public GameObject Panel;
        public InputVector[] Vectors;

        private int target = 0;
        private int bank = 0;

        private void Start()
        {
            foreach (var vector in Vectors)
            {
                vector.SetParent(this);
                // The position field shows plain values, while the scale and rotation fields use
                // percent mode.
                vector.SetPercent(vector.InputID != 0);
            }
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.F12))
            {
                Panel.SetActive(!Panel.activeSelf);
                ModuleManager.Instance.ToggleDevelopView(Panel.activeSelf);
            }
            if (Panel.activeSelf)
            {
                Show();
            }
        }

        /// <summary>
        /// 選んだ状態を表示 (編集中の欄はそのまま)
        /// </summary>
        private void Show()
        {
            var status = GetStatus();
            if (status == null) return;
            foreach (var vector in Vectors)
            {
                // Skipping the focused field stops the per-frame refresh from overwriting what is
                // being typed.
                if (vector.isFocused) continue;
                switch (vector.InputID)
                {
                    case 0:
                        vector.SetValue(status.Position);
                        break;
                    case 1:
                        vector.SetValue(status.Scale);
                        break;
                    case 2:
                        vector.SetValue(status.Rotate);
                        break;
                }
            }
        }

        public void OnValueChanged(InputVector obj, Vector3 value)
        {
            var status = GetStatus();
            if (status == null) return;
            switch (obj.InputID)
            {
                case 0:
                    status.Position = value;
                    break;
                case 1:
                    status.Scale = value;
                    break;
                case 2:
                    status.Rotate = value;
                    break;
            }
            // Marks the status changed so the entry is applied even where the new value equals the
            // old one.
            status.SetUpdate();
        }

        /// <summary>
        /// ターゲットを変えるとバンクは 0 に戻る
        /// </summary>
        public void SetTarget(int id)
        {
            target = id;
            bank = 0;
        }

        public void SetBank(int id)
        {
            bank = id;
        }

        /// <summary>
        /// 選んだオブジェクトの状態 (無ければ null)
        /// </summary>
        private CommonVisualStatus GetStatus()
        {
            // Targets 4 and 5 look up planes and cameras by bank. Every other value, 0-3 included,
            // is cast to GraphicType and looked up among graphics. A missing object gives null.
            switch (target)
            {
                case 4:
                    var planes = KeyManager<PlaneManager, CsPlaneBase>.Instance;
                    return planes[planes.GetKeyString(bank)]?.Status;
                case 5:
                    var cameras = KeyManager<RelativeStatusManager, RelativeStatus>.Instance;
                    return cameras[cameras.GetKeyString(bank)]?.VisualStatusSet.Now;
            }
            var graphics = KeyManager<GraphicManager, CsGraphic>.Instance;
            return graphics[graphics.GetKeyString((GraphicType)target, bank)]?.Status;
        }
    }
}
