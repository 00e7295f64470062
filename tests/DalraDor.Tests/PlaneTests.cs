/*
 * Exercises planes in the running engine: VRAM areas built from vram.xml, VRAM planes that show
 * part of an area, colour, capture and video planes, layer-set masks, status push and pop, saving
 * and loading a plane, and removing all planes. Vram starts the engine and builds the areas once,
 * storing game and system in SystemData. VramPlane then creates a plane through PlaneController,
 * parents it to the default 2D root layer and points it at a region of the game area. The tests
 * read back game objects, meshes and material values, and most remove their plane by key at the
 * end.
 */
using System.Linq;
using DalraDor.Controller;
using DalraDor.File;
using DalraDor.Module.Setting;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class PlaneTests
	{
		static PlaneController Planes => PlaneController.Instance;
		/// <summary>
		/// Planes are looked up here by key, and a removed key reads as null.
		/// </summary>
		static PlaneManager Manager => KeyManager<PlaneManager, CsPlaneBase>.Instance;
		static CsLayer Root => KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;

		// Starts the engine and lays out the VRAM areas of vram.xml as ModuleDalraDor2 does
		internal static VramManager Vram()
		{
			Game.Run( 1 );
			var vram = KeyManager<VramManager, CsVram>.Instance;
			// Only the first call builds the areas; later calls find CurrentVram already set and
			// return the same manager, so tests may call Vram in any order.
			if( SystemData.Instance.CurrentVram == null )
			{
				foreach( var item in new VramInfo( "vram.xml" ).vramArea )
				{
					var area = new CsVram();
					area.SetVramPosition( item.Value.position );
					area.SetVramSize( item.Value.size );
					area.Initialize();
					vram.Add( item.Key, area );
				}
				SystemData.Instance.CurrentVram = vram["game"];
				SystemData.Instance.SystemVram = vram["system"];
			}
			return vram;
		}

		static CsPlane VramPlane( string key, int x, int y )
		{
			// Creates the plane by key, then parents it to the root layer and gives it the
			// 1280x720 region at (x, y) of the game area.
			Planes.CommandCreate( key, new Vector2Int( x, y ), new Vector2Int( 1280, 720 ) );
			var plane = (CsPlane)Manager[key];
			plane.SetParentLayer( Root );
			plane.SetVram( SystemData.Instance.CurrentVram, new Vector2Int( x, y ), new Vector2Int( 1280, 720 ) );
			return plane;
		}

		static Mesh MeshOf( Component c ) => c.GetComponent<MeshFilter>().mesh;

		[Fact]
		public void VramAreasComeFromVramXmlEachWithItsCamerasAndRenderTargets()
		{
			var info = new VramInfo( "vram.xml" );
			Assert.Equal( new[] { "game", "system" }, info.vramArea.Keys.ToArray() );
			Assert.Equal( 6, info.listPlane.Count );
			Assert.Equal( new Vector2( 1280, 720 ), info.listPlane[3].vram );
			Assert.Equal( new Vector3( 640, 360, 0 ), info.listImageBG[0].posAnchor );
			Assert.Empty( new VramInfo( "none.xml" ).vramArea );

			var game = Vram()["game"];
			Assert.Equal( "VRAM : game", game.BaseGameObject.name );
			Assert.Same( DalraDorMain.Instance.VramGameObject.transform, game.BaseGameObject.transform.parent );
			// 3072x2560 in squares of 2048: 2x2 cameras, each drawing into its own 2048 texture
			var cameras = game.VramGameObject.Cameras;
			Assert.Equal( 4, cameras.Count );
			// Camera 1 covers the second column of the first row: x is 2048 + 1024 and y is -1024,
			// each the centre of its 2048 square, with y downward taken as negative.
			Assert.Equal( new Vector3( 3072, -1024, 0 ), cameras[1].transform.localPosition );
			Assert.Equal( 2048, cameras[3].RenderTexture.width );
			Assert.Same( cameras[3].RenderTexture, cameras[3].Camera.targetTexture );
			// An orthographic size of 1024 is half of the 2048 square the camera draws.
			Assert.Equal( 1024f, cameras[0].Camera.orthographicSize );
			// The areas lie in the world map below the screen, each at its VRAM position
			Assert.Equal( new Vector3( 0, -4096 - 2560, 0 ), Vram()["system"].BaseGameObject.transform.localPosition );
			// A region that starts at x 3072, the area's full width, is refused.
			Assert.False( game.SetPlane( null, new Vector2Int( 3072, 0 ), new Vector2Int( 10, 10 ) ) );
		}

		[Fact]
		public void APlaneShowsItsVramAreaThroughTheCamerasItCrosses()
		{
			var game = Vram()["game"];
			var plane = VramPlane( "pl 41", 1280, 720 );
			Assert.Equal( "pl 41", plane.KeyName );
			Assert.Same( game.BaseGameObject.transform, plane.PlaneVramGameObject.transform.parent );
			// The VRAM object sits at the region's corner with y negated, and the mask sits at
			// half the region's size, 640 and -360.
			Assert.Equal( new Vector3( 1280, -720, 0 ), plane.PlaneVramGameObject.transform.localPosition );
			Assert.Equal( new Vector3( 640, -360, 0 ), plane.PlaneVramMaskGameObject.transform.localPosition );
			Game.Run( 1 );
			// x 1280..2560 crosses the squares at 0 and 2048: two quads, 768 and 512 wide
			var render = plane.PlaneRenderGameObject;
			Assert.Equal( new[] { game.VramGameObject.Cameras[0].RenderTexture, game.VramGameObject.Cameras[1].RenderTexture },
				render.Materials.Select( m => m.mainTexture ).ToArray() );
			// The first quad ends where x reaches 2048 in the area, which is 2048 - 1280 = 768
			// into the plane.
			Assert.Equal( new Vector3( 768, -720, 0 ), MeshOf( render ).vertices[4] );
			Assert.Equal( 2, MeshOf( render ).subMeshCount );
			// The plane's base sits at its position from the screen's top-left corner
			Planes.CommandPosition( "pl 41", new Vector3( 100, 50, 0 ) );
			Planes.CommandBlendMode( "pl 41", CsPlaneBase.BlendMode.Multiple );
			Game.Run( 1 );
			// Measured from the top-left, (100, 50) becomes (-540, 310) about the screen's centre
			// with y up: 100 - 640 and 360 - 50.
			Assert.Equal( new Vector3( -540, 310, 0 ), plane.PlaneBaseGameObject.transform.localPosition );
			Assert.Equal( 3f, render.Materials[1].GetFloat( "_DstFactor" ) );
			Planes.CommandRemove( "pl 41" );
			Assert.Null( Manager["pl 41"] );
			// Removal destroys the plane's objects, and Unity's == reports a destroyed object as
			// null.
			Assert.True( plane.PlaneVramGameObject == null );
		}

		[Fact]
		public void ColourPlanesTakeColourBlendAndBlendModeAndMoveWithTheirMotions()
		{
			Vram();
			Planes.CommandColorPlane( "42", new Vector2( 1280, 720 ), new Color32( 10, 20, 30, 255 ) );
			var plane = (CsColorPlane)Manager["42"];
			Assert.Same( Root, plane.ParentLayer );
			Planes.CommandBlend( "42", 0.5f );
			Planes.CommandBlendMode( "42", CsPlaneBase.BlendMode.Add1 );
			Planes.CommandMotion( "42", "move 30 100 200" );
			Game.Run( 1 );
			var colour = plane.PlaneColorGameObject;
			// Blend 0.5 times alpha 255 gives 127 in the mesh colours, and Add1 shows up as a
			// _DstFactor of 1.
			Assert.Equal( new Color32( 10, 20, 30, 127 ), MeshOf( colour ).colors32[2] );
			Assert.Equal( new Vector3( 1280, 0, 0 ), MeshOf( colour ).vertices[2] );
			Assert.Equal( 1f, colour.GetComponent<MeshRenderer>().sharedMaterials[0].GetFloat( "_DstFactor" ) );
			Assert.False( Planes.IsTerminateOneshotMotion() );
			Game.Run( 30 );
			Assert.True( Planes.IsTerminateOneshotMotion() );
			// move 30 100 200 has ended, leaving the base at (100, 200) from the top-left, which
			// is (-540, 160) from the centre.
			Assert.Equal( new Vector3( -540, 160, 0 ), plane.PlaneBaseGameObject.transform.localPosition );
			// A new colour plane under the key takes over the old one's motions and status
			Planes.CommandDisp( "42", false );
			Planes.CommandColorPlane( "42", new Vector2( 640, 360 ), new Color32( 0, 0, 0, 255 ) );
			Game.Run( 1 );
			// Re-creating under the same key disposes the old plane, and the new one keeps the
			// hidden display that was set on the old one.
			Assert.True( plane.IsDispose );
			Assert.False( Manager["42"].BaseGameObject.activeSelf );
			Planes.CommandRemove( "42" );
		}

		[Fact]
		public void CapturePlanesShowTheCapturedScreenWithTheirAlphaAndLevel()
		{
			Vram();
			var capture = new CsGraphicCaptureTexture();
			Assert.True( capture.Capture( 10 ) );
			Assert.Equal( 2048, capture.renderTexture.width );
			var plane = new CsCapturePlane();
			plane.SetTexture( CsCapturePlane.RenderMode.Rwipe, capture, null );
			plane.SetParentLayer( Root );
			plane.SetAlpha( 0.5f );
			plane.SetLevel( 600 );
			var view = plane.PlaneCaptureGameObject;
			Assert.Same( Root.BaseGameObject.transform, view.transform.parent );
			Assert.Equal( -10f, view.transform.position.z );
			Assert.Equal( new Vector3( 1024, 1024, 0 ), MeshOf( view ).vertices[2] );
			Assert.Equal( 127, MeshOf( view ).colors32[0].a );
			var material = view.GetComponent<MeshRenderer>().sharedMaterials[0];
			Assert.Same( capture.renderTexture, material.mainTexture );
			Assert.Equal( 2f, material.GetFloat( "_Level" ) );
			plane.Dispose();
			capture.Dispose();
			Assert.True( view == null );
		}

		[Fact]
		public void VideoPlanesPlayTheirMovieTheGivenNumberOfTimes()
		{
			Vram();
			Planes.CommandVideoPlane( "43", "op" );
			var plane = (CsVideoPlane)Manager["43"];
			var video = plane.PlaneVideoGameObject;
			Assert.Equal( "PlaneVideo : pl 43 (video op)", video.name );
			Assert.Same( Root.BaseGameObject.transform, video.transform.parent );
			Game.Run( 1 );
			// Hidden until it plays
			Assert.Equal( 0, MeshOf( video ).colors32[0].a );
			// PlayVideo shows the plane at once; the video is playing on the next frame and has
			// stopped by the frame after that.
			plane.PlayVideo( 2 );
			Assert.Equal( 255, MeshOf( video ).colors32[0].a );
			Game.Run( 1 );
			Assert.True( video.VideoPlayer.isPlaying );
			Game.Run( 1 );
			Assert.False( video.VideoPlayer.isPlaying );
			Assert.False( plane.ReadVideo( "missing" ) );
			Planes.CommandRemove( "43" );
			Assert.True( video == null );
		}

		[Fact]
		public void LayerSetMasksDrawOnceForEachSetDraw()
		{
			Game.Run( 1 );
			var mask = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.Mask;
			// An orthographic size of 360 makes the mask camera cover the 720-high screen.
			Assert.Equal( 360f, mask.CameraGameObject.Camera.orthographicSize );
			Assert.Same( mask.RenderTexture, mask.CameraGameObject.Camera.targetTexture );
			Assert.False( mask.CameraGameObject.gameObject.activeSelf );
			mask.SetDraw( 1 );
			Assert.True( mask.CameraGameObject.gameObject.activeSelf );
			Game.Run( 1 );
			// SetDraw(1) turns the camera on for one frame only, while the mask object itself
			// stays active.
			Assert.False( mask.CameraGameObject.gameObject.activeSelf );
			Assert.True( mask.MaskGameObject.gameObject.activeInHierarchy );
		}

		[Fact]
		public void AMaskReleasesItsRenderTextureWithItsLayerSet()
		{
			Game.Run( 1 );
			var set = new CsLayerSet( "test", DalraDorMain.Instance.transform );
			var texture = set.Mask.RenderTexture;
			set.RootLayer.Dispose();
			// Disposing the set's root layer releases and destroys its mask's render texture.
			Assert.False( texture.IsCreated() );
			Assert.True( texture == null );
		}

		[Fact]
		public void PushedPlaneStatusIsRestoredOnceByPop()
		{
			Vram();
			var plane = VramPlane( "pl 44", 0, 1440 );
			Planes.CommandPosition( "pl 44", new Vector3( 1, 2, 3 ) );
			Manager.PushStatus();
			Planes.CommandPosition( "pl 44", new Vector3( 9, 9, 9 ) );
			// The first pop restores (1, 2, 3); a second pop with nothing pushed since then leaves
			// the later (9, 9, 9) as it is.
			Manager.PopStatus();
			Assert.Equal( new Vector3( 1, 2, 3 ), plane.Status.Position );
			Planes.CommandPosition( "pl 44", new Vector3( 9, 9, 9 ) );
			Manager.PopStatus();
			Assert.Equal( new Vector3( 9, 9, 9 ), plane.Status.Position );
			Planes.CommandRemove( "pl 44" );
		}

		[Fact]
		public void PlaneStateIsSavedAndRestoredWithItsTypeStatusBlendAndMotions()
		{
			Vram();
			Planes.CommandColorPlane( "45", new Vector2( 64, 64 ), new Color32( 1, 2, 3, 4 ) );
			Planes.CommandBlendMode( "45", CsPlaneBase.BlendMode.Inversion );
			Planes.CommandMotion( "45", "move 60 100 0" );
			Game.Run( 30 );
			var save = new SaveBuffer();
			Manager.OnSaveData( save );
			Assert.Contains( "45:color", save.Keys );

			// Loading into an empty plane makes it a colour plane again, where the save left it
			Planes.CommandCreateEmpty( "45" );
			Assert.True( Manager.OnLoadData( save ) );
			var plane = (CsColorPlane)Manager["45"];
			Assert.Equal( CsPlaneBase.BlendMode.Inversion, plane.Blend );
			Assert.Equal( new Color32( 1, 2, 3, 4 ), plane.Status.Color );
			// The plane was saved after 30 of 60 frames, so x is 50. The motion comes back with
			// it, and one more second of 60 frames carries x to its end at 100.
			Assert.Equal( 50f, plane.Status.Position.x, 1 );
			plane.UpdateMotion( 1f );
			Assert.Equal( 100f, plane.Status.Position.x, 1 );
			var text = new SaveDebugText();
			Manager.OnDebugData( save, text );
			Assert.Contains( "blend : Inversion", text.ToString() );

			save.DataBuffer["45:color"] = new byte[] { 1, 2 };
			Assert.True( Manager.OnLoadData( save ) );
			// A status cut short (no colour) is refused
			var shortStatus = new SerializeBuffer();
			shortStatus.Write( new[] { 1f } );
			var broken = new SaveBuffer();
			broken["status"] = shortStatus.ToArray();
			Assert.False( plane.OnLoadData( broken ) );
			Planes.CommandRemove( "45" );
		}

		[Fact]
		public void RemoveAllDisposesEveryVramPlaneAndTheTreeLetsGoOfIt()
		{
			Vram();
			var plane = VramPlane( "pl 46", 0, 0 );
			var layer = new CsLayer();
			layer.SetParentLayer( plane );
			// Parenting a layer to the plane puts the plane in the plane layer list. RemoveAll
			// must then take the plane from the root's children, clear the child layer's parent
			// and empty that list.
			Assert.Contains( plane, CsLayerId.GetLayerList( LayerType.Plane ) );
			Planes.CommandRemoveAll();
			Assert.DoesNotContain( plane, Root.InnerLayers );
			Assert.Null( layer.ParentLayer );
			Assert.Empty( CsLayerId.GetLayerList( LayerType.Plane ) );
			Assert.Null( Manager["pl 46"] );
			layer.Dispose();
		}
	}
}
