/*
 * Picks the texture to draw on one face of a block from the block's type, the face asked for and
 * the block's rotation. The face is first turned into a block-local face through the static
 * rotation table, so a turned block shows its textures turned with it. A large switch on block
 * type then returns either one texture for every face or a texture chosen by that local face. The
 * table is fixed once it is built, so calls share no changing state and need no order. An unknown
 * block type ends in an ArgumentException, and a rotation or face outside the table's bounds fails
 * at the array lookup.
 */
using WeldaVo.Guncraft.model;

/**
 * Collection of result indices that describe which textures to use for the given
 * block type and its orientation.
 */
static class BlockTextureMapper
{
    /// <summary>
    /// Four rows, one for each rotation value 0 to 3, each with six directions indexed by the
    /// integer value of the requested face. The entry gives the block-local face that lies where
    /// the requested face points. With the numbering written beside the pipe cases below (East 0,
    /// West 1, Up 2, Down 3, South 5) and North at 4, row 0 gives each face back unchanged. Up and
    /// Down sit at positions 2 and 3 in every row, so rotation only moves the four side faces. Row
    /// 1 sends East to South, row 2 sends East to West and row 3 sends East to North, a further
    /// quarter turn each time.
    /// </summary>
    private static readonly FaceDirection[][] rotationMapping = 
		new FaceDirection[][]
		{
			new FaceDirection[] { FaceDirection.XYZ_East, FaceDirection.XYZ_West, FaceDirection.XYZ_Up, FaceDirection.XYZ_Down, FaceDirection.XYZ_North, FaceDirection.XYZ_South },
			new FaceDirection[] { FaceDirection.XYZ_South, FaceDirection.XYZ_North, FaceDirection.XYZ_Up, FaceDirection.XYZ_Down, FaceDirection.XYZ_East, FaceDirection.XYZ_West },
			new FaceDirection[] { FaceDirection.XYZ_West, FaceDirection.XYZ_East, FaceDirection.XYZ_Up, FaceDirection.XYZ_Down, FaceDirection.XYZ_South, FaceDirection.XYZ_North },
			new FaceDirection[] { FaceDirection.XYZ_North, FaceDirection.XYZ_South, FaceDirection.XYZ_Up, FaceDirection.XYZ_Down, FaceDirection.XYZ_West, FaceDirection.XYZ_East },
	};

