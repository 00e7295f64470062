using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 音符: three notes, one after another, float up swaying.
	/// </summary>
	public class em_note : Cs2ParticleBase
	{
		public em_note()
		{
			nDefaultEmit = 45;
			nInterval = 15;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0, -1f * Size, 0 );
			p.nLife = 60;
		}

		protected override void Move( PARTICLE p )
		{
			p.vPos.x += Mathf.Sin( p.nAge * 0.2f ) * Size;
			p.fRot = 0.3f * Mathf.Sin( p.nAge * 0.2f );
		}
	}
}
