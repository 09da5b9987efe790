/*
 * Sets the target object's remaining life to zero on every update in which it lies below the lava
 * level.
 */
using Microsoft.Xna.Framework;

internal sealed class CooldownResetter : ModeRule
{
    private SceneObject target;
    internal CooldownResetter(SceneObject target)
        : base(null)
    {
        this.target = target;
    }

    internal override void Update(GameTime gameTime, bool isActive)
    {
        if (ModeRule.IsBelowLavaLevel(this.target))
        {
            this.target.RemainingLife = 0;
        }
    }
}