	/**
	 * Returns the appropriate texture index value given a face (side or top)
	 * a block type, and the block's rotation.
	 */
    internal static TextureId GetTextureIndex(BlockType type, FaceDirection face, byte rotation)
    {
		// XYZ_Out skips the table, so it needs no slot in a row and reaches the switches below
		// unchanged. Every other face is looked up. A rotation of 4 or more, or a face whose
		// integer value is outside 0 to 5, therefore throws IndexOutOfRangeException before any
		// block type is checked. For example, a Computer with rotation 1 asked for its East face
		// reads rotationMapping[1][0], which is South, and gets XYZ_Computer_Right. At rotation 0
		// the same face maps to East and shows XYZ_Computer_Back.
		var faceIndex = face == FaceDirection.XYZ_Out ? FaceDirection.XYZ_Out : rotationMapping[rotation][(int)face];

        // Each case either returns one texture whatever the face, or switches on the rotated
        // faceIndex. In those inner switches a face that is not listed, XYZ_Out included, reaches
        // the trailing return or the default label, so all unlisted faces share that texture.
        // Every path in a case has to end in a return, because C# does not let one non-empty case
        // fall through into the next.
        switch (type)
        {
                // Dirt and the other single-texture cases ignore both face and rotation, so
                // turning such a block never changes how it looks.
                case BlockType.XYZ_Dirt:
                return TextureId.Dirt;
    
                // Grass splits by local face: the four sides share Grass_Side, the bottom shows
                // Dirt, and Up together with XYZ_Out drops out of the inner switch to Grass_Top.
                // Every table row keeps Up and Down at positions 2 and 3, so under the numbering
                // given in the pipe cases, rotation never moves the grass top off the upper face.
                case BlockType.XYZ_Grass:
                switch (faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South: return TextureId.Grass_Side;
                    case FaceDirection.XYZ_Down: return TextureId.Dirt;
                }

                return TextureId.Grass_Top;
    
                // Lava, Leaves, Rock, Sand, Snow and Water each map to one texture of the same
                // name on every face, so their rotation byte is read only for the table lookup
                // above.
                case BlockType.XYZ_Lava:
                return TextureId.Lava;
    
                case BlockType.XYZ_Leaves:
                return TextureId.Leaves;
    
                case BlockType.XYZ_Rock:
                return TextureId.Rock;
    
                case BlockType.XYZ_Sand:
                return TextureId.Sand;
    
                case BlockType.XYZ_Snow:
                return TextureId.Snow;
    
                // The four sides show Tree, while Up, Down and XYZ_Out fall out of the inner
                // switch to TreeRings. Both ends of a trunk block therefore share the ring
                // texture, and a rotation only swaps identical side textures.
                case BlockType.XYZ_Tree:
                switch (faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                        return TextureId.Tree;
                }

                return TextureId.TreeRings;
    
                case BlockType.XYZ_Water:
                return TextureId.Water;

                case BlockType.XYZ_RedFlower:
                return TextureId.XYZ_RedFlower;

                // The block type named Up gets the Warning texture on every face; neither face nor
                // rotation changes this.
                case BlockType.Up:
                return TextureId.Warning;

                case BlockType.XYZ_LongGrass:
                return TextureId.XYZ_LongGrass;

                // From here to XYZ_LightCeiling, each type maps to the upper-case texture of the
                // same name, one texture for all faces.
                case BlockType.XYZ_Obsidian:
                return TextureId.XYZ_OBSIDIAN;

                case BlockType.XYZ_Metal:
                return TextureId.XYZ_METAL;

                case BlockType.XYZ_Gravel:
                return TextureId.XYZ_GRAVEL;

                case BlockType.XYZ_Stone:
                return TextureId.XYZ_STONE;

                case BlockType.XYZ_Brick:
                return TextureId.XYZ_BRICK;

                case BlockType.XYZ_MossyCobble:
                return TextureId.XYZ_MOSSYCOBBLE;

                case BlockType.XYZ_Window:
                return TextureId.XYZ_WINDOW;

                case BlockType.XYZ_Lantern:
                return TextureId.XYZ_LANTERN;

                case BlockType.XYZ_Concrete:
                return TextureId.XYZ_CONCRETE;

                case BlockType.XYZ_RedCarpet:
                return TextureId.XYZ_REDCARPET;

                case BlockType.XYZ_PurpleCarpet:
                return TextureId.XYZ_PURPLECARPET;

                case BlockType.XYZ_BlackCarpet:
                return TextureId.XYZ_BLACKCARPET;

                case BlockType.XYZ_HardwoodFloors:
                return TextureId.XYZ_HARDWOODFLOORS;

                case BlockType.XYZ_DarkConcrete:
                return TextureId.XYZ_DARKCONCRETE;

                case BlockType.XYZ_BlackWall:
                return TextureId.XYZ_BLACKWALL;

                case BlockType.XYZ_MarbleFloor:
                return TextureId.XYZ_MARBLEFLOOR;

                case BlockType.XYZ_CeramicTile:
                return TextureId.XYZ_CERAMICTILE;

                case BlockType.XYZ_BathroomFloor:
                return TextureId.XYZ_BATHROOMFLOOR;

                case BlockType.XYZ_DarkHardWoodFloors:
                return TextureId.XYZ_DARKHARDWOODFLOORS;

                case BlockType.XYZ_LightCeilingWLight:
                return TextureId.XYZ_LIGHTCEILINGWLIGHT;

                case BlockType.XYZ_LightCeiling:
                return TextureId.XYZ_LIGHTCEILING;

                //ns walls windows
                case BlockType.XYZ_nsWindowBL:
                // The ns window pieces are glazed on East and West and use the shared
                // XYZ_WindowFrame on North, South, Up and Down. For this piece, West shows the
                // piece's own XYZ_nsWindowBL. East reaches the trailing return and shows the
                // mirrored XYZ_nsWindowBR, so the glass reads the same from either side. XYZ_Out
                // is not listed either, so it also ends on that trailing return.
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_West:
                    return TextureId.XYZ_nsWindowBL;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowBR;

                // East is listed explicitly here and gets XYZ_nsWindowBL, the mirrored texture.
                // West and XYZ_Out fall through to the trailing return and get the piece's own
                // XYZ_nsWindowBR. So for both bottom corners, West shows the named piece and East
                // its mirror.
                case BlockType.XYZ_nsWindowBR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowBL;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowBR;

                // The top corners follow the same rule. East is listed and shows the other top
                // corner, XYZ_nsWindowTR. West and XYZ_Out fall through to the piece's own
                // XYZ_nsWindowTL.
                case BlockType.XYZ_nsWindowTL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowTR;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowTL;

                // East shows the top-left texture and West the piece's own top-right one, which
                // keeps the pair consistent with the XYZ_nsWindowTL case above.
                case BlockType.XYZ_nsWindowTR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowTL;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowTR;

                // The left and right edge pieces swap with each other on East the same way the
                // corner pieces do. The frame texture covers North, South, Up and Down.
                case BlockType.XYZ_nsWindowL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowR;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowL;

                case BlockType.XYZ_nsWindowR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowL;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowR;

                // The top piece is the same when mirrored, so only the frame faces are listed.
                // East, West and XYZ_Out all show the one glazed texture. XYZ_nsWindowB,
                // XYZ_nsWindowMiddle, XYZ_nsWindowHorizTB and the three Vert pieces below share
                // this shape.
                case BlockType.XYZ_nsWindowT:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowT;

                case BlockType.XYZ_nsWindowB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowB;

                case BlockType.XYZ_nsWindowMiddle:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowMiddle;

                // The horizontal-run end pieces follow the edge rule: East shows the other end,
                // XYZ_nsWindowHorizR, and West and XYZ_Out show the piece's own texture.
                case BlockType.XYZ_nsWindowHorizL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowHorizR;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizL;

                // East shows XYZ_nsWindowHorizL, so a HorizL and HorizR pair seen from the East
                // side still reads as a left and right end.
                case BlockType.XYZ_nsWindowHorizR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_nsWindowHorizL;
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizR;

                // The horizontal middle run is the same from both glazed sides, so only the four
                // frame faces are listed.
                case BlockType.XYZ_nsWindowHorizTB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizTB;

                case BlockType.XYZ_nsWindowVertB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertB;

                case BlockType.XYZ_nsWindowVertT:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertT;

                case BlockType.XYZ_nsWindowVertLR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertLR;

                //ew walls windows
                case BlockType.XYZ_ewWindowBL:
                // The ew pieces put the frame on East, West, Up and Down and the glass on North
                // and South, and they draw with the ns textures rather than textures of their own.
                // South is listed with the mirrored texture, while North and XYZ_Out fall through
                // to the piece's own ns texture. For example, XYZ_ewWindowBL shows XYZ_nsWindowBR
                // to the south and XYZ_nsWindowBL to the north.
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowBR;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowBL;

                // South gets the mirrored XYZ_nsWindowBL and North gets XYZ_nsWindowBR. This keeps
                // the ew bottom corners in step with the ew bottom-left case.
                case BlockType.XYZ_ewWindowBR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowBL;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowBR;

                // The ew top corners map South to the other top-corner texture, and North and
                // XYZ_Out to the one matching the type name, again with ns textures.
                case BlockType.XYZ_ewWindowTL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowTR;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowTL;

                case BlockType.XYZ_ewWindowTR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowTL;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowTR;

                // The ew edge pieces swap left and right on South only; the four faces across the
                // glass use XYZ_WindowFrame.
                case BlockType.XYZ_ewWindowL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowR;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowL;

                case BlockType.XYZ_ewWindowR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowL;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowR;

                // The symmetric ew pieces list only the frame faces, so North, South and XYZ_Out
                // share one ns texture. The cases for XYZ_ewWindowB through XYZ_ewWindowVertLR
                // repeat this with their own texture.
                case BlockType.XYZ_ewWindowT:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowT;

                case BlockType.XYZ_ewWindowB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowB;

                case BlockType.XYZ_ewWindowMiddle:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowMiddle;

                // On South this end piece shows the opposite end, XYZ_nsWindowHorizR, as the ew
                // edge and corner cases do.
                case BlockType.XYZ_ewWindowHorizL:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowHorizR;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizL;

                case BlockType.XYZ_ewWindowHorizR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_nsWindowHorizL;
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizR;

                case BlockType.XYZ_ewWindowHorizTB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowHorizTB;

                case BlockType.XYZ_ewWindowVertB:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertB;

                case BlockType.XYZ_ewWindowVertT:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertT;

                case BlockType.XYZ_ewWindowVertLR:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_WindowFrame;
                }
                return TextureId.XYZ_nsWindowVertLR;

                // Asphalt, Sidewalk, carpets and the plain wall colours down to XYZ_RedWall each
                // use a single texture on every face.
                case BlockType.XYZ_Asphalt:
                return TextureId.XYZ_Asphalt;

                case BlockType.XYZ_Sidewalk:
                return TextureId.XYZ_Sidewalk;
                
                case BlockType.XYZ_GreyCarpet:
                return TextureId.XYZ_GreyCarpet;

                case BlockType.XYZ_GreyWall:
                return TextureId.XYZ_GreyWall;

                case BlockType.XYZ_RedWall:
                return TextureId.XYZ_RedWall;

                // Stairs show XYZ_Stairs_NS on all four sides. Up, Down and XYZ_Out reach the
                // default label and show XYZ_Stairs_EW.
                case BlockType.XYZ_Stairs:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Stairs_NS;
                    default:
                    return TextureId.XYZ_Stairs_EW;
                }

