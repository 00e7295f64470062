/*
 * All particles fan out in one burst, spread evenly from -60 to 60 degrees by birth order, each
 * flying up along its angle and turned to match.
 */
using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 気付き: lines fan out upwards from the place.
	/// </summary>
	public class em_notice : Cs2ParticleBase
	{
		public em_notice()
		{
			nDefaultEmit = 1;
			nBirthNum = int.MaxValue;
			nFadeIn = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			int n = lpParticle.Length;
			// With five particles, nNo 0, 2 and 4 get -60, 0 and 60 degrees; a lone particle goes
			// straight up.
			float a = ( n > 1 ? -60 + 120f * p.nNo / ( n - 1 ) : 0 ) / Mathf.Rad2Deg;
			p.vSpeed = new Vector3( Mathf.Sin( a ), -Mathf.Cos( a ), 0 ) * 1.5f * Size;
			p.fRot = a;
			p.nLife = 30;
		}
	}
}
