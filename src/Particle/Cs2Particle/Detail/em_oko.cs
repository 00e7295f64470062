using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// おこ: puffs of steam blow out to both sides and up, growing.
	/// </summary>
	public class em_oko : Cs2ParticleBase
	{
		public em_oko()
		{
			nDefaultEmit = 36;
			nInterval = 12;
			nBirthNum = 2;
		}

		protected override void Birth( PARTICLE p )
		{
			float side = p.nNo % 2 == 0 ? -1 : 1;
			p.vSpeed = new Vector3( side * 1.5f, -1f, 0 ) * Size;
			p.fScale = Size * 0.5f;
			p.nLife = 30;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * ( 0.5f + p.nAge / 30f );
		}
	}
}