                case BlockType.XYZ_LightCeiling2:
                return TextureId.XYZ_LightCeiling2;

                case BlockType.XYZ_TanWall:
                return TextureId.XYZ_TanWall;

                case BlockType.XYZ_BlueWall:
                return TextureId.XYZ_BlueWall;

                case BlockType.XYZ_MahoganyWall:
                return TextureId.XYZ_MahoganyWall;

                // Desk uses the same side and top split as the stairs: XYZ_Desk_NS on the sides
                // and XYZ_Desk_EW on the rest.
                case BlockType.XYZ_Desk:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Desk_NS;
                    default:
                    return TextureId.XYZ_Desk_EW;
                }

                // The striped road blocks keep plain XYZ_Asphalt on their sides and show their
                // striped texture only on Up, Down and XYZ_Out. The table keeps Up and Down at
                // positions 2 and 3 in every row, so rotation does not pick between stripes.
                // Instead, the V and H types each return their own striped texture.
                case BlockType.XYZ_AsphaltV:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Asphalt;
                    default:
                    return TextureId.XYZ_AsphaltV_EW;
                }
                case BlockType.XYZ_AsphaltH:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Asphalt;
                    default:
                    return TextureId.XYZ_AsphaltH_EW;
                }

                // The metal and skyscraper blocks each use one texture on all faces.
                case BlockType.XYZ_RedMetal:
                return TextureId.XYZ_RedMetal;

                case BlockType.XYZ_GreyMetal:
                return TextureId.XYZ_GreyMetal;

                case BlockType.XYZ_SkyscraperLight:
                return TextureId.XYZ_SkyscraperLight;

                case BlockType.XYZ_SkyscraperDark:
                return TextureId.XYZ_SkyscraperDark;
                
                // Each local side of the Computer gets its own texture: North Left, South Right
                // and East Back. West and XYZ_Out fall to the default Front, and Up and Down share
                // one top texture. The rotation lookup decides which of these a requested face
                // hits. For example, rotation 2 sends a requested West to East, so that face shows
                // the back.
                case BlockType.XYZ_Computer:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    return TextureId.XYZ_Computer_Left;
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Computer_Right;
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_Computer_Back;
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_Computer_Top;
                    default:
                    return TextureId.XYZ_Computer_Front;
                }
                
                // The keyboard uses the same layout as Computer, except that West shows the desk
                // texture XYZ_Desk_EW. The default label gives Up, Down and XYZ_Out the
                // XYZ_Keyboard_Top texture, so the top and bottom look alike.
                case BlockType.XYZ_KeyboardMouse:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_North:
                    return TextureId.XYZ_Keyboard_Left;
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_Keyboard_Right;
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_Keyboard_Back;
                    case FaceDirection.XYZ_West:
                    return TextureId.XYZ_Desk_EW;
                    default:
                    return TextureId.XYZ_Keyboard_Top;
                }

                // The door and the wall colours below use one texture per type. The question-mark
                // types use the shorter XYZ_Question texture names.
                case BlockType.XYZ_Door:
                return TextureId.XYZ_Door;

                case BlockType.XYZ_YellowWall:
                return TextureId.XYZ_YellowWall;

                case BlockType.XYZ_PurpleWall:
                return TextureId.XYZ_PurpleWall;

                case BlockType.XYZ_GreenWall:
                return TextureId.XYZ_GreenWall;

                case BlockType.XYZ_QuestionMark:
                return TextureId.XYZ_Question;

                case BlockType.XYZ_QuestionMark2:
                return TextureId.XYZ_Question2;

                case BlockType.XYZ_Torch:
                return TextureId.XYZ_Torch;

                // Up and Down show the plain XYZ_BRclear; every side and XYZ_Out show the sign
                // texture, so the sign can be seen from all four directions.
                case BlockType.XYZ_BRmen:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BRclear;
                    default:
                    return TextureId.XYZ_BRmen;
                }

                case BlockType.XYZ_BRdiv:
                return TextureId.XYZ_BRdiv;

                // Laid out like XYZ_BRmen: a clear top and bottom, and the sign on every side.
                case BlockType.XYZ_BRwomen:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BRclear;
                    default:
                    return TextureId.XYZ_BRwomen;
                }

                case BlockType.XYZ_BRclear:
                return TextureId.XYZ_BRclear;

                case BlockType.XYZ_CubicleMF:
                return TextureId.XYZ_CubicleMF;

                // The BS pieces show their own texture only on West and XYZ_Out, and every other
                // face shows XYZ_BSside. Rotation chooses which requested face carries the front.
                // For example, rotation 1 maps a requested South to West through
                // rotationMapping[1][5], so that face shows XYZ_BSleft.
                case BlockType.XYZ_BSleft:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BSside;
                    default:
                    return TextureId.XYZ_BSleft;
                }

                // Same as XYZ_BSleft with the XYZ_BSmid1 texture on West; XYZ_BSmid2 and
                // XYZ_BSright below repeat the pattern.
                case BlockType.XYZ_BSmid1:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BSside;
                    default:
                    return TextureId.XYZ_BSmid1;
                }

                case BlockType.XYZ_BSmid2:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BSside;
                    default:
                    return TextureId.XYZ_BSmid2;
                }

                case BlockType.XYZ_BSright:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_BSside;
                    default:
                    return TextureId.XYZ_BSright;
                }

                case BlockType.XYZ_QuestionMark3:
                return TextureId.XYZ_Question3;

                // XYZ_BRstall2 and, further down, XYZ_PoolTable return the XYZ_BRstall texture, so
                // in this mapping they look the same as XYZ_BRstall.
                case BlockType.XYZ_BRstall:
                return TextureId.XYZ_BRstall;
                case BlockType.XYZ_BRstall2:
                return TextureId.XYZ_BRstall;

                // All five of these cubicle types draw with XYZ_CubicleMF on every face, the same
                // as XYZ_CubicleMF itself.
                case BlockType.XYZ_CubicleDF:
                return TextureId.XYZ_CubicleMF;
                case BlockType.XYZ_CubicleDB:
                return TextureId.XYZ_CubicleMF;
                case BlockType.XYZ_CubicleMS:
                return TextureId.XYZ_CubicleMF;
                case BlockType.XYZ_CubicleL:
                return TextureId.XYZ_CubicleMF;
                case BlockType.XYZ_CubicleR:
                return TextureId.XYZ_CubicleMF;
                case BlockType.XYZ_PoolTable:
                return TextureId.XYZ_BRstall;

                // Each couch reuses the carpet texture of its colour: red, grey, purple and black.
                case BlockType.XYZ_RedCouch:
                return TextureId.XYZ_REDCARPET;

                case BlockType.XYZ_GreyCouch:
                return TextureId.XYZ_GreyCarpet;

                case BlockType.XYZ_PurpleCouch:
                return TextureId.XYZ_PURPLECARPET;

                case BlockType.XYZ_BlackCouch:
                return TextureId.XYZ_BLACKCARPET;

                // Both spawn cases compare the raw face argument rather than faceIndex. The flag
                // texture appears when Up is requested, and every other requested face, XYZ_Out
                // included, shows the plain spawn texture.
                case BlockType.XYZ_RedSpawn:
                return face == FaceDirection.XYZ_Up ? TextureId.XYZ_RedSpawnFlag : TextureId.XYZ_RedSpawn;
                case BlockType.XYZ_BlueSpawn:
                return face == FaceDirection.XYZ_Up ? TextureId.XYZ_BlueSpawnFlag : TextureId.XYZ_BlueSpawn;
                case BlockType.XYZ_OrangeRock:
                return TextureId.XYZ_OrangeRock;
                // The ore, steel, wood, black and sandy blocks map one to one onto a single
                // texture each.
                case BlockType.Ore:
                return TextureId.XYZ_Ore;
                case BlockType.XYZ_Steel:
                return TextureId.XYZ_Steel;
                case BlockType.XYZ_DirtWRock:
                return TextureId.XYZ_DirtWRock;
                case BlockType.Oak:
                return TextureId.XYZ_Oak;
                case BlockType.XYZ_Redwood:
                return TextureId.XYZ_Redwood;
                case BlockType.XYZ_Balsawood:
                return TextureId.XYZ_Balsawood;
                case BlockType.XYZ_Black:
                return TextureId.XYZ_Black;

                case BlockType.XYZ_SandyBrick:
                return TextureId.XYZ_SandyBrick;
                case BlockType.XYZ_SandyBlock:
                return TextureId.XYZ_SandyBlock;
                case BlockType.XYZ_SandyTile:
                return TextureId.XYZ_SandyTile;
    
                // XYZ_GSClear is the plain texture that the shelf items below use on their
                // non-front faces.
                case BlockType.XYZ_GSClear:
                return TextureId.XYZ_GSClear;
                // The shelf items follow the BS rule. Only West and XYZ_Out show the item, and
                // East, North, South, Up and Down show XYZ_GSClear. Every item from XYZ_GSGames to
                // XYZ_GSBoxes repeats this with its own front texture.
                case BlockType.XYZ_GSGames:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSGames;
                }
                case BlockType.GSBluRay:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSBluRay;
                }
                case BlockType.XYZ_GSCans:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSCans;
                }
                case BlockType.XYZ_GSSodaCans:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSSodaCans;
                }
                case BlockType.XYZ_GSSodaBottle:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSSodaBottle;
                }
                case BlockType.XYZ_GSMeatVeggies:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSMeatVeggies;
                }
                case BlockType.XYZ_GSLaundryDetergent:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSLaundryDetergent;
                }
                case BlockType.XYZ_GSShirt:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSShirt;
                }
                case BlockType.XYZ_GSShirt2:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSShirt2;
                }
                case BlockType.XYZ_GSBread:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSBread;
                }
                case BlockType.XYZ_GSBoxes:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_GSClear;
                    default:
                    return TextureId.XYZ_GSBoxes;
                }

                // Laid out like Grass: XYZ_SnowBlockSide on the four sides and Dirt below. The
                // default label gives Up and XYZ_Out the XYZ_SnowBlock top.
                case BlockType.XYZ_SnowBlock:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_SnowBlockSide;
                    case FaceDirection.XYZ_Down:
                    return TextureId.Dirt;
                    default:
                    return TextureId.XYZ_SnowBlock;
                }
                case BlockType.XYZ_Cobble:
                return TextureId.XYZ_Cobble;
                // Smoke, stone, green screen and flags each use one texture. XYZ_DeprecatedOne
                // draws as XYZ_Question, like XYZ_QuestionMark.
                case BlockType.XYZ_Smoke:
                return TextureId.XYZ_Smoke;
                case BlockType.XYZ_DecorativeStone:
                return TextureId.XYZ_DecorativeStone;
                case BlockType.XYZ_GreenScreen:
                return TextureId.XYZ_GreenScreen;
                case BlockType.XYZ_RedFlag:
                return TextureId.XYZ_RedFlag;
                case BlockType.XYZ_BlueFlag:
                return TextureId.XYZ_BlueFlag;
                case BlockType.XYZ_DeprecatedOne:
                return TextureId.XYZ_Question;
                case BlockType.XYZ_RedFlagCapture:
                return TextureId.XYZ_RedFlagCapture;
                case BlockType.XYZ_BlueFlagCapture:
                return TextureId.XYZ_BlueFlagCapture;
                case BlockType.XYZ_FlagPlatform:
                return TextureId.XYZ_FlagPlatform;

                // The TB floor pattern pieces are single-texture blocks. The large corner exists
                // as four separate types, One to Four, each with its own texture, rather than one
                // type turned by rotation. The TW set further down follows the same plan.
                case BlockType.XYZ_TBbigcornerOne:
                return TextureId.XYZ_TBbigcornerOne;
                case BlockType.XYZ_TBbigline:
                return TextureId.XYZ_TBbigline;
                case BlockType.XYZ_TBbrokenpath:
                return TextureId.XYZ_TBbrokenpath;
                case BlockType.XYZ_TBcube:
                return TextureId.XYZ_TBcube;
                case BlockType.XYZ_TBcubeline:
                return TextureId.XYZ_TBcubeline;
                case BlockType.XYZ_TBdashes:
                return TextureId.XYZ_TBdashes;
                case BlockType.XYZ_TBline:
                return TextureId.XYZ_TBline;
                case BlockType.XYZ_TBoutline:
                return TextureId.XYZ_TBoutline;
                case BlockType.XYZ_TBpath:
                return TextureId.XYZ_TBpath;
                case BlockType.XYZ_TBsquares:
                return TextureId.XYZ_TBsquares;
                case BlockType.XYZ_TBwindow:
                return TextureId.XYZ_TBwindow;
                case BlockType.XYZ_TBbase:
                return TextureId.XYZ_TBbase;
                // XYZ_DeprecatedTwo draws with XYZ_Question, the same as XYZ_DeprecatedOne.
                case BlockType.XYZ_DeprecatedTwo:
                return TextureId.XYZ_Question;
                case BlockType.XYZ_TBtsection:
                return TextureId.XYZ_TBtsection;
                case BlockType.XYZ_TBquad:
                return TextureId.XYZ_TBquad;
                // All six bike-trail types share one switch, so which of them is stored makes no
                // difference to the texture. Each shows XYZ_TBbiketrailV on the four sides and
                // XYZ_TBbiketrailH on Up, Down and XYZ_Out.
                case BlockType.XYZ_TBbiketrailH:
                case BlockType.XYZ_TBbiketrailV:
                case BlockType.XYZ_TBbiketrailL:
                case BlockType.XYZ_TBbiketrailLV:
                case BlockType.XYZ_TBbiketrailR:
                case BlockType.XYZ_TBbiketrailRV:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_West:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_TBbiketrailV;
                    default:
                    return TextureId.XYZ_TBbiketrailH;
                }
                case BlockType.XYZ_TBlight:
                return TextureId.XYZ_TBlight;
                case BlockType.XYZ_MonsterSpawn:
                return TextureId.XYZ_MonsterSpawn;
                
                // The carpet, wall, trebuchet, team block and spleef types below each use one
                // texture on every face.
                case BlockType.XYZ_OrangeCarpet:
                return TextureId.XYZ_OrangeCarpet;
                case BlockType.XYZ_GreenCarpet:
                return TextureId.XYZ_GreenCarpet;
                case BlockType.XYZ_OrangeWall:
                return TextureId.XYZ_OrangeWall;

                case BlockType.XYZ_RedTrebuchet:
                return TextureId.XYZ_RedTrebuchet;
                case BlockType.XYZ_BlueTrebuchet:
                return TextureId.XYZ_BlueTrebuchet;

                case BlockType.XYZ_RedTeamBlock:
                return TextureId.XYZ_RedTeamBlock;
                case BlockType.XYZ_BlueTeamBlock:
                return TextureId.XYZ_BlueTeamBlock;

                case BlockType.XYZ_Spleef:
                return TextureId.XYZ_Spleef;
                
                // XYZ_SolidColorGC draws with XYZ_SolidColor, the same texture that XYZ_Checkpoint
                // uses on four of its faces.
                case BlockType.XYZ_SolidColorGC:
                return TextureId.XYZ_SolidColor;
                case BlockType.XYZ_GunHandle:
                return TextureId.XYZ_GunHandle;
                case BlockType.XYZ_MuzzleFlash:
                return TextureId.XYZ_MuzzleFlash;
                // East, Down, North and South show XYZ_SolidColor. West, Up and XYZ_Out fall to
                // the default XYZ_Checkpoint, so the marker shows on the top and on one side, the
                // side that rotation selects.
                case BlockType.XYZ_Checkpoint:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_East:
                    case FaceDirection.XYZ_Down:
                    case FaceDirection.XYZ_North:
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_SolidColor;
                    default:
                    return TextureId.XYZ_Checkpoint;
                }
                case BlockType.XYZ_RacePowerUp:
                return TextureId.XYZ_RacePowerUp;
                case BlockType.XYZ_RaceWall:
                return TextureId.XYZ_RaceWall;
                case BlockType.XYZ_CheckeredFlag:
                return TextureId.XYZ_CheckeredFlag;
                // The three trampoline types give the centre, edge and corner pieces separate
                // textures instead of turning one texture by rotation.
                case BlockType.XYZ_Trampoline:
                return TextureId.XYZ_Trampoline;
                case BlockType.XYZ_TrampolineSide:
                return TextureId.XYZ_TrampolineSide;
                case BlockType.XYZ_TrampolineCorner:
                return TextureId.XYZ_TrampolineCorner;

                // For the cat, South is Left, East is Back and West is Right, with XYZ_Black on Up
                // and Down. North and XYZ_Out take the default XYZ_CatFace. Unlike Computer, which
                // puts Left on North and Front on West, the face here is on North.
                case BlockType.Cat:
                switch(faceIndex)
                {
                    case FaceDirection.XYZ_South:
                    return TextureId.XYZ_CatLeft;
                    case FaceDirection.XYZ_East:
                    return TextureId.XYZ_CatBack;
                    case FaceDirection.XYZ_West:
                    return TextureId.XYZ_CatRight;
                    case FaceDirection.XYZ_Up:
                    case FaceDirection.XYZ_Down:
                    return TextureId.XYZ_Black;
                    default:
                    return TextureId.XYZ_CatFace;
                }
                case BlockType.XYZ_TBbigcornerTwo:
                return TextureId.XYZ_TBbigcornerTwo;
                case BlockType.XYZ_TBbigcornerThree:
                return TextureId.XYZ_TBbigcornerThree;
                case BlockType.XYZ_TBbigcornerFour:
                return TextureId.XYZ_TBbigcornerFour;

                // The TW pieces match the TB set one for one, each with a single texture of the
                // same name.
                case BlockType.XYZ_TWbase:
                return TextureId.XYZ_TWbase;
                case BlockType.XYZ_TWoutline:
                return TextureId.XYZ_TWoutline;
                case BlockType.XYZ_TWlight:
                return TextureId.XYZ_TWlight;
                case BlockType.XYZ_TWtsection:
                return TextureId.XYZ_TWtsection;
                case BlockType.XYZ_TWbigcornerOne:
                return TextureId.XYZ_TWbigcornerOne;
                case BlockType.XYZ_TWbigcornerTwo:
                return TextureId.XYZ_TWbigcornerTwo;
                case BlockType.XYZ_TWbigcornerThree:
                return TextureId.XYZ_TWbigcornerThree;
                case BlockType.XYZ_TWbigcornerFour:
                return TextureId.XYZ_TWbigcornerFour;
                case BlockType.XYZ_TWbigline:
                return TextureId.XYZ_TWbigline;
                case BlockType.XYZ_TWline:
                return TextureId.XYZ_TWline;
                case BlockType.XYZ_TWcubeline:
                return TextureId.XYZ_TWcubeline;
                case BlockType.XYZ_TWquad:
                return TextureId.XYZ_TWquad;
                case BlockType.XYZ_TWbrokenpath:
                return TextureId.XYZ_TWbrokenpath;
                case BlockType.XYZ_TWsquares:
                return TextureId.XYZ_TWsquares;
                case BlockType.XYZ_TWpath:
                return TextureId.XYZ_TWpath;
                case BlockType.XYZ_TWcube:
                return TextureId.XYZ_TWcube;
                case BlockType.XYZ_TWdashes:
                return TextureId.XYZ_TWdashes;

                // XYZ_LitNone reuses the window frame texture on every face, and XYZ_White uses
                // SolidWhite.
                case BlockType.XYZ_LitNone:
                return TextureId.XYZ_WindowFrame;
                case BlockType.XYZ_White:
                return TextureId.SolidWhite;

 
