using Microsoft.Xna.Framework.Graphics;

// A check box of the gun-model editor whose choice costs points of the model's budget.
sealed class Toggle : IconLabel
{
    internal int Cost;

    internal Toggle(string text, bool showIcon, SpriteFont font, int cost)
        : base(text, showIcon, font)
    {
        Cost = cost;
    }
}
