/*
 * Script object of type PARTICLE. It forwards initialize parameters to FeScriptObject and
 * overrides Initialize with an empty body, so the base Initialize is not run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    class FeScriptObjectParticle : FeScriptObject
    {
        public FeScriptObjectParticle(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = FeScriptObject.ObjectType.PARTICLE;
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
