namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// 沈黙: three dots appear one after another and go together.
	/// </summary>
	public class em_silent : Cs2ParticleBase
	{
		public em_silent()
		{
			nDefaultEmit = 31;
			nInterval = 15;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vPos.x += ( p.nNo - 1 ) * fWidth * Size;
			p.nLife = 90 - p.nNo * 15;
		}
	}
}
