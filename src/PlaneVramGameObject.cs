/*
 * Per-plane container object placed under a VRAM's VramGameObject, carrying a SortingGroup that
 * can be switched on and off. Initialize parents it under the plane's linked VRAM, or under
 * VramManager's default VRAM if there is no link, and then adds the SortingGroup.
 */
namespace DalraDor
{
    using UnityEngine;
    using UnityEngine.Rendering;

    public class PlaneVramGameObject : MonoBehaviour
    {
        private CsPlane OwnerPlane = null;
        private SortingGroup sortingGroup = null;

        private void Start()
        {
        }

        private void Update()
        {
        }

        public void Initialize(CsPlane plane)
        {
            OwnerPlane = plane;

            CsVram linkVram = plane?.linkVram;

            SetHierarchy(linkVram);
            sortingGroup = this.gameObject.AddComponent<SortingGroup>();
        }

        public void SetName()
        {
            if (OwnerPlane != null)
            {
                this.name = "PlaneVram : " + OwnerPlane.KeyName;
            }
            else
            {
                // A null owner is named as a color plane.
                this.name = "PlaneVram : (ColorPlane)";
            }
        }

        public void SetHierarchy(CsVram parentVram = null)
        {
            if (parentVram == null)
            {
                // Without an explicit VRAM, VramManager supplies the default one for the owner
                // plane, which may be null.
                parentVram = KeyManager<VramManager, CsVram>.Instance.GetDefault(OwnerPlane);
            }

            var container = (parentVram.VramGameObject as MonoBehaviour).gameObject;
            this.gameObject.transform.SetParent(container.transform, false);
        }

        public void Dispose()
        {
        }

        public void EnableSortingOrder(bool enable)
        {
            // Before Initialize there is no SortingGroup, and the call does nothing.
            if (sortingGroup != null)
            {
                sortingGroup.enabled = enable;
            }
        }
    }
}
