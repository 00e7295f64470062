using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// ？マーク: pops up and rocks from side to side.
	/// </summary>
	public class em_question : Cs2ParticleBase
	{
		public em_question()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * System.Math.Min( 1, p.nAge / 8f );
			p.fRot = 0.2f * Mathf.Sin( p.nAge * 0.15f );
		}
	}
}
