using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// びっくり: the mark jumps up big and settles to its size on the place.
	/// </summary>
	public class em_suprise : Cs2ParticleBase
	{
		public em_suprise()
		{
			nDefaultEmit = 1;
			nFadeIn = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0, -5f * Size, 0 );
			p.vAccel = new Vector3( 0, 0.5f * Size, 0 );
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * ( 1 + 0.5f * System.Math.Max( 0, 1 - p.nAge / 20f ) );
			if( p.vPos.y > Place.y )
			{
				p.vPos.y = Place.y;
				p.vSpeed = p.vAccel = Vector3.zero;
			}
		}
	}
}
