using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 悪いきらり: a glint at the place that spins and throbs.
	/// </summary>
	public class warukira : Cs2ParticleBase
	{
		public warukira()
		{
			nInterval = 30;
		}

		protected override void Birth( PARTICLE p )
		{
			p.fRotSpeed = 0.15f;
			p.nLife = 30;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * ( 1 + 0.5f * Mathf.Sin( p.nAge * 0.4f ) );
		}
	}
}