//steam punk


case BlockType.XYZ_VerticalPipes:
// Vertical pipes show the pipe-end texture XYZ_SPVerticalPipeTop on Up and Down. Every side and
// XYZ_Out show the run texture XYZ_SPVertialPipes. East and West are listed but give the same
// result as the default.
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPVerticalPipeTop;
default: //south and north
    return TextureId.XYZ_SPVertialPipes;
}

// The horizontal pipe has its ends, XYZ_SPVerticalPipeTop, on East and West, and Up and Down reuse
// the vertical run texture. North, South and XYZ_Out show XYZ_SPHorizontalPipes. Turning the block
// by one quarter through the rotation table moves the ends onto North and South.
case BlockType.XYZ_HorizontalPipes:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPVertialPipes;
default: //south and north
    return TextureId.XYZ_SPHorizontalPipes;
}

// Pipe ends sit on East and Down, with run textures on West and Up. The two faces across the bend
// get corner textures: South shows XYZ_SPCornerPipeTwo, and North with XYZ_Out shows the default
// XYZ_SPCornerPipeOne. Seen from the opposite side the bend is mirrored, which is why South uses
// the other corner texture.
case BlockType.XYZ_CornerPipeOne:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_SPCornerPipeTwo;
default:
    return TextureId.XYZ_SPCornerPipeOne;
}

