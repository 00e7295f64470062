/*
 * A single mark sinks 0.5 × Size pixels a frame for 60 frames.
 */
using UnityEngine;

namespace DalraDor.Particle.Cs2Particle.Detail
{
	/// <summary>
	/// がっかり: the mark sinks and droops.
	/// </summary>
	public class em_down : Cs2ParticleBase
	{
		public em_down()
		{
			nDefaultEmit = 1;
		}

		protected override void Birth( PARTICLE p )
		{
			p.vSpeed = new Vector3( 0, 0.5f * Size, 0 );
			p.nLife = 60;
		}

		protected override void Move( PARTICLE p )
		{
			// Tilt caps at 0.3 radian from age 30 on.
			p.fRot = System.Math.Min( 0.3f, p.nAge * 0.01f );
		}
	}
}
