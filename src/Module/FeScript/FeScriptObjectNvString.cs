/*
 * Script object of type NVSTRING built on FeScriptObjectPlane. It forwards initialize parameters
 * to the base class and overrides Initialize with an empty body, so the base Initialize is not
 * run.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    class FeScriptObjectNvString : FeScriptObjectPlane
    {
        // コンストラクタ
        public FeScriptObjectNvString(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.NVSTRING;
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
