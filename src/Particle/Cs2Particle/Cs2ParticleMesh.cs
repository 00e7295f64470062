using UnityEngine;

namespace DalraDor.Particle.Cs2Particle
{
	/// <summary>
	/// パーティクル1個の板ポリゴン. Its quad follows the particle's place, size, turn and alpha.
	/// </summary>
	public class Cs2ParticleMesh
	{
		public Cs2ParticleBase.PARTICLE particle { get; } = new Cs2ParticleBase.PARTICLE();

		private Mesh mesh = new Mesh();
		private Material material;
		private Vector3 parentPosition;
		private bool visible;

		public Cs2ParticleMesh( Material material, Cs2ParticleBase particleBase, Vector3 parentPosition )
		{
			this.material = material;
			this.parentPosition = parentPosition;
			mesh.uv = new Vector2[] { new Vector2( 0, 1 ), new Vector2( 1, 1 ), new Vector2( 0, 0 ), new Vector2( 1, 0 ) };
			mesh.triangles = new int[] { 0, 1, 2, 2, 1, 3 };
		}

		/// <summary>
		/// パーティクルの状態を板に写す. alpha is the whole effect's alpha.
		/// </summary>
		public void UpdateParticle( Cs2ParticleBase particleBase, byte alpha )
		{
			// A particle attached to a plane moves with it and shows only while it does.
			visible = particle.bExist && alpha > 0 && ( particleBase.nAttachPL <= 0 || particleBase.bAttachPLDisp );
			if( !visible ) return;

			Vector3 pos = particle.vPos;
			if( particleBase.nAttachPL > 0 ) pos += particleBase.vAttachPLPos - particleBase.vAttachPLBase;
			float w = particleBase.fWidth * particle.fScale / 2;
			float h = particleBase.fHeight * particle.fScale / 2;
			Quaternion rot = Quaternion.Euler( 0, 0, -particle.fRot * Mathf.Rad2Deg );
			Vector3 center = parentPosition + new Vector3( pos.x, -pos.y, 0 );
			mesh.vertices = new Vector3[]
			{
				center + rot * new Vector3( -w, h, 0 ), center + rot * new Vector3( w, h, 0 ),
				center + rot * new Vector3( -w, -h, 0 ), center + rot * new Vector3( w, -h, 0 ),
			};
			var color = new Color32( 255, 255, 255, (byte)( particle.fAlpha * alpha ) );
			mesh.colors32 = new Color32[] { color, color, color, color };
		}

		public void Draw()
		{
			if( visible ) Graphics.DrawMesh( mesh, Matrix4x4.identity, material, 0 );
		}
	}
}
