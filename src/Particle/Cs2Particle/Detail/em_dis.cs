using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// どんより: three gloom lines side by side sink slowly.
	/// </summary>
	public class em_dis : Cs2ParticleBase
	{
		public em_dis()
		{
			nDefaultEmit = 1;
			nBirthNum = 3;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vPos.x += ( p.nNo % 3 - 1 ) * fWidth * Size;
			p.vSpeed = new Vector3( 0, 0.5f * Size, 0 );
			p.nLife = 60;
		}
	}
}
