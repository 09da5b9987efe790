/*
 * A label showing a structure's name that also keeps the structure's Id.
 */
using Microsoft.Xna.Framework.Graphics;


sealed class IdentifiedLabel : IconLabel
{
    internal uint levelId;

    internal IdentifiedLabel(Structure structure, bool showIcon, SpriteFont font)
        : base(structure.Name, showIcon, font)
    {
        levelId = structure.Id;
    }


}
