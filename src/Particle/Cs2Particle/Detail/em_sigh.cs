using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// ため息: a puff drifts down and away, swelling as it fades.
	/// </summary>
	public class em_sigh : Cs2ParticleBase
	{
		public em_sigh()
		{
			nDefaultEmit = 1;
			nFadeOut = 40;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0.5f, 0.3f, 0 ) * Size;
			p.nLife = 60;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * ( 1 + 0.5f * p.nAge / p.nLife );
		}
	}
}
