/*
 * Drives GraphicController's commands against the shared engine and checks the Unity objects they
 * produce: names, transforms, meshes and materials. Slot creates a picture slot linked to one
 * shared VRAM plane, and Game.Run(1) advances a frame wherever a change is read after the update.
 * Pictures come from sample/ or from small .dat packages that OpenPackage writes on the fly. Png
 * builds minimal greyscale PNGs by hand, and one check wraps two of them in an ATX file. The cache
 * and mesh checks use the cache, mesh container and packing types directly.
 */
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
			// The plane is created only once because the engine and its planes outlive each check;
			// later slots reuse it.
			if( Plane == null )
			{
				PlaneController.Instance.CommandCreate( "pl 60", Vector2Int.zero, new Vector2Int( 1280, 720 ) );
				Plane.SetParentLayer( KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer );
				Plane.SetVram( SystemData.Instance.CurrentVram, Vector2Int.zero, new Vector2Int( 1280, 720 ) );
			}
			Graphics.CommandCreate( key );
			var graphic = (CsGraphicAtrasTexture)Manager[key];
			// SetLinkPlane reports false when the link fails, so the assert stops here rather than
			// on a later missing parent.
			Assert.True( graphic.SetLinkPlane( "pl 60" ) );
			return graphic;
		}

		/// <summary>
		/// The as cast gives null both when the key is absent and when it holds another plane kind,
		/// which is the case Slot checks for.
		/// </summary>
		static CsPlane Plane => KeyManager<PlaneManager, CsPlaneBase>.Instance["pl 60"] as CsPlane;
		static Mesh MeshOf( Component c ) => c.GetComponent<MeshFilter>().mesh;
		static Material[] MaterialsOf( Component c ) => c.GetComponent<MeshRenderer>().sharedMaterials;

		[Fact]
		public void PicturesShowInTheirSlotFromPngAndAtxPartsAndAreReplacedHiddenAndCleared()
		{
			var bg = Slot( "bg 0" );
			Graphics.CommandLoad( "bg 0", "bg01" );
			Assert.Equal( "bg01", bg.AtxImageGameObject.name );
			var clone = (CsGraphicAtrasTexture)bg.MakeClone();   // the copy shows the picture too
			Assert.Equal( "bg01", clone.AtxImageGameObject.name );
			clone.Dispose();
			Assert.Equal( 64, MaterialsOf( bg.AtxImageGameObject )[0].mainTexture.width );
			Assert.Same( Plane.PlaneVramGameObject.transform, bg.GraphicBaseGameObject.transform.parent );
			Graphics.CommandPosition( "bg 0", new Vector3( 100, 50, 0 ) );
			Game.Run( 1 );
			// The y is negated between the command and the transform (50 becomes -50), while x
			// stays at 100.
			Assert.Equal( new Vector3( 100, -50, 0 ), bg.GraphicBaseGameObject.transform.localPosition );

			// "_" stands for ",": the file ch011, its base block 0 and the block of key 2, each on its page
			var cg = Slot( "cg 0" );
			Graphics.CommandLoad( "cg 0", "ch01_1_2" );
			Game.Run( 1 );
			var image = cg.AtxImageGameObject;
			Assert.Equal( "ch01,1,2", image.name );
			Assert.Equal( new Vector3( -16, 48, 0 ), image.transform.localPosition );
			// There is one submesh per part, each on its page: the base block and the block of key
			// 2.
			Assert.Equal( 2, MeshOf( image ).subMeshCount );
			// Vertices 0 to 3 are the first part's quad, as the four-vertex mesh of bg01 below
			// shows, so index 4 is the first corner of the second part.
			Assert.Equal( new Vector3( 12, -14, 0 ), MeshOf( image ).vertices[4] );
			Assert.Equal( new Rect( 0, 0, 32, 48 ), image.boundingBox );

			Graphics.CommandLoad( "cg 0", "bg01" );
			// Loading a single PNG over the parts rebuilds the mesh as one quad of four vertices.
			Assert.Equal( 4, MeshOf( image ).vertices.Length );
			Graphics.CommandDisp( "cg 0", false );
			Game.Run( 1 );
			Assert.False( cg.BaseGameObject.activeSelf );
			Graphics.CommandClear( "cg 0" );
			// A cleared slot's image object goes back to the name Image with no materials, and
			// loading a missing file leaves it that way.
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
			// Set returns true when the attribute string parses.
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
			// The pretone lands in the vertex colours: 0.5 of 255 is 127.5, which reads back as
			// 128.
			Assert.Equal( new Color32( 128, 255, 255, 255 ), MeshOf( image ).colors32[0] );

			Graphics.CommandAttr( "cg 1", 1, out int x, out int y, out int width, out int height, out int color );
			Assert.Equal( (8, 6, 16, 16, -16776961), (x, y, width, height, color) );
			Graphics.CommandPosition( "cg 1", new Vector3( 200, 100, 0 ) );
			Graphics.CommandAttpos( "cg 1", 1, out x, out y );
			// After the slot moves to (200, 100), attpos gives the same attribute in screen terms,
			// so (8, 6) becomes (192, 58).
			Assert.Equal( (192, 58), (x, y) );
			Graphics.CommandAttr( "cg 1", 9, out x, out y, out width, out height, out color );
			// An attribute the picture lacks gives a zero box rather than an error.
			Assert.Equal( (0, 0), (x, width) );

			var eg = Slot( "eg 0" );
			Graphics.CommandColorBox( "eg 0", new Color32( 255, 0, 0, 128 ), new Vector2( 100, 50 ) );
			Game.Run( 1 );
			Assert.Equal( "ColorBox 100x50", eg.AtxImageGameObject.name );
			// The box's texture carries the colour, its alpha of 128 included.
			Assert.Equal( new Color32( 255, 0, 0, 128 ), (Color32)( (Texture2D)MaterialsOf( eg.AtxImageGameObject )[0].mainTexture ).GetPixel( 0, 0 ) );
			Assert.Equal( new Rect( 0, 0, 100, 50 ), eg.GetBoundingBox() );
		}

		[Fact]
		public void AtxPartsAreDrawnBackToFrontByPriorityAcrossPages()
		{
			// pr1.atx: the base block 0 (priority 3) and the front block 1 (priority 0) on page 0, 16 wide;
			// the back block 2 (priority 2) on page 1, 8 wide
			var cg = Slot( "cg 8" );
			// Block builds one block's JSON: a name, a priority and one 4x4 piece on the given
			// page.
			string Block( string name, int priority, int page ) => "{\"name\":\"" + name + "\",\"priority\":" + priority + ",\"pieces\":[{\"page\":" + page + ",\"width\":4,\"height\":4}]}";
			var json = System.Text.Encoding.UTF8.GetBytes( "{\"canvas\":{\"width\":16,\"height\":16},\"blocks\":[" + Block( "0", 3, 0 ) + "," + Block( "1", 0, 0 ) + "," + Block( "2", 2, 1 ) + "]}" );
			var atx = new System.IO.MemoryStream();
			var w = new System.IO.BinaryWriter( atx );
			// The ATX layout: the four-character tag, the JSON's length and bytes, the page count,
			// then each page's PNG preceded by its length.
			w.Write( "ATX1".ToCharArray() );
			w.Write( json.Length );
			w.Write( json );
			w.Write( 2 );
			foreach( var png in new[] { Png( 16, 16 ), Png( 8, 8 ) } )
			{
				w.Write( png.Length );
				w.Write( png );
			}
			OpenPackage( ("image/pr1.atx", atx.ToArray()) );
			// As with ch01,1,2, the name picks the file pr1.atx and the blocks keyed 1 and 2
			// besides base block 0. The materials then run from the highest priority number to the
			// lowest: base 3 (page 0, 16 wide), back 2 (page 1, 8 wide), front 0 (page 0, 16
			// wide).
			Graphics.CommandLoad( "cg 8", "pr,1,1,2" );
			Assert.Equal( new[] { 16, 8, 16 }, MaterialsOf( cg.AtxImageGameObject ).Select( m => m.mainTexture.width ) );   // the front block's page comes last
		}

		[Fact]
		public void TheImageCacheLetsTheLeastRecentlyUsedPictureGoPastItsLimit()
		{
			// 128, 128 and 64 MiB decoded, against 256 MiB: big1 is used again, so big2 goes
			Game.Run( 1 );
			// 1-bit grey PNGs, a few KB each
			OpenPackage( new[] { ("big1", 8192, 4096), ("big2", 8192, 4096), ("big3", 4096, 4096) }.Select( p => ("image/" + p.Item1 + ".png", Png( p.Item2, p.Item3 )) ).ToArray() );
			// big1 and big2 (128 + 128) fill the 256 MiB exactly. Loading big1 again makes it the
			// most recent, so when big3 brings the total to 320, dropping big2 brings it back to
			// 192.
			foreach( var name in new[] { "big1", "big2", "big1", "big3" } )
			{
				Graphics.CommandLoad( "cg 9", name );
			}
			var cache = ImageCacheManager.Instance;
			Assert.NotNull( cache.Get( "big1" ) );
			Assert.Null( cache.Get( "big2" ) );
			// The lookup ignores case: BIG3 finds big3.
			Assert.NotNull( cache.Get( "BIG3" ) );
			// After a clear the cache takes pictures again
			cache.Clear();
			Graphics.CommandLoad( "cg 9", "big2" );
			Assert.NotNull( cache.Get( "big2" ) );
			Graphics.CommandRemove( "cg 9" );
			// Removing the slot takes its key out of the manager, whose indexer then gives null.
			Assert.Null( Manager["cg 9"] );
		}

		[Fact]
		public void AMeshContainerCentresItsTextureAreaAndDestroysTheMeshesItLetsGo()
		{
			Game.Run( 1 );
			var texture = new Texture2D( 64, 32, TextureFormat.ARGB32, false );
			var mesh = new CsGraphicMeshContainer();
			Assert.True( mesh.CreateFromTexture( texture, new Rect( 0, 0, 64, 32 ) ) );
			var first = mesh.modelMesh;
			// The right half: a 32x32 quad around the origin, as its bounds say
			Assert.True( mesh.CreateFromTexture( texture, new Rect( 32, 0, 32, 32 ) ) );
			// This uses == null rather than Assert.Null because Unity's equality treats a
			// destroyed object as null; the replaced mesh is destroyed, not dereferenced.
			Assert.True( first == null );
			// The 32x32 area is centred on the origin, so its first corner is (-16, -16); its left
			// edge is texture x 32 of 64, a u of 0.5.
			Assert.Equal( new Vector3( -16, -16, 0 ), mesh.modelMesh.vertices[0] );
			Assert.Equal( 0.5f, mesh.modelMesh.uv[0].x );

			var packing = new CsGraphicMeshPacking();
			packing.AddMesh( 0, 0f, mesh );
			// The packing's box spans the whole 64x32 texture, not the 32x32 quad.
			Assert.Equal( new Rect( 0, 0, 64, 32 ), packing.GetBoundingBox() );
			// The flag is cleared first so the next assert proves that RerelaseMesh set it.
			packing.updateMesh = false;
			packing.RerelaseMesh( 0 );
			Assert.True( packing.updateMesh );
			var last = mesh.modelMesh;
			mesh.Dispose();
			Assert.True( last == null );

			// A disposed container that the collector finalizes tells its owner on the main loop's next frame
			DropDisposedContainer( packing );
			// The flag is cleared so only the finalized container's notice can set it again.
			packing.updateMesh = false;
			System.GC.Collect();
			System.GC.WaitForPendingFinalizers();
			// The finalizer alone leaves the owner untouched; the notice waits for the main loop.
			Assert.False( packing.updateMesh );
			Game.Run( 1 );
			Assert.True( packing.updateMesh );
			packing.Dispose();
		}

		/// <summary>
		/// NoInlining keeps the container local in this method's frame, so once the method returns
		/// the container is unreachable and can be finalized.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		static void DropDisposedContainer( CsGraphicMeshPacking owner )
		{
			var container = new CsGraphicMeshContainer();
			owner.AddMesh( 1, 0f, container );
			owner.RerelaseMesh( 1 );
			container.Dispose();
			CsLayerId.GetLayerList( LayerType.Graphic );   // the list lets go of disposed layers
		}

		[Fact]
		public void ACgGroupCountsAPictureRegisteredWithoutItsTrailingZeroKeys()
		{
			Game.Run( 1 );
			// The table's group cgt lists cgt01,1,0 and cgt02, while the picture is registered as
			// cgt01,1 without its trailing 0.
			OpenPackage( ("table/cgtest.lst", System.Text.Encoding.UTF8.GetBytes( "[cgt]\ncgt01,1,0\ncgt02\n" )) );
			var table = new ImageRegistTable();
			table.LoadTable( "cgtest.lst" );
			table.RegistFile( "cgt01,1" );
			Assert.Equal( 1, table.GetRegistCount( "cgt" ) );
		}
	
		// A .dat package with the given files, opened beside the game folder
		static void OpenPackage( params (string name, byte[] data)[] files )
		{
			// Each call gets a fresh path, so packages opened earlier are not overwritten.
			string dat = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "dalrador-pack-" + System.Guid.NewGuid().ToString( "N" ) + ".dat" );
			using( var zip = new System.IO.Compression.ZipArchive( System.IO.File.Create( dat ), System.IO.Compression.ZipArchiveMode.Create ) )
			{
				foreach( var (name, data) in files )
				{
					using var entry = zip.CreateEntry( name ).Open();
					entry.Write( data, 0, data.Length );
				}
			}
			// The package stays open in the shared PackageManager, so later loads find its files.
			Assert.True( DalraDor.File.PackageManager.Instance.OpenPackage( dat, "" ) );
		}

		static byte[] Png( int width, int height )
		{
			var rows = new System.IO.MemoryStream();
			using( var z = new System.IO.Compression.ZLibStream( rows, System.IO.Compression.CompressionLevel.Optimal, true ) )
			{
				// Each row is a filter byte plus one bit per pixel, rounded up to whole bytes:
				// 8192 wide gives 1 + 1024 = 1025 bytes, all zero.
				var row = new byte[1 + ( width + 7 ) / 8];
				for( int y = 0; y < height; y++ ) z.Write( row, 0, row.Length );
			}
			var png = new System.IO.MemoryStream();
			// The eight-byte PNG signature.
			png.Write( new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } );
			// A PNG chunk: the data length, then the type and data, then the CRC-32 of type and
			// data, with the integers big-endian.
			void Chunk( string type, byte[] data )
			{
				var body = System.Text.Encoding.ASCII.GetBytes( type ).Concat( data ).ToArray();
				png.Write( BigEndian( data.Length ) );
				png.Write( body );
				png.Write( BigEndian( (int)Crc( body ) ) );
			}
			// IHDR holds the width, the height, bit depth 1 and colour type 0 (greyscale),
			// followed by the compression, filter and interlace methods, all 0.
			Chunk( "IHDR", BigEndian( width ).Concat( BigEndian( height ) ).Concat( new byte[] { 1, 0, 0, 0, 0 } ).ToArray() );
			Chunk( "IDAT", rows.ToArray() );
			Chunk( "IEND", new byte[0] );
			return png.ToArray();
		}

		static byte[] BigEndian( int v )
		{
			// The most significant byte comes first, as PNG stores its integers.
			return new[] { (byte)( v >> 24 ), (byte)( v >> 16 ), (byte)( v >> 8 ), (byte)v };
		}

		static uint Crc( byte[] data )
		{
			// This is the reflected CRC-32 that PNG uses: it starts with all bits set, shifts out
			// each bit against the polynomial, and is inverted at the end.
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
