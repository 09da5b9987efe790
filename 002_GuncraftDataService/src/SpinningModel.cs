/*
 * Projectile whose world matrix spins with total game time at yaw, pitch and roll rates of 1, 1.7
 * and 0.9, and is then translated to Position.
 */
using Microsoft.Xna.Framework;
using WeldaVo.Guncraft.model;

internal class SpinningModel : Projectile
{
    internal override Matrix GetWorldMatrix(GameTime gameTime)
    {
        this.Transform = Matrix.CreateFromYawPitchRoll((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.TotalGameTime.TotalSeconds * 1.7f, (float)gameTime.TotalGameTime.TotalSeconds * 0.9f);
        return this.Transform * Matrix.CreateTranslation(this.Position);
    }
}
