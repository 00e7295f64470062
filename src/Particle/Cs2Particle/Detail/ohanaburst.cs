using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// お花の破裂: every flower bursts out of the place at once, slows, falls and fades.
	/// </summary>
	public class ohanaburst : Cs2ParticleBase
	{
		public ohanaburst()
		{
			nDefaultEmit = 1;
			nBirthNum = int.MaxValue;
		}

		protected override void Birth( PARTICLE p )
		{
			float a = Mathf.PI * 2 * p.nNo / lpParticle.Length;
			float v = Rand( 3f, 6f ) * Size;
			p.vSpeed = new Vector3( Mathf.Cos( a ) * v, Mathf.Sin( a ) * v, 0 );
			p.vAccel = new Vector3( 0, 0.1f, 0 );
			p.fRotSpeed = Rand( -0.2f, 0.2f );
			p.nLife = (int)Rand( 60, 90 );
		}

		protected override void Move( PARTICLE p )
		{
			p.vSpeed.x *= 0.96f;
		}
	}
}
