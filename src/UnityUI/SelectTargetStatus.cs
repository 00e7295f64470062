/*
 * Routes a clicked target button's InputID to both VisualStatusView and SelectBank. Choosing a
 * target therefore also changes how many bank buttons are visible.
 */
using UnityEngine;


namespace DalraDor.UnityUI
{
    /// <summary>
    /// 入力デバイス
    /// </summary>
    public class SelectTargetStatus : MonoBehaviour, IParentButton
    {
        public SelectButton[] Buttons;
        public VisualStatusView VisualStatusView;
        public SelectBank SelectBank;


        private void Start()
        {
            foreach (var input in Buttons)
            {
                input?.SetParent(this);
            }
        }

        private void Update()
        {

        }


        public void OnButtonDown(SelectButton obj)
        {
            int target = obj.InputID;
            VisualStatusView?.SetTarget(target);
            SelectBank?.SetTarget(target);
        }
    }
}