// Up and Down show XYZ_SPLargePipeSide and all other faces show XYZ_SPLargePipe. XYZ_LargePipeSide
// below swaps these two and adds XYZ_SPLargePipeEnd on North, South and XYZ_Out.
case BlockType.XYZ_LargePipe:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPLargePipe;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPLargePipe;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPLargePipeSide;
default: //south and north
    return TextureId.XYZ_SPLargePipe;
}
// The steam walls, window, gears, crate, lantern and blue metal each map to one XYZ_SP texture on
// every face.
case BlockType.XYZ_SteamWallBlue:
return TextureId.XYZ_SPSteamWallBlue;

case BlockType.XYZ_SteamWallBrown:
return TextureId.XYZ_SPSteamWallBrown;

// Clock, Levers and Furnace share one layout: their own texture on all four sides and XYZ_Out, and
// XYZ_SPLargePipeSide on Up and Down.
case BlockType.XYZ_Clock:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPClock;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPClock;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPLargePipeSide;
default: //south and north
    return TextureId.XYZ_SPClock;
}

case BlockType.XYZ_Levers:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPLevers;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPLevers;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPLargePipeSide;
default: //south and north
    return TextureId.XYZ_SPLevers;
}

case BlockType.XYZ_Furnace:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPFurnace;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPFurnace;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPLargePipeSide;
default: //south and north
    return TextureId.XYZ_SPFurnace;
}

