using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// きらきら: sparkles born around the place grow, turn and shrink away.
	/// </summary>
	public class kirakira : Cs2ParticleBase
	{
		public kirakira()
		{
			nInterval = 4;
		}

		protected override void Birth( PARTICLE p )
		{
			float r = Rand( 0, 64 ) * Size;
			float a = Rand( 0, Mathf.PI * 2 );
			p.vPos += new Vector3( Mathf.Cos( a ) * r, Mathf.Sin( a ) * r, 0 );
			p.fRotSpeed = 0.1f;
			p.nLife = 30;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * Mathf.Sin( Mathf.PI * p.nAge / p.nLife );
		}
	}
}
