/*
 * Checks that novel text is split into TextMeshPro rows by the text area, font size, kinsoku
 * margin and size tags, and revealed at a set speed. It also checks that text objects destroy
 * their materials.
 */
using System.Linq;
using DalraDor.Text;
using UnityEngine;
using Xunit;

namespace DalraDor.Tests
{
	public class TextTests
	{
		/// <summary>
		/// Reads each inner row's displayed string in layer order, so a layout compares as an
		/// array.
		/// </summary>
		static string[] Rows( NovelLayer layer ) => layer.InnerLayers.Cast<TextMeshProText>().Select( r => r.TextGameObject.textMeshPro.text ).ToArray();

		[Fact]
		public void NovelLayerTextIsLaidOutInTextMeshProRowsWithTheDefaultFontSizesAndOutline()
		{
			Game.Run( 1 );
			var layer = new NovelLayer();
			layer.SetParentLayer( KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultFesLayerSet.RootLayer );
			layer.SetFontSize( 20 );
			layer.SetTextArea( new Vector2( 10, 5 ), new Vector2( 110, 200 ) );   // five characters a row
			layer.SetText( "Hello, world" );
			Game.Run( 1 );
			Assert.Equal( new[] { "Hello", ", wor", "ld" }, Rows( layer ) );
			var row = (TextMeshProText)layer.InnerLayers[1];
			var tmp = row.TextGameObject.textMeshPro;
			// x is the area's left edge of 10; y is -(5 + 2 × 20), the top plus two rows of 20,
			// counted downward.
			Assert.Equal( new Vector3( 10, -45, 0 ), row.BaseGameObject.transform.localPosition );   // bottom-left of the second row
			// The TextMeshPro size is ten times the layer's 20; the size tag below shows the same
			// factor, with 40 becoming 400.
			Assert.Equal( 200f, tmp.fontSize );
			Assert.Same( TextMeshProFontManager.Instance.DefaultFont.Asset, tmp.font );
			Assert.True( tmp.gameObject.activeSelf );
			row.TextGameObject.SetOutline( TmpOutline.black );
			Assert.Equal( (new Color32( 0, 0, 0, 255 ), 0.5f), (tmp.outlineColor, tmp.outlineWidth) );

			// A closing mark hangs into the kinsoku margin; a size tag sizes what follows
			layer.SetKinsokuMargin( 20 );
			Assert.Equal( new[] { "Hello,", " worl", "d" }, Rows( layer ) );
			var sizes = new LayoutFontSize( 20 );
			sizes.SetFontSize( "fl", 40 );
			layer.SetFontSize( sizes );
			layer.ClearText();
			layer.SetText( "ab<fl>cd" );
			// At 40, c is twice as wide as the other letters, so d no longer fits the row and
			// wraps.
			Assert.Equal( new[] { "ab<size=400>c", "d" }, Rows( layer ) );

			// One character every two frames until the text is flushed
			layer.SetTextSpeed( 2 );
			layer.ClearText();
			layer.SetText( "abc" );
			Game.Run( 4 );
			// Four frames at speed 2 show two characters; FlushText then shows the rest at once.
			Assert.Equal( new[] { "ab" }, Rows( layer ) );
			layer.FlushText();
			Assert.Equal( new[] { "abc" }, Rows( layer ) );
			layer.Dispose();
			Assert.True( row.IsDispose );
		}

		[Fact]
		public void ATextDestroysItsMaterialOnAFontChangeAndOnDispose()
		{
			Game.Run( 1 );
			var text = new TextMeshProText();
			var material = text.TextGameObject.textMeshPro.material;
			text.TextGameObject.SetFont( TextMeshProFontManager.Instance.DefaultFont );
			// Unity's == reports a destroyed object as null, so this shows the old material was
			// destroyed.
			Assert.True( material == null );
			material = text.TextGameObject.textMeshPro.material;
			text.Dispose();
			Assert.True( material == null );
		}
	}
}
