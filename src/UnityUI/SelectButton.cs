using UnityEngine;


namespace DalraDor.UnityUI
{
    /// <summary>
    /// 入力デバイス
    /// </summary>
    public class SelectButton : MonoBehaviour
    {
        /// <summary>
        /// 入力時IDの割り当て
        /// </summary>
        public int InputID = 0;

        private IParentButton Parent;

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
        public void SetParent(IParentButton parent)
        {
            Parent = parent;
        }


        /// <summary>
        /// ボタン押す
        /// </summary>
        public void OnButtonDown()
        {
            // Does nothing until SetParent has been called.
            Parent?.OnButtonDown(this);
        }
    }
}
