using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// きゅぴん: a glint that spins, swells and shrinks away.
	/// </summary>
	public class em_kyupin : Cs2ParticleBase
	{
		public em_kyupin()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.fRotSpeed = 0.2f;
			p.nLife = 40;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * Mathf.Sin( Mathf.PI * p.nAge / p.nLife );
		}
	}
}
