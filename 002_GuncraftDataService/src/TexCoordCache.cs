/*
 * Precomputes, in the static constructor, texture coordinates for every face of blocks 0 to 254 in
 * a 16×16 texture atlas, with one table for each of four rotations. Each entry is keyed by
 * blockIndex × 6 + face and holds six coordinates, enough for two triangles. Rotation changes only
 * the Top and Bottom faces; the side faces use rotation 0 in every table. GetTexCoords is a plain
 * lookup, so a rotation outside 0 to 3 or a block above 254 throws.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

static class TexCoordCache {

    static TexCoordCache() {
        BuildCaches();
    }

    /// <summary>
    /// The keys assume FaceDirection has Back = 0, Front = 1, Top = 2, Bottom = 3, Left = 4 and
    /// Right = 5, since GetTexCoords adds (int)side while BuildCaches uses these literal offsets.
    /// </summary>
    internal static Dictionary<int, Vector2[]>[] Caches;

    // FUNCTION : __GET_UV_FOR_FACE
    internal static Vector2[] GetTexCoords(int blockIndex, FaceDirection side, int rot) {
        return Caches[rot][(blockIndex * 6) + (int)side];
    }

    // FUNCTION : _CREATE_UV_DICT
    static void BuildCaches() {
        Caches = new Dictionary<int, Vector2[]>[4];
        for (int i = 0; i < 4; i++) {
            Caches[i] = new Dictionary<int, Vector2[]>();
            // Fills 255 blocks, indices 0 to 254.
            for (int j = 0; j < 255; j++) {
                Caches[i].Add((j * 6) + 0, CreateFaceTexCoords(j, FaceDirection.Back, 0));
                Caches[i].Add((j * 6) + 1, CreateFaceTexCoords(j, FaceDirection.Front, 0));
                Caches[i].Add((j * 6) + 4, CreateFaceTexCoords(j, FaceDirection.Left, 0));
                Caches[i].Add((j * 6) + 5, CreateFaceTexCoords(j, FaceDirection.Right, 0));
                Caches[i].Add((j * 6) + 2, CreateFaceTexCoords(j, FaceDirection.Top, i));
                Caches[i].Add((j * 6) + 3, CreateFaceTexCoords(j, FaceDirection.Bottom, i));
            }
        }
    }

    // FUNCTION : __CREATE_UV_MAP_FOR_FACES
    static Vector2[] CreateFaceTexCoords(int blockIndex, FaceDirection face, int rot) {
        Vector2[] vectors, altVectors;

        // The atlas has 16 cells to a row, each 0.0625 wide; block 18 is row 1, column 2, so u =
        // 0.125 and v = 0.0625.
        int row = blockIndex / 16;
        int column = blockIndex % 16;

        float v = row * 0.0625f;
        float u = column * 0.0625f;

        vectors = new Vector2[4];
        // The corners go top-left, bottom-left, bottom-right, top-right, moved back by rot places:
        // with rot 1, the top-left corner lands in slot 3.
        vectors[(4 - rot) % 4] = new Vector2(u, v);
        vectors[(1 + (4 - rot)) % 4] = new Vector2(u, v + 0.0625f);
        vectors[(2 + (4 - rot)) % 4] = new Vector2(u + 0.0625f, v + 0.0625f);
        vectors[(3 + (4 - rot)) % 4] = new Vector2(u + 0.0625f, v);
        
        // Each face picks corners for two triangles: Back and Right share one order, Front and
        // Left another, and Top and Bottom a third; a face not listed is left with six zero
        // vectors.
        altVectors = new Vector2[6];
        switch (face) {
            case FaceDirection.Back:
                {
                    altVectors[0] = vectors[0];
                    altVectors[1] = vectors[3];
                    altVectors[2] = vectors[1];
                    altVectors[3] = vectors[1];
                    altVectors[4] = vectors[3];
                    altVectors[5] = vectors[2];
                    break;
                }
            case FaceDirection.Front:
                {
                    altVectors[0] = vectors[0];
                    altVectors[1] = vectors[3];
                    altVectors[2] = vectors[2];
                    altVectors[3] = vectors[0];
                    altVectors[4] = vectors[2];
                    altVectors[5] = vectors[1];
                    break;
                }
            case FaceDirection.Top:
            case FaceDirection.Bottom:
                {
                    altVectors[0] = vectors[1];
                    altVectors[1] = vectors[0];
                    altVectors[2] = vectors[3];
                    altVectors[3] = vectors[1];
                    altVectors[4] = vectors[3];
                    altVectors[5] = vectors[2];
                    break;
                }
            case FaceDirection.Left:
                {
                    altVectors[0] = vectors[0];
                    altVectors[1] = vectors[3];
                    altVectors[2] = vectors[2];
                    altVectors[3] = vectors[0];
                    altVectors[4] = vectors[2];
                    altVectors[5] = vectors[1];
                    break;
                }
            case FaceDirection.Right:
                {
                    altVectors[0] = vectors[0];
                    altVectors[1] = vectors[3];
                    altVectors[2] = vectors[1];
                    altVectors[3] = vectors[1];
                    altVectors[4] = vectors[3];
                    altVectors[5] = vectors[2];
                    break;
                }
        }

        return altVectors;
    }
}
