using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// ！マーク: jumps up from the place and lands back on it.
	/// </summary>
	public class em_exclamation : Cs2ParticleBase
	{
		public em_exclamation()
		{
			nDefaultEmit = 1;
			nFadeIn = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0, -4f * Size, 0 );
			p.vAccel = new Vector3( 0, 0.4f * Size, 0 );
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			if( p.vPos.y > Place.y )
			{
				p.vPos.y = Place.y;
				p.vSpeed = p.vAccel = Vector3.zero;
			}
		}
	}
}
