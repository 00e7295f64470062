using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 照れ: blush lines side by side tremble.
	/// </summary>
	public class em_shy : Cs2ParticleBase
	{
		public em_shy()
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
			p.vPos.x += Mathf.Sin( p.nAge * 1.5f ) * Size;
		}
	}
}
