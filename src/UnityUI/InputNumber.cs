/*
 * A UI field for one whole number, reporting edits to a parent through IParentInputNumber.
 * SetValue shows a value rounded down. When editing ends, the text is parsed, and the parent is
 * notified only if the text is a valid integer.
 */
using UnityEngine.UI;
using UnityEngine;


namespace DalraDor.UnityUI
{
    /// <summary>
    /// 入力デバイス
    /// </summary>
    public class InputNumber : MonoBehaviour
    {
        /// <summary>
        /// 入力時IDの割り当て
        /// </summary>
        public int InputID = 0;

        private IParentInputNumber Parent;
        private InputField inputField;


        private float Value = 0;

        public bool isFocused
        {
            get {
                // Reads false when there is no InputField on the GameObject.
                return inputField?.isFocused ?? false;
            }
        }
        

        private void Awake()
        {
            inputField = gameObject.GetComponent<InputField>();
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
        public void SetParent(IParentInputNumber parent)
        {
            Parent = parent;
        }


        /// <summary>
        /// 値を設定
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(float value)
        {
            Value = value;
            // The text shows the floor of the value, so 12.7 appears as "12" and -0.5 as "-1".
            inputField.text = Mathf.FloorToInt(value).ToString();
        }


        /// <summary>
        /// 値変更
        /// </summary>
        /// <param name="str"></param>
        public void OnValueChanged(string str)
        {
            str = inputField.text;
            int d;
            int.TryParse(str, out d);
        }


        /// <summary>
        /// 終了
        /// </summary>
        /// <param name="str"></param>
        public void OnEndEdit(string str)
        {
            // Reads the field's text directly instead of using the event argument.
            str = inputField.text;
            int d;
            // If the text does not parse, the parent is not told and its value stays as it was.
            if (int.TryParse(str, out d)) {
                Parent?.OnValueChanged(this, d);
            }
        }
    }
}
