using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 汗: a drop slides down from the place.
	/// </summary>
	public class em_sweat : Cs2ParticleBase
	{
		public em_sweat()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0, 0.3f * Size, 0 );
			p.vAccel = new Vector3( 0, 0.02f * Size, 0 );
			p.nLife = 60;
		}
	}
}
