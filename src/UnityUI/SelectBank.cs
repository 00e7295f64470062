/*
 * Shows or hides bank buttons according to a limit that depends on the selected target, and passes
 * a clicked button's InputID on to VisualStatusView as the bank.
 */
using UnityEngine;

namespace DalraDor.UnityUI
{
    public class SelectBank : MonoBehaviour, IParentButton
    {
        public SelectButton[] Buttons;
        public VisualStatusView VisualStatusView;

        private int bankLimit = 6;

        private void Start()
        {
            foreach (var input in Buttons)
            {
                input?.SetParent(this);
            }

            SetLimit();
        }

        private void Update()
        {

        }

        private void SetLimit()
        {
            // The first bankLimit buttons are shown and the rest are hidden.
            for(var i = 0; i < Buttons.Length; i++)
            {
                var but = Buttons[i];
                if(but == null)
                {
                    // The loop stops at the first null entry, so buttons after that gap keep
                    // whatever state they had.
                    break;
                }
                if(i < bankLimit)
                {
                    but.gameObject.SetActive(true);
                }
                else
                {
                    but.gameObject.SetActive(false);
                }
            }
        }


        public void OnButtonDown(SelectButton obj)
        {
            int bank = obj.InputID;
            VisualStatusView?.SetBank(bank);
        }

        public void SetTarget(int id)
        {
            var limit = 0;
            // Targets 0–3 allow 6 banks, target 4 allows 32, and target 5 allows 1. Any other ID
            // leaves the limit at 0, which hides every button.
            switch (id)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                    limit = 6;
                    break;
                case 4:
                    limit = 32;
                    break;
                case 5:
                    limit = 1;
                    break;
            }

            // The button states are only reapplied when the limit actually changes.
            if(bankLimit != limit)
            {
                bankLimit = limit;
                SetLimit();
            }
        }

    }
}
