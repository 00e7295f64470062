/*
 * Shows one numbered cell of an image through an atlas texture graphic, translating a logical ID
 * into a physical cell ID through idMap before loading. Initialization parameters fill File, the
 * starting logical ID and table entries. Initialize then builds the graphic and calls ChangeID,
 * which reloads whenever the file or the current ID changes. Clone copies another instance's file,
 * table and ID and re-initializes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    /// <summary>
    /// 画像 - 差分検索・表示
    /// </summary>
    internal class FeScriptObjectDifImage : FeScriptObjectCImage
    {
        /// <summary>
        /// Initialization heads at or above this value carry ID table entries; the head minus this
        /// base is the logical ID.
        /// </summary>
        private const int IdTableHeadBase = 0x10000;
        private const int DefaultIdCount = 32;
        private const int DefaultStencilId = 10;

        /// <summary>
        /// Logical ID; GetCurrentID converts it to the physical cell ID.
        /// </summary>
        protected int currentIdIndex;
        /// <summary>
        /// Starts as an identity map for logical IDs 0 to 31; IDs absent from it pass through
        /// unchanged.
        /// </summary>
        protected Dictionary<int, int> idMap = new Dictionary<int, int>();
        protected string File = "";
        protected int currentId = -1;

        //--------------------------------------------------

        public FeScriptObjectDifImage( FeScriptObjectManager manager, int id ) : base( manager, id )
        {
            objectType = ObjectType.DIFIMAGE;
            for ( int i = 0; i < DefaultIdCount; i++ )
            {
                idMap.Add( i, i );
            }
        }

        ~FeScriptObjectDifImage()
        {
        }

        //--------------------------------------------------

        public override void SetInitializeParam( List<InitializeHead> head, List<InitializeParam> param )
        {
            base.SetInitializeParam( head, param );

            for ( int i = 0; i < head.Count && i < param.Count; i++ )
            {
                // Example: head 0x10003 with paramInt 7 maps logical ID 3 to cell 7, overwriting
                // the default 3→3 entry.
                if ( ( int )head[i] >= IdTableHeadBase )
                {
                    int n = ( int )head[i] - IdTableHeadBase;
                    if ( idMap.ContainsKey( n ) )
                    {
                        idMap[n] = param[i].paramInt;
                    }
                    else
                    {
                        idMap.Add( n, param[i].paramInt );
                    }
                }
                else
                {
                    switch ( head[i] )
                    {
                        case InitializeHead.FILE:
                            File = param[i].paramString;
                            break;
                        case InitializeHead.IDN:
                            currentIdIndex = param[i].paramInt;
                            break;
                    }
                }
            }
        }

        public override void Initialize()
        {
            // A graphic already assigned is kept; otherwise a new atlas texture with stencil 10 is
            // made.
            if ( csGraphic == null )
            {
                var tex = new CsGraphicAtrasTexture();
                tex.SetStencil( DefaultStencilId );
                csGraphic = tex;
            }
            csObject = csGraphic;
            isAttachParent = false;
            SetPriority();
            // ChangeID reads into csGraphic, so it has to follow the assignment above.
            ChangeID();
            ChangePlane();
            ApplyStatus();

            var atx = GetAtx();
            if ( atx != null )
            {
                atx.UpdateKeyName( finalObjectName );
                atx.SetRenderingOrder( ( int )Priority );
            }
        }

        /// <summary>
        /// CSGに対してIDを変更した状態でファイルを読み込み
        /// </summary>
        /// <returns></returns>
        public bool ChangeID()
        {
            CsGraphicAtrasTexture cg = GetAtx();
            if ( cg != null )
            {
                // The old visual status is invalidated before reading and the current status at
                // the end.
                csGraphic.Invalidate( csGraphic.VisualStatusSet.Old );

                if ( File.IndexOf( ',' ) >= 0 ) // , が付いていれば jscファイル
                {
                    csGraphic.ReadFile( File );
                }
                else    // , が付いていなければ画像ファイル
                {
                    // Only when the image is found is the cell from GetCurrentID read and the
                    // object resized to its bounding box; an unknown file leaves the graphic's
                    // content unchanged.
                    var img = scriptPlayer.GetImage( File );
                    if ( img != null )
                    {
                        cg.SetStatusAttribute( imageAttribute );
                        cg.ReadFile( img, File, GetCurrentID() );
                        ResetImageSize();
                    }
                }

                // Scene-based objects take their anchor from the loaded image offset.
                if ( baseType == BaseType.Scene && cg.AtxImageGameObject != null )
                {
                    Status.Anchor = cg.AtxImageGameObject.imageOffset;
                }

                if ( csGraphic != null )
                {
                    csGraphic.Status.Color = Status.Color;
                }
                SetPriority();
                csGraphic.Invalidate( csGraphic.Status );
            }
            ApplyStatus();
            // Always returns true, so LoadImage always goes on to ChangePlane.
            return true;
        }

        /// <summary>
        /// 画像ファイルを変更しCSG上に張り込み（プレーンも変更）
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadImage( string fileName )
        {
            File = fileName;
            if ( ChangeID() )
            {
                ChangePlane();
            }
        }


        /// <summary>
        /// IDを物理ID取得（変換後）
        /// </summary>
        /// <returns></returns>
        public int GetCurrentID()
        {
            // Example: with idMap {3→7}, logical ID 3 gives 7, while logical ID 40, not in the
            // table, is returned as 40.
            if ( idMap.ContainsKey( currentIdIndex ) )
            {
                return idMap[currentIdIndex];
            }
            return currentIdIndex;
        }

        /// <summary>
        /// IDを論理IDで設定
        /// </summary>
        /// <param name="id"></param>
        public void SetCurrentID( int id, bool force = false )
        {
            // Reloading is skipped when the ID is unchanged unless force is set.
            if ( currentIdIndex != id || force )
            {
                currentIdIndex = id;
                ChangeID();
            }
        }

        /// <summary>
        ///  IDを変換
        /// </summary>
        /// <param name="id">FSから指定される物理ID</param>
        /// <param name="no">実際に指定する物理ID</param>
        public void SetIDTable( int id, int no )
        {
            // Only updates the table; the graphic keeps its current cell until ChangeID runs
            // again, for example through SetCurrentID with force.
            if ( idMap.ContainsKey( id ) )
            {
                idMap[id] = no;
            }
            else
            {
                idMap.Add( id, no );
            }
        }

        /// <summary>
        /// 境界ボックスからサイズを取得して適用
        /// </summary>
        protected void ResetImageSize()
        {
            var atx = csGraphic as CsGraphicAtrasTexture;
            if ( atx == null ) return;

            // Size follows the bounding box of the cell just read.
            Size = new Vector2( atx.AtxImageGameObject.boundingBox.width, atx.AtxImageGameObject.boundingBox.height );
        }

        /// <summary>
        /// 絵IDに該当するグラフィックオブジェクトのパラメーターを取得
        /// </summary>
        /// <param name="id"></param>
        /// <param name="rect"></param>
        /// <param name="color"></param>
        public bool GetAttribute( int id, out Rect rect, out int color )
        {
            rect = new Rect();
            color = 0;
            var atx = csGraphic as CsGraphicAtrasTexture;
            if ( atx == null ) return false;

            Vector2 org = atx.AtxImageGameObject.imageAnchor;
            var attr = atx.GetAttribute( id );
            if ( attr == null ) return false;

            // The rectangle is made relative to the image anchor: an attribute at x 50 with anchor
            // x 20 gives position x 30.
            rect.position = new Vector2( attr.x - org.x, attr.y - org.y );
            rect.size = new Vector2( attr.width, attr.height );
            color = attr.color;
            return true;
        }

        //------------------------------------------------------------------

        public bool Clone( FeScriptObjectDifImage src )
        {
            if ( src == null ) return false;

            base.Clone( src );

            // A new dictionary is built so later table edits on either object leave the other
            // unchanged.
            idMap = new Dictionary<int, int>( src.idMap );
            File = src.File;
            currentIdIndex = src.currentIdIndex;
            ChangeID();
            CsGraphicAtrasTexture atx = GetAtx();
            if ( atx != null )
            {
                atx.SetRenderingOrder( ( int )Priority );
            }

            // Initialize keeps any existing csGraphic, runs ChangeID again and then applies the
            // key name and rendering order.
            Initialize();

            return true;
        }
    }
}
