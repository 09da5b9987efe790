/*
 * Base for per-mode player rules: each subclass supplies Update, and two shared helpers cover the
 * modes that need them. The first pushes a position out of a narrow band around
 * WorldManager.TeamAnchor in siege and capture-the-flag matches. The second tests whether an
 * object's hitboxes reach down to the lava level in lava survival.
 */
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SkinnedAnimation;

internal abstract class ModeRule
{
    protected internal PlayerCharacter Owner;

    internal bool IsEnabled;

    internal ModeRule(PlayerCharacter owner)
    {
        this.Owner = owner;
    }

    internal abstract void Update(GameTime gameTime, bool isActive);

    /// <summary>
    /// Returns false and leaves clamped equal to position unless the mode is siege or capture the
    /// flag and EnableBlur is on. Otherwise it tests only the axis chosen by BoundaryAxes.
    /// </summary>
    internal virtual bool TryClampPosition(Vector3 position, Vector3 direction, out Vector3 clamped)
    {
        clamped = position;
        if ((GameState.Session.Mode != GameMode.SiegeMode && GameState.Session.Mode != GameMode.CaptureTheFlag) || !GameContext.Session.EnableBlur)
        {
            return false;
        }
        if ((WorldManager.BoundaryAxes & WorldManager.AxisFlags.Z) != 0)
        {
            // Casting to uint drops the fraction, so with an anchor Z of 50 any Z from 49.0 up to
            // just below 52 counts as inside. Moving toward +Z, the position is set to 48.99,
            // otherwise to 52, putting it on one side of the band.
            if ((uint)position.Z >= WorldManager.TeamAnchor.Z - 1u && (uint)position.Z <= WorldManager.TeamAnchor.Z + 1u)
            {
                if (direction.Z > 0f)
                {
                    clamped.Z = WorldManager.TeamAnchor.Z - 1.01f;
                }
                else
                {
                    clamped.Z = WorldManager.TeamAnchor.Z + 2u;
                }
                return true;
            }
        }
        else if ((uint)position.X >= WorldManager.TeamAnchor.X - 1u && (uint)position.X <= WorldManager.TeamAnchor.X + 1u)
        {
            if (direction.X > 0f)
            {
                clamped.X = WorldManager.TeamAnchor.X - 1.01f;
            }
            else
            {
                clamped.X = WorldManager.TeamAnchor.X + 2u;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as any hitbox sphere, moved into world space, has its lowest point at
    /// or below GameState.Volume. Outside lava survival, or with no hitboxes, it returns false.
    /// </summary>
    internal static bool IsBelowLavaLevel(SceneObject sceneObject)
    {
        if (GameState.Session.Mode != GameMode.LavaSurvival)
        {
            return false;
        }
        Matrix matrix = sceneObject.GetWorldMatrix();
        BoundingSphere boundingSphere;
        foreach (Hitbox hitbox in sceneObject.OverlayPrimitives)
        {
            boundingSphere = hitbox.Sphere.Transform(matrix);
            if ((double)(boundingSphere.Center.Y - boundingSphere.Radius) <= GameState.Volume)
            {
                return true;
            }
        }
        return false;
    }
}