case BlockType.XYZ_SteamWindow:
return TextureId.XYZ_SPWindow;

// The mirror of XYZ_CornerPipeOne: the ends move to West and Down, and the two corner textures
// swap between South and North.
case BlockType.XYZ_CornerPipeTwo:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_SPCornerPipeOne;
default:
    return TextureId.XYZ_SPCornerPipeTwo;
}

// Ends on West and Up, with run textures on East and Down, so this bend opens upward. South shows
// XYZ_SPCornerTop, and North with XYZ_Out shows XYZ_SPCornerPipeThree.
case BlockType.XYZ_CornerPipeThree:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPVertialPipes;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_SPCornerTop;
default:
    return TextureId.XYZ_SPCornerPipeThree;
}

case BlockType.XYZ_SmallGears:
return TextureId.XYZ_SPSmallGear;

case BlockType.XYZ_LargeGear:
return TextureId.XYZ_SPLargeGear;

case BlockType.XYZ_SolidWindow:
return TextureId.XYZ_SPSolidWindow;

// This block has no texture of its own and reuses the pipe set. It has horizontal runs on East and
// South and a pipe end on West, and North with XYZ_Out also gets a pipe end through the default.
// XYZ_SPCornerPipeOne covers both Up and Down.
case BlockType.XYZ_CornerTop:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPHorizontalPipes;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPVerticalPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPCornerPipeOne;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPCornerPipeOne;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_SPHorizontalPipes;
default:
    return TextureId.XYZ_SPVerticalPipeTop;
}

