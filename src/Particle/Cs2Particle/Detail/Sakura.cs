using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 桜の花びら: petals born over a band of screen width centred on the place drift down, swaying and
	/// turning, and die below the screen.
	/// </summary>
	public class Sakura : Cs2ParticleBase
	{
		public Sakura()
		{
			nInterval = 6;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vPos.x += Rand( -fScreenWidth / 2, fScreenWidth / 2 );
			p.vPos.y -= fHeight * p.fScale;
			p.vSpeed = new Vector3( Rand( -1f, -0.3f ), Rand( 1f, 2f ), 0 );
			p.fRotSpeed = Rand( -0.05f, 0.05f );
			p.nLife = int.MaxValue;
		}

		protected override void Move( PARTICLE p )
		{
			p.vPos.x += Mathf.Sin( ( p.nAge + p.nNo * 13 ) * 0.05f ) * 0.5f;
			if( p.vPos.y > fScreenHeight + fHeight * p.fScale ) p.nLife = p.nAge + 1;
		}
	}
}
