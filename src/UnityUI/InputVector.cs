/*
 * Groups three InputNumber children into one Vector3 editor and reports changes to an
 * IParentInputVector parent. Each child's InputID, 0, 1 or 2, selects the x, y or z component it
 * writes to. In percent mode, values are shown multiplied by 100 and sent back divided by 100.
 */
using UnityEngine;


namespace DalraDor.UnityUI
{
    public class InputVector : MonoBehaviour, IParentInputNumber
    {
        /// <summary>
        /// 入力時IDの割り当て
        /// </summary>
        public int InputID = 0;
        public InputNumber[] children;

        private IParentInputVector Parent;

        private bool IsPercent = false;

        private Vector3 Value = Vector3.zero;

        public bool isFocused
        {
            get {

                foreach (var number in children)
                {
                    if (number?.isFocused ?? false)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Every entry in children must be set, because each one is registered as a child without a
        /// null check.
        /// </summary>
        private void Awake()
        {
            foreach (var number in children)
            {
                number.SetParent(this);
            }
        }

        private void Start()
        {

        }

        private void Update()
        {

        }


        /// <summary>
        /// 親をセット
        /// </summary>
        /// <param name="parent"></param>
        public void SetParent(IParentInputVector parent)
        {
            Parent = parent;
        }


        /// <summary>
        /// コンポーネントでパーセント設定を行うかどうか
        /// </summary>
        /// <param name="isPercent"></param>
        public void SetPercent(bool isPercent)
        {
            IsPercent = isPercent;
        }

        /// <summary>
        /// 値をセットする
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(Vector3 value)
        {
            // In percent mode a value of 0.25 is shown as 25.
            if (IsPercent)
                Value = value * 100.0f;
            else
                Value = value;

            // At least three children are needed; their order in the array fixes which component
            // each one displays.
            children[0].SetValue(Value.x);
            children[1].SetValue(Value.y);
            children[2].SetValue(Value.z);
        }


        public void OnValueChanged(InputNumber obj, float value)
        {
            // An ID other than 0–2 leaves Value unchanged, but the parent is still notified.
            switch (obj.InputID) {
                case 0:
                    Value.x = value;
                    break;
                case 1:
                    Value.y = value;
                    break;
                case 2:
                    Value.z = value;
                    break;
            }

            // The unedited components keep their full float values even though their fields show
            // them rounded down. In percent mode, typing 50 sends 0.5.
            if (IsPercent)
                Parent?.OnValueChanged(this, Value / 100.0f);
            else
                Parent?.OnValueChanged(this, Value);
        }
    }
}