// The side-on large pipe shows XYZ_SPLargePipeSide on East and West and XYZ_SPLargePipe on Up and
// Down. North, South and XYZ_Out show the end texture XYZ_SPLargePipeEnd.
case BlockType.XYZ_LargePipeSide:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_SPLargePipeSide;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_SPLargePipe;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_SPLargePipe;
default: //south and north
    return TextureId.XYZ_SPLargePipeEnd;
}

case BlockType.XYZ_Crate:
return TextureId.XYZ_SPCrate;

case BlockType.XYZ_SteamLantern:
return TextureId.XYZ_SPLantern;

case BlockType.XYZ_BlueMetal:
return TextureId.XYZ_SPBlueMetal;




//space
case BlockType.XYZ_SpacePanel1:
// Each of the space blocks maps to the texture of the same name on every face, so rotation has no
// effect on them.
return TextureId.XYZ_SpacePanel1;

case BlockType.XYZ_SpacePanel1Blue:
return TextureId.XYZ_SpacePanel1Blue;

case BlockType.XYZ_SpacePanel1Red:
return TextureId.XYZ_SpacePanel1Red;

case BlockType.XYZ_SpaceFloor:
return TextureId.XYZ_SpaceFloor;

case BlockType.XYZ_SpaceFloorBlue:
return TextureId.XYZ_SpaceFloorBlue;

