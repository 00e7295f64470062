/*
 * Base component for add-ons: subclasses override Initialize, which takes string parameters, and
 * Exit, and set exitCode, which stays -1 until a subclass changes it.
 */
using UnityEngine;

namespace DalraDor.AddOn
{
    /// <summary>
    /// アドオン用GameObject
    /// </summary>
    public class AddOnGameObject : MonoBehaviour
    {
        protected int exitCode = -1;

        void Start()
        {
        }

        void Update()
        {
        }

        public int GetExitCode()
        {
            return exitCode;
        }

        public virtual void Initialize(string[] param) { }
        public virtual void Exit() { }
    }
}
