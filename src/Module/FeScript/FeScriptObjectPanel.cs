/*
 * Builds a window made of numbered areas, each taken from a block of the panel's image file. Each
 * area has a PanelProp that says whether it shows an image cell, a handed-over graphic, a string
 * or a number. For areas that need one, a child object named "{finalObjectName}:{id}" is created
 * through objectManager, attached to the panel and placed by the area's bounding box. An area is
 * visible exactly when its ID is in listDisp. SetDispID records a change and flags the area, and
 * the next Update applies it and invalidates the parent plane. Child priorities follow the block
 * order in the image layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    /// <summary>
    /// 窓のオブジェクト
    /// </summary>
    internal class FeScriptObjectPanel : FeScriptObjectDifImage
    {
        // 窓のプロパティ
        private Dictionary<int, PanelProp> mapProp;
        /// <summary>
        /// IDs of areas to show; SetProp methods read it when they create or refresh a child, and
        /// Update reads it when applying changes.
        /// </summary>
        private HashSet<int> listDisp;
        /// <summary>
        /// Set by SetDispID when listDisp actually changes, cleared by Update after the flagged
        /// areas are applied.
        /// </summary>
        private bool changeDispID;

        //--------------------------------------------------
        // 窓プロパティのクラス

        public enum PanelType
        {
            NORMAL,
            IMAGE,
            IMAGEOBJ,
            STRING,
            NUMBER_S,
            NUMBER_O,
            NUMBER_I,
            IMAGE_SCALE,
        }

        /// <summary>
        /// State for one area, created by SearchProp and reset by Initialize to an empty NORMAL
        /// entry; only the fields used by the mode set last carry meaning.
        /// </summary>
        public class PanelProp
        {
            public PanelType type;
            public string objname;
            public int objdim;
            public FeScriptObjectCImage image;
            public bool autodel;
            public string str;
            public int strsize;
            public Color32 strcolor;
            public int strmax;
            public int number;
            public int numplace;
            public bool num_direct;
            public int line;
            public int line_h;
            public string face;
            public int dx;
            public int dy;
            public Rect clip;
            public Rect boundingbox;
            public FeScriptObjectString objstr;
            /// <summary>
            /// Graphic handed to SetProp_Image; disposed on replacement or with the panel when
            /// autodel is set.
            /// </summary>
            public CsGraphic cg;
            /// <summary>
            /// Marks an area whose visibility changed since the last Update.
            /// </summary>
            public bool update;

            public void Initialize()
            {
                type = PanelType.NORMAL;
                objname = "";
                objdim = 0;
                image = null;
                autodel = false;
                str = "";
                strsize = 0;
                strcolor = Color.clear;
                strmax = 0;
                number = 0;
                numplace = 0;
                num_direct = false;
                line = 0;
                line_h = 0;
                face = "";
                dx = 0;
                dy = 0;
                clip = new Rect();
                boundingbox = new Rect();
                cg = null;
                update = false;
            }
        }

        //--------------------------------------------------
        // 初期化

        public FeScriptObjectPanel( FeScriptObjectManager manager, int id ) : base( manager, id )
        {
            objectType = ObjectType.PANEL;
            mapProp = new Dictionary<int, PanelProp>();
            listDisp = new HashSet<int>();
        }

        public override void Dispose()
        {
            // Graphics handed over with auto-delete are disposed with the panel.
            foreach ( var prop in mapProp.Values )
            {
                if ( prop.autodel && prop.cg != null )
                {
                    prop.cg.Dispose();
                    prop.cg = null;
                }
            }
            base.Dispose();
        }

        public override void SetInitializeParam( List<InitializeHead> head, List<InitializeParam> param )
        {
            base.SetInitializeParam( head, param );
        }

        public override void Initialize()
        {
            // The panel draws through a plain CsGraphic instead of the base class's atlas texture,
            // and unlike the base it loads no image here; area contents come from the child
            // objects the SetProp methods create.
            csGraphic = new CsGraphic();
            csObject = csGraphic;
            isAttachParent = false;
            ChangePlane();
            SetPriority();
            ApplyStatus();

            if ( csGraphic != null )
            {
                csGraphic.UpdateKeyName( finalObjectName );
            }
        }

        public override void Update( float deltaTime )
        {
            base.Update( deltaTime );
            // Runs only after SetDispID changed listDisp, and then touches only the flagged areas.
            if ( changeDispID )
            {
                bool change = false;

                foreach ( var prop in mapProp )
                {
                    if ( prop.Value.update )
                    {
                        if ( prop.Value.image != null )
                        {
                            // An image child and a string child of the same area both get their
                            // visibility from listDisp.
                            bool disp = listDisp.Contains( prop.Key );
                            prop.Value.image.Status.IsDisplay = disp;
                            prop.Value.image.ApplyStatus();
                            change = true;
                        }
                        if ( prop.Value.objstr != null )
                        {
                            bool disp = listDisp.Contains( prop.Key );
                            prop.Value.objstr.Status.IsDisplay = disp;
                            prop.Value.objstr.ApplyStatus();
                            change = true;
                        }
                        prop.Value.update = false;
                    }
                }

                // The plane is invalidated at most once per Update, and only if some child
                // actually changed.
                if ( change )
                {
                    var parent = GetAttachPlane() as FeScriptObjectPlane;
                    if ( parent != null )
                    {
                        var plane = parent.GetPlane();
                        if ( plane != null )
                        {
                            plane.Invalidate();
                        }
                    }
                }
                changeDispID = false;
            }
        }


        /// <summary>
        /// 画像ＩＤの表示設定
        /// </summary>
        /// <param name="id"></param>
        /// <param name="disp"></param>
        public void SetDispID( int id, bool disp )
        {
            bool change = false;
            if ( disp )
            {
                // Adding an ID already shown, or removing one not shown, changes nothing and
                // schedules no update.
                if ( !listDisp.Contains( id ) )
                {
                    listDisp.Add( id );
                    changeDispID = true;
                    change = true;
                }
            }
            else
            {
                if ( listDisp.Contains( id ) )
                {
                    listDisp.Remove( id );
                    changeDispID = true;
                    change = true;
                }
            }

            // Areas not set up yet are not flagged; the SetProp call that creates their child
            // reads listDisp at that time.
            if ( change && mapProp.ContainsKey( id ) )
            {
                mapProp[id].update = true;
            }
        }


        /// <summary>
        /// 連番画像モード
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool SetProp_Normal( int id )
        {
            // SearchProp with add set creates the area on first use.
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            prop.type = PanelType.NORMAL;

            // 画像オブジェクトを生成
            string objName = MakeChildObjectName( id );
            // An existing child is reused and only its visibility refreshed; its file and cell
            // stay as first loaded.
            var iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
            if ( iimg == null )
            {
                objectManager.CreateObject( FeScriptObject.ObjectType.IMAGE, objName, 1 );
                iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
                iimg.Initialize();
                prop.image = iimg;
                // The child's logical ID 0 maps to this area's ID, so it shows that cell of the
                // panel's file: for finalObjectName "win" and id 5, child "win:5" loads cell 5.
                iimg.SetIDTable( 0, id );
                iimg.SetCurrentID( 0, false );
                iimg.LoadImage( File );

                iimg.SetParentObject( this );
                iimg.SetPlane( Plane );
                // 親オブジェクトの座標は所属プレーンに対して適用されている
                iimg.Status.Position = Status.Position;
                // Priority is the panel priority plus the area's block offset from GetOrgPriority.
                iimg.Priority = GetPriority( id );
                iimg.SetPriority();
                iimg.Status.IsDisplay = listDisp.Contains( id );
                iimg.ApplyStatus();
                // The area's box is taken from the loaded child only when the child is created.
                prop.boundingbox = iimg.GetBoundingBox();
            }
            else
            {
                iimg.Status.IsDisplay = listDisp.Contains( id );
                iimg.ApplyStatus();
            }
            return true;
        }

        /// <summary>
        /// 1枚絵モード
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cg"></param>
        /// <param name="ad">設定された画像をデストラクタで削除するかどうか</param>
        /// <returns></returns>
        public bool SetProp_Image( int id, CsGraphic cg, bool ad )
        {
            if ( cg == null )
            {
                return false;
            }

            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }

            // A previously owned graphic is disposed before replacement; one with autodel false is
            // left to whoever handed it in.
            if ( prop.autodel && prop.cg != null )
            {
                prop.cg.Dispose();
                prop.cg = null;
            }

            prop.type = PanelType.IMAGE;
            prop.autodel = ad;

            string objName = MakeChildObjectName( id );
            var iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
            if ( iimg == null )
            {
                // 新規で生成
                objectManager.CreateObject( FeScriptObject.ObjectType.IMAGE, objName, 1 );
            }
            // 生成されたオブジェクトに対して登録する
            iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
            if ( iimg == null ) return false;

            // The child is re-initialized on every call, whether found or newly created, before
            // the graphic is attached.
            iimg.Initialize();
            // The graphic records the child's object ID before ReferenceImage attaches it.
            cg.referenceId = iimg.objectID;
            iimg.ReferenceImage( cg );
            prop.image = iimg;
            prop.cg = cg;

            // The box is read from the panel's file for this cell, not from the handed-in graphic.
            prop.boundingbox = GetChildBoundingBox( id );

            iimg.SetParentObject( this );
            iimg.SetPlane( Plane );
            Vector3 pos = prop.boundingbox.position;
            // The child is placed at the centre of the area less one unit: a box at (100, 40)
            // sized 64×32 gives (131, 55), then the panel position is added.
            pos.x = pos.x + prop.boundingbox.width / 2f - 1f;
            pos.y = pos.y + prop.boundingbox.height / 2f - 1f;

            iimg.Status.Position = pos + Status.Position;
            iimg.Priority = GetPriority( id );
            iimg.SetPriority();
            iimg.Status.IsDisplay = listDisp.Contains( id );
            iimg.ApplyStatus();

            return true;
        }

        /// <summary>
        /// ウィンドウに張り付くUnityImage型のオブジェクトを「窓にくっつく画像」として使うモード
        /// </summary>
        /// <param name="id">このモードの場合通常は-1</param>
        /// <param name="img">ウィンドウにくっつく画像</param>
        /// <param name="ad">自動的にDisposeするかどうか</param>
        /// <returns></returns>
        public bool SetProp_ImageScale( int id, FeScriptObjectImage img, bool ad )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }

            prop.type = PanelType.IMAGE_SCALE;
            // Only the object and its disposal flag are stored; no child is created and nothing is
            // positioned here.
            prop.image = img;
            prop.autodel = ad;
            return true;
        }

        /// <summary>
        /// 名前指定画像モード
        /// </summary>
        /// <param name="id">FSのdispobjで設定されるID</param>
        /// <param name="name">FSの　LoadAttrExに渡されるファイル名のパラメータの値</param>
        /// <param name="dim">FSの　DrawAttrExに渡されるdimパラメータの値</param>
        /// <returns></returns>
        public bool SetProp_ImageObj( int id, string name, int dim )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            // Only recorded; nothing is created or drawn here.
            prop.type = PanelType.IMAGEOBJ;
            prop.objname = name;
            prop.objdim = dim;
            return true;
        }

        /// <summary>
        /// 文字列描画モード
        /// </summary>
        /// <param name="id"></param>
        /// <param name="str"></param>
        /// <param name="size"></param>
        /// <param name="color"></param>
        /// <param name="max"></param>
        /// <param name="line"></param>
        /// <param name="line_h"></param>
        /// <param name="face"></param>
        /// <returns></returns>
        public bool SetProp_String( int id, string str, int size, Color32 color, int max, int line, int line_h, string face )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            prop.type = PanelType.STRING;
            prop.str = str;
            prop.strcolor = color;
            prop.strsize = size;
            prop.strmax = max;
            prop.line = line;
            prop.line_h = line_h;
            // A null face is stored as an empty string.
            prop.face = (face != null) ? face : "";

            // 親のPlaneの z-index を所得
            var parent = Plane as FeScriptObjectPlane;
            // Returns false when the panel's plane is not a FeScriptObjectPlane; the prop fields
            // above are already updated, but no string child is created or changed.
            if ( parent == null )
            {
                return false;
            }
            // The z-index is the negated z of the plane's anchor.
            float zindex = -parent.GetPlane().Status.Anchor.z;

            // 文字列描画オブジェクトを生成してプロパティに登録
            string objName = MakeChildObjectName( id );
            var objstr = objectManager.GetObject( objName, 0 ) as FeScriptObjectString;
            if ( objstr == null )
            {
                // 新規で生成
                objectManager.CreateObject( FeScriptObject.ObjectType.STRING, objName, 1 );
                objstr = objectManager.GetObject( objName, 0 ) as FeScriptObjectString;
                if ( objstr == null ) return false;
                // Example: plane anchor z 5 and block offset 30 give -5 - 30 / 10 = -8.
                objstr.Priority = zindex - GetOrgPriority( id ) / 10f;
                objstr.Initialize();
                objstr.SetPriority( objstr.Priority );
                prop.objstr = objstr;
                // The box is fetched only when the child is created; later calls reuse it.
                prop.boundingbox = GetChildBoundingBox( id );

                // Unlike image children, the string child is attached to the plane rather than to
                // the panel.
                objstr.SetParentObject( Plane );
                objstr.SetMargin( 0, 0, 0, 0 );
                objstr.EnableRubi( false );
            }
            else
            {
                // An existing string child is cleared and then redrawn below with the new text.
                objstr.Clear();
            }

            // パラメータから描画矩形を計算
            Vector3 orgpos = SystemData.Instance.ResolutionOffset;
            // The x coordinate subtracts the resolution offset while y adds it; both add the panel
            // graphic's position and the area's top-left corner.
            orgpos.x = -orgpos.x + csGraphic.Status.Position.x + prop.boundingbox.xMin;
            orgpos.y = orgpos.y + csGraphic.Status.Position.y + prop.boundingbox.yMin;
            objstr.SetPosition( orgpos );
            objstr.SetFontSize( prop.strsize );
            Rect bbx = prop.boundingbox;
            // The text area keeps the box size but starts at the origin, since the position is set
            // separately above.
            bbx.position = Vector2.zero;
            objstr.SetTextArea( bbx );
            objstr.SetText( str );
            objstr.Draw();
            objstr.SkipScroll();
            objstr.SetFeed( prop.line, prop.line_h );
            objstr.Status.IsDisplay = listDisp.Contains( id );
            objstr.ApplyStatus();

            return true;
        }

        /// <summary>
        /// 数字描画モード（フォントに割り当てられた文字列で描画）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="num"></param>
        /// <param name="size"></param>
        /// <param name="color"></param>
        /// <param name="place"></param>
        /// <param name="direct"></param>
        /// <returns></returns>
        public bool SetProp_Number_S( int id, int num, int size, Color32 color, int place, bool direct )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            prop.type = PanelType.NUMBER_S;
            prop.number = num;
            prop.strcolor = color;
            prop.strsize = size;
            prop.numplace = place;
            prop.num_direct = direct;
            prop.line = 1;
            prop.line_h = 0;

            // 文字列オブジェクト生成は文字列パラメータセット時に行われる
            return true;
        }

        /// <summary>
        /// 数字描画モード（paneld1.ptdの指定法、数字テーブルの画像を使って描画）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="num"></param>
        /// <param name="name"></param>
        /// <param name="dim"></param>
        /// <param name="place"></param>
        /// <param name="direct"></param>
        /// <returns></returns>
        public bool SetProp_Number_O( int id, int num, string name, int dim, int place, bool direct )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            prop.type = PanelType.NUMBER_O;
            prop.number = num;
            prop.objname = name;
            prop.objdim = dim;
            prop.numplace = place;
            prop.num_direct = direct;
            prop.line = 1;
            prop.line_h = 0;

            // 画像オブジェクトを生成してプロパティに登録
            string objName = MakeChildObjectName( id );
            var iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
            if ( iimg == null )
            {
                objectManager.CreateObject( FeScriptObject.ObjectType.IMAGE, objName, 1 );
                iimg = objectManager.GetObject( objName, 0 ) as FeScriptObjectImage;
                if ( iimg == null ) return false;
                iimg.Initialize();
                prop.image = iimg;
                prop.boundingbox = GetChildBoundingBox( id );
                // The new child copies the image object found by name and dim, so SetCurrentID
                // below picks a cell from that object's image.
                FeScriptObjectImage fimg = objectManager.GetObject( name, dim ) as FeScriptObjectImage;
                iimg.Clone( fimg );
                iimg.SetParentObject( this );
                iimg.SetPlane( Plane );
            }

            // 描画内容の決定
            int n = prop.number;
            // numplace is a place value: num 4725 with place 10 gives 4725 % 100 = 25, then 25 /
            // 10 = 2, the tens digit; place 0 uses the whole number as the cell ID.
            if ( prop.numplace != 0 )
            {
                n = n % ( prop.numplace * 10 );
                n = n / prop.numplace;
            }
            // force reloads the cell even when the digit equals the current one.
            iimg.SetCurrentID( n, true );

            // Unlike SetProp_Image, the child is placed at the area's top-left corner, not its
            // centre.
            Vector3 pos = prop.boundingbox.position;
            iimg.Status.Position = pos + Status.Position;
            iimg.Priority = GetPriority( id );
            iimg.SetPriority();
            iimg.Status.IsDisplay = listDisp.Contains( id );
            iimg.ApplyStatus();

            return true;
        }

        /// <summary>
        /// 数字描画モード（FSのdraw2の指定法、指定した画像を使って描画）
        /// </summary>
        /// <param name="id"></param>
        /// <param name="num"></param>
        /// <param name="img"></param>
        /// <param name="place"></param>
        /// <param name="direct"></param>
        /// <returns></returns>
        public bool SetProp_Number_I( int id, int num, FeScriptObjectImage img, int place, bool direct )
        {
            PanelProp prop = SearchProp( id, true );
            if ( prop == null )
            {
                return false;
            }
            prop.type = PanelType.NUMBER_I;
            prop.number = num;
            // Only recorded; no child is created here.
            prop.image = img;
            prop.numplace = place;
            prop.num_direct = direct;
            prop.line = 1;
            prop.line_h = 0;
            return true;
        }

        /// <summary>
        /// 窓に表示する数字を変更
        /// </summary>
        public virtual bool SetPropNumber( int id, int num )
        {
            if ( !mapProp.ContainsKey( id ) )
            {
                return false;
            }

            var prop = mapProp[id];
            // Only the stored number changes; nothing is redrawn until the area's SetProp method
            // runs again.
            prop.number = num;
            return true;
        }

        //------------------------------------------------------------------

        protected PanelProp SearchProp( int id, bool add )
        {
            if ( mapProp == null )
            {
                return null;
            }

            // With add set, a missing ID gets a fresh NORMAL entry that the recursive call
            // returns; without it the result is null.
            if ( !mapProp.ContainsKey( id ) )
            {
                if ( add )
                {
                    var prop = new PanelProp();
                    prop.Initialize();
                    mapProp.Add( id, prop );
                    return SearchProp( id, false );
                }
                else
                {
                    return null;
                }
            }
            return mapProp[id];
        }

        /// <summary>
        /// 子オブジェクト用の名称を生成
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected string MakeChildObjectName( int id )
        {
            // Example: "win" and 5 give "win:5", so repeated SetProp calls for the same area find
            // the same child.
            return string.Format( "{0}:{1}", finalObjectName, id );
        }

        /// <summary>
        /// 窓に張り付いた画像群の影響範囲取得
        /// </summary>
        /// <returns></returns>
        protected Rect GetBoundingBox()
        {
            Rect r = new Rect();

            // Only areas holding an image object contribute; string areas are ignored.
            foreach ( var prop in mapProp.Values )
            {
                if ( prop.image != null )
                {
                    r.Union( prop.image.GetBoundingBox() );
                }
            }
            return r;
        }

        /// <summary>
        /// 窓に張り付いた個別の画像の影響範囲を返す
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        protected Rect GetChildBoundingBox( int id )
        {
            // 画像問い合わせのためのテンポラリオブジェクトを生成
            var temp = new CsGraphicAtrasTexture();
            // The temporary texture is read with the panel's imageAttribute, the same settings the
            // panel applies when it loads its own image.
            temp.SetStatusAttribute( imageAttribute );

            // csgを読み込みと同時に境界ボックスを問い合わせた後で破棄
            var img = scriptPlayer.GetImage( File );
            temp.ReadFile( img, File, id );
            var box = temp.GetBoundingBox();
            temp.Dispose();
            return box;
        }

        protected Vector2Int GetCanvasSize()
        {
	        // Width and height of the canvas of the panel's image file.
	        var info = scriptPlayer.GetImage( File ).GetCanvasInfo();
	        return new Vector2Int( info.Width, info.Height );
        }

        protected float GetPriority( int id )
        {
            return GetPriority( id, Priority );
        }

        protected float GetPriority( int id, float priority )
        {
            // Example: panel priority 100 and block offset 50 give 150.
            return priority + GetOrgPriority( id );
        }

        protected float GetOrgPriority( int id )
        {
            float iprio = 0;
            AtxImage img = scriptPlayer.GetImage( File );
            if ( img != null )
            {
                var bi = img.GetBlockInfo( File, id );
                if ( bi != null )
                {
                    // Blocks earlier in the layout get larger offsets: with 8 blocks, a block of
                    // priority 3 gives (8 - 3) * 10 = 50; a missing image or block gives 0.
                    iprio = ( img.layoutInfo.Block.Count - bi.priority ) * 10;
                }
            }
            return iprio;
        }
    }
}
