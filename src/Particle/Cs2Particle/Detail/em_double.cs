using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// ！！マーク: two marks pop up side by side.
	/// </summary>
	public class em_double : Cs2ParticleBase
	{
		public em_double()
		{
			nDefaultEmit = 1;
			nBirthNum = 2;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vPos.x += ( p.nNo % 2 == 0 ? -0.5f : 0.5f ) * fWidth * Size;
			p.nLife = 90;
		}

		protected override void Move( PARTICLE p )
		{
			p.fScale = Size * System.Math.Min( 1, p.nAge / 8f );
		}
	}
}
