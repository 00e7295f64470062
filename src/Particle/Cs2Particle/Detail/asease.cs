using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// あせあせ: sweat drops spurt up to both sides of the place and fall.
	/// </summary>
	public class asease : Cs2ParticleBase
	{
		public asease()
		{
			nInterval = 10;
			nBirthNum = 2;
			nFadeIn = 2;
		}

		protected override void Birth( PARTICLE p )
		{
			float side = p.nNo % 2 == 0 ? -1 : 1;
			p.vSpeed = new Vector3( side * Rand( 1f, 2f ), -Rand( 2f, 3f ), 0 ) * Size;
			p.vAccel = new Vector3( 0, 0.2f * Size, 0 );
			p.fRot = side * 0.5f;
			p.nLife = 30;
		}
	}
}
