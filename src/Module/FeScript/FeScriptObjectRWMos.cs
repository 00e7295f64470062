/*
 * Script object of type RWMOS. It forwards initialize parameters to FeScriptObject and overrides
 * Initialize with an empty body, so the base Initialize is not run.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    // ワイプ用モザイク
    class FeScriptObjectRWMos : FeScriptObject
    {
        public FeScriptObjectRWMos(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.RWMOS;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        public override void Initialize()
        {
        }
    }
}
