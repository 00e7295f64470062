using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 感情マーク: the mark pops up at the place, stays and fades.
	/// </summary>
	public class em_common : Cs2ParticleBase
	{
		public em_common()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * System.Math.Min( 1, p.nAge / 8f );
		}
	}
}
