using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 怒りマーク: the vein pops up and throbs.
	/// </summary>
	public class em_angry : Cs2ParticleBase
	{
		public em_angry()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * System.Math.Min( 1, p.nAge / 6f ) * ( 1 + 0.15f * Mathf.Sin( p.nAge * 0.5f ) );
		}
	}
}
