using System.Linq;
using DalraDor.Controller;
using DalraDor.Module.Setting;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class GraphicTests
	{
		static GraphicController Graphics => GraphicController.Instance;
		static GraphicManager Manager => KeyManager<GraphicManager, CsGraphic>.Instance;

		// A slot linked to a VRAM plane of the default layer set, which updates it each frame
		static CsGraphicAtrasTexture Slot( string key )
		{
			PlaneTests.Vram();
			if( Plane == null )
			{
				PlaneController.Instance.CommandCreate( "pl 60", Vector2Int.zero, new Vector2Int( 1280, 720 ) );
				Plane.SetParentLayer( KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer );
				Plane.SetVram( SystemData.Instance.CurrentVram, Vector2Int.zero, new Vector2Int( 1280, 720 ) );
			}
			Graphics.CommandCreate( key );
			var graphic = (CsGraphicAtrasTexture)Manager[key];
			Assert.True( graphic.SetLinkPlane( "pl 60" ) );
			return graphic;
		}

		static CsPlane Plane => KeyManager<PlaneManager, CsPlaneBase>.Instance["pl 60"] as CsPlane;
		static Mesh MeshOf( Component c ) => c.GetComponent<MeshFilter>().mesh;
		static Material[] MaterialsOf( Component c ) => c.GetComponent<MeshRenderer>().sharedMaterials;

		[Fact]
		public void PicturesShowInTheirSlotFromPngAndAtxPartsAndAreReplacedHiddenAndCleared()
		{
			var bg = Slot( "bg 0" );
			Graphics.CommandLoad( "bg 0", "bg01" );
			Assert.Equal( "bg01", bg.AtxImageGameObject.name );
			Assert.Equal( 64, MaterialsOf( bg.AtxImageGameObject )[0].mainTexture.width );
			Assert.Same( Plane.PlaneVramGameObject.transform, bg.GraphicBaseGameObject.transform.parent );
			Graphics.CommandPosition( "bg 0", new Vector3( 100, 50, 0 ) );
			Game.Run( 1 );
			Assert.Equal( new Vector3( 100, -50, 0 ), bg.GraphicBaseGameObject.transform.localPosition );

			// "_" stands for ",": the file ch011, its base block 0 and the block of key 2, each on its page
			var cg = Slot( "cg 0" );
			Graphics.CommandLoad( "cg 0", "ch01_1_2" );
			Game.Run( 1 );
			var image = cg.AtxImageGameObject;
			Assert.Equal( "ch01,1,2", image.name );
			Assert.Equal( new Vector3( -16, 48, 0 ), image.transform.localPosition );
			Assert.Equal( 2, MeshOf( image ).subMeshCount );
			Assert.Equal( new Vector3( 12, -14, 0 ), MeshOf( image ).vertices[4] );
			Assert.Equal( new Rect( 0, 0, 32, 48 ), image.boundingBox );

			Graphics.CommandLoad( "cg 0", "bg01" );
			Assert.Equal( 4, MeshOf( image ).vertices.Length );
			Graphics.CommandDisp( "cg 0", false );
			Game.Run( 1 );
			Assert.False( cg.BaseGameObject.activeSelf );
			Graphics.CommandClear( "cg 0" );
			Assert.Equal( "Image", image.name );
			Assert.Empty( MaterialsOf( image ) );
			Graphics.CommandLoad( "cg 0", "nothing" );
			Assert.Equal( "Image", image.name );
		}

		[Fact]
		public void ModesToneBlurFlipMaskColourBoxesAndAttributesReachTheMaterials()
		{
			var cg = Slot( "cg 1" );
			var flip = new ImageFlipAttribute();
			Assert.True( flip.Set( "\\h\\mr" ) );
			Graphics.CommandLoad( "cg 1", "ch01,1,1", flip );
			var image = cg.AtxImageGameObject;
			Assert.Equal( 1f, MeshOf( image ).uv[4].x );      // mirrored: the part's left edge takes the page's right
			Assert.Equal( 1f, MaterialsOf( image )[1].GetFloat( "_MaskChannel" ) );

			Graphics.CommandMode( "cg 1", CsGraphic.ColorMode.Sepia );
			Graphics.CommandPreTone( "cg 1", new Color( 0.5f, 1f, 1f, 1f ) );   // a reload keeps the pretone
			Graphics.CommandBlur( "cg 1", 4 );
			Game.Run( 1 );
			Assert.Equal( "AtxSepia", MaterialsOf( image )[0].shader.name );
			Assert.Equal( 4f, MaterialsOf( image )[0].GetFloat( "_Blur" ) );
			Assert.Equal( new Color32( 128, 255, 255, 255 ), MeshOf( image ).colors32[0] );

			Graphics.CommandAttr( "cg 1", 1, out int x, out int y, out int width, out int height, out int color );
			Assert.Equal( (8, 6, 16, 16, -16776961), (x, y, width, height, color) );
			Graphics.CommandPosition( "cg 1", new Vector3( 200, 100, 0 ) );
			Graphics.CommandAttpos( "cg 1", 1, out x, out y );
			Assert.Equal( (192, 58), (x, y) );
			Graphics.CommandAttr( "cg 1", 9, out x, out y, out width, out height, out color );
			Assert.Equal( (0, 0), (x, width) );

			var eg = Slot( "eg 0" );
			Graphics.CommandColorBox( "eg 0", new Color32( 255, 0, 0, 128 ), new Vector2( 100, 50 ) );
			Game.Run( 1 );
			Assert.Equal( "ColorBox 100x50", eg.AtxImageGameObject.name );
			Assert.Equal( new Color32( 255, 0, 0, 128 ), (Color32)( (Texture2D)MaterialsOf( eg.AtxImageGameObject )[0].mainTexture ).GetPixel( 0, 0 ) );
			Assert.Equal( new Rect( 0, 0, 100, 50 ), eg.GetBoundingBox() );
		}

		[Fact]
		public void TheImageCacheLetsTheLeastRecentlyUsedPictureGoPastItsLimit()
		{
			// 128, 128 and 64 MiB decoded, against 256 MiB: big1 is used again, so big2 goes
			Game.Run( 1 );
			OpenBigPictures();
			foreach( var name in new[] { "big1", "big2", "big1", "big3" } )
			{
				Graphics.CommandLoad( "cg 9", name );
			}
			var cache = ImageCacheManager.Instance;
			Assert.NotNull( cache.Get( "big1" ) );
			Assert.Null( cache.Get( "big2" ) );
			Assert.NotNull( cache.Get( "BIG3" ) );
			Graphics.CommandRemove( "cg 9" );
			Assert.Null( Manager["cg 9"] );
		}
	
		// A .dat package with the pictures big1-big3: 1-bit grey PNGs, a few KB each, that decode to 128, 128 and 64 MiB
		static void OpenBigPictures()
		{
			string dat = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "dalrador-big-" + System.Guid.NewGuid().ToString( "N" ) + ".dat" );
			using( var zip = new System.IO.Compression.ZipArchive( System.IO.File.Create( dat ), System.IO.Compression.ZipArchiveMode.Create ) )
			{
				foreach( var (name, w, h) in new[] { ("big1", 8192, 4096), ("big2", 8192, 4096), ("big3", 4096, 4096) } )
				{
					using var entry = zip.CreateEntry( "image/" + name + ".png" ).Open();
					var png = Png( w, h );
					entry.Write( png, 0, png.Length );
				}
			}
			Assert.True( DalraDor.File.PackageManager.Instance.OpenPackage( dat, "" ) );
		}

		static byte[] Png( int width, int height )
		{
			var rows = new System.IO.MemoryStream();
			using( var z = new System.IO.Compression.ZLibStream( rows, System.IO.Compression.CompressionLevel.Optimal, true ) )
			{
				var row = new byte[1 + ( width + 7 ) / 8];
				for( int y = 0; y < height; y++ ) z.Write( row, 0, row.Length );
			}
			var png = new System.IO.MemoryStream();
			png.Write( new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } );
			void Chunk( string type, byte[] data )
			{
				var body = System.Text.Encoding.ASCII.GetBytes( type ).Concat( data ).ToArray();
				png.Write( BigEndian( data.Length ) );
				png.Write( body );
				png.Write( BigEndian( (int)Crc( body ) ) );
			}
			Chunk( "IHDR", BigEndian( width ).Concat( BigEndian( height ) ).Concat( new byte[] { 1, 0, 0, 0, 0 } ).ToArray() );
			Chunk( "IDAT", rows.ToArray() );
			Chunk( "IEND", new byte[0] );
			return png.ToArray();
		}

		static byte[] BigEndian( int v )
		{
			return new[] { (byte)( v >> 24 ), (byte)( v >> 16 ), (byte)( v >> 8 ), (byte)v };
		}

		static uint Crc( byte[] data )
		{
			uint crc = 0xFFFFFFFF;
			foreach( var b in data )
			{
				crc ^= b;
				for( int k = 0; k < 8; k++ ) crc = ( crc & 1 ) != 0 ? 0xEDB88320 ^ ( crc >> 1 ) : crc >> 1;
			}
			return ~crc;
		}
	}
}