case BlockType.XYZ_SpaceFloorRed:
return TextureId.XYZ_SpaceFloorRed;

case BlockType.XYZ_SpaceScreenBlue:
return TextureId.XYZ_SpaceScreenBlue;

case BlockType.XYZ_SpaceScreenRed:
return TextureId.XYZ_SpaceScreenRed;

case BlockType.XYZ_SpaceDoorUP:
return TextureId.XYZ_SpaceDoorUP;

case BlockType.XYZ_SpacePanelUp:
return TextureId.XYZ_SpacePanelUp;

case BlockType.XYZ_SpacePanelUpBlue:
return TextureId.XYZ_SpacePanelUpBlue;

case BlockType.XYZ_SpacePanelUpRed:
return TextureId.XYZ_SpacePanelUpRed;

case BlockType.XYZ_SpaceLever:
return TextureId.XYZ_SpaceLever;

case BlockType.XYZ_SpaceWindow:
return TextureId.XYZ_SpaceWindow;

case BlockType.XYZ_SpaceLightBlue:
return TextureId.XYZ_SpaceLightBlue;

case BlockType.XYZ_SpaceLightRed:
return TextureId.XYZ_SpaceLightRed;

case BlockType.XYZ_SpaceDoorDown:
return TextureId.XYZ_SpaceDoorDown;

// The grey pipes repeat the steam-punk pipe layouts with grey textures. This case matches
// XYZ_VerticalPipes, with XYZ_GreyPipeTop on Up and Down and the vertical run everywhere else.
case BlockType.XYZ_GreyPipeVertial:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_GreyPipeTop;
default: //south and north
    return TextureId.XYZ_GreyPipeVertial;
}

// Matches XYZ_HorizontalPipes: ends on East and West, the vertical run texture on Up and Down, and
// XYZ_GreyPipeHorizontal on North, South and XYZ_Out.
case BlockType.XYZ_GreyPipeHorizontal:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_GreyPipeVertial;
default: //south and north
    return TextureId.XYZ_GreyPipeHorizontal;
}

// Matches the XYZ_CornerPipeOne layout: ends on East and Down, and XYZ_GreyNoTopCorner on South in
// place of the mirrored corner.
case BlockType.XYZ_GreyCornerPipeDown:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_GreyNoTopCorner;
default:
    return TextureId.XYZ_GreyCornerPipeDown;
}

// Matches the XYZ_CornerPipeThree layout: ends on West and Up, and XYZ_GreyNoBottomCorner on
// South.
case BlockType.XYZ_GreyCornerPipeUp:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_GreyPipeVertial;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_GreyNoBottomCorner;
default:
    return TextureId.XYZ_GreyCornerPipeUp;
}

// Matches XYZ_CornerTop: horizontal runs on East and South, pipe ends on West, North and XYZ_Out,
// and the XYZ_GreyCornerPipeDown texture on Up and Down.
case BlockType.XYZ_GreyCornerPipeTop:
switch(faceIndex)
{
case FaceDirection.XYZ_East: //0
    return TextureId.XYZ_GreyPipeHorizontal;
case FaceDirection.XYZ_West: //1
    return TextureId.XYZ_GreyPipeTop;
case FaceDirection.XYZ_Up: //2
    return TextureId.XYZ_GreyCornerPipeDown;
case FaceDirection.XYZ_Down: //3
    return TextureId.XYZ_GreyCornerPipeDown;
case FaceDirection.XYZ_South: //5
    return TextureId.XYZ_GreyPipeHorizontal;
default:
    return TextureId.XYZ_GreyPipeTop;
}




// Any block type without a case reaches this label and throws an ArgumentException, with the
// message taken from ResourceStrings.ResolveString. This includes an integer cast to BlockType
// that names no member. Callers get no fallback texture.
default:
    throw new System.ArgumentException(ResourceStrings.ResolveString(474072814));
        }
    }
};
