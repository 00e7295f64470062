/*
 * A CsMeshRenderer subclass that CsMask creates as its Mask child. Initialize records the owning
 * mask, and SetDraw and SetWipe activate the object. Awake and Update simply pass through to the
 * base renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor
{
    public class MaskGameObject : CsMeshRenderer
    {
        /// <summary>
        /// 親マスクオブジェクト
        /// </summary>
        public CsMask Owner { get; private set; }

        private List<Vector3> Vertices = new List<Vector3>();
        private List<Vector2> UVs = new List<Vector2>();
        public List<Material> Materials = new List<Material>();

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Update()
        {
            base.Update();
        }

        public void Initialize(CsMask owner)
        {
            Owner = owner;
        }

        public void SetDraw(float time)
        {
            gameObject.SetActive(true);
        }

        public void SetWipe(float time)
        {
            gameObject.SetActive(true);
        }
    }
}
