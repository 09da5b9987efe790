/*
 * Moves a ground enemy under gravity with linear drag while it is attacking, or while IsBlocked2
 * is set, and stops it at the first surface it reaches. Update decides whether to fall. Fall
 * integrates velocity and position, then walks the grid cells crossed by that frame's step and
 * tries SnapToGround at each cell's entry point. SnapToGround pushes the enemy back out of
 * contact, clears IsAttacking and, over a tile with ShowGrid set, halts it and rebuilds its path.
 * IsPathClear is a separate line-of-sight check toward a player.
 */
using Microsoft.Xna.Framework;

sealed class FallingEntity : ModeRule
{
    private GroundEnemyAI enemy;
    private readonly Vector3 gravity = new Vector3(0f, -15f, 0f);

    internal FallingEntity(PlayerCharacter player, GroundEnemyAI enemy)
        : base(player)
    {
        this.enemy = enemy;
    }

    internal override void Update(GameTime gameTime, bool flag)
    {
        if (!enemy.IsAttacking)
        {
            if (enemy.IsBlocked2)
            {
                Fall(gameTime);
            }
            return;
        }
        Fall(gameTime);
    }

    private void Fall(GameTime gameTime)
    {
        // Drag is proportional to velocity, so falling speed levels off at 37.5, where -15 - 0.4 *
        // (-37.5) = 0; at vertical speed -10 the acceleration is -11.
        Vector3 acceleration = gravity - 0.4f * enemy.Velocity;
        enemy.Velocity += acceleration * (float)gameTime.ElapsedGameTime.TotalSeconds;
        Vector3 prevPosition = enemy.Position;
        enemy.Position += enemy.Velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
        Vector3 dir = Vector3.Normalize(enemy.Position - prevPosition);
        foreach (TargetPair block in WorldManager.EnumerateRayCells(prevPosition, enemy.Position))
        {
            Vector3 min = block.Model.ToVector3();
            Vector3 max = block.Model.ToVector3() + Vector3.One;
            BoundingBox bounds = new BoundingBox(min, max);
            Ray ray = new Ray(prevPosition, dir);
            float? end;
            bounds.Intersects(ref ray, out end);
            if (end != null)
            {
                Vector3 impact = ray.Position + (float)end * ray.Direction;
                // Hits within 0.01 units of the start point are skipped, so a box the enemy is
                // already touching does not stop it at once.
                if ((impact - prevPosition).LengthSquared() < 0.0001f)
                {
                    continue;
                }
                if (SnapToGround(impact))
                {
                    return;
                }
            }
        }
        // If no crossed cell produced a landing, contact is tested at the new position itself.
        SnapToGround(enemy.Position);
    }

    internal bool IsPathClear(PlayerCharacter player)
    {
        // The sight line is raised by the first hitbox's radius on both ends.
        Vector3 offset = Vector3.Up * enemy.OverlayPrimitives[0].Sphere.Radius;
        foreach (TargetPair block in WorldManager.EnumerateRayCells(enemy.Position + offset, player.Position + offset))
        {
            if (TileTable.Tiles[(byte)block.Target.Type].ShowGrid)
            {
                return false;
            }
        }
        return true;
    }

    internal bool SnapToGround(Vector3 position)
    {
        foreach (Hitbox hitbox in enemy.OverlayPrimitives)
        {
            Matrix transform = Matrix.CreateFromQuaternion(enemy.Rotation) * Matrix.CreateTranslation(position);
            Vector3? contact = WorldManager.GetSphereContactNormal(hitbox.Sphere.Transform(transform), false);
            if (contact == null)
            {
                continue;
            }
            // Only a contact whose dot product with velocity is positive counts as a hit.
            if (Vector3.Dot((Vector3)contact, enemy.Velocity) > 0f)
            {
                enemy.Position = position - (Vector3)contact;
                enemy.IsAttacking = false;
                // Checks the block one cell below the enemy's truncated position.
                if (TileTable.Tiles[(byte)WorldManager.GetBlock((uint)enemy.Position.X, (uint)enemy.Position.Y - 1u, (uint)enemy.Position.Z).Type].ShowGrid)
                {
                    enemy.Velocity = Vector3.Zero;
                    enemy.IsBlocked2 = false;
                    // The 0.75 cooldown is set only once the previous one has run out.
                    if (enemy.PlaceCooldown <= 0f)
                    {
                        enemy.PlaceCooldown = 0.75f;
                    }
                    enemy.BuildPath();
                    enemy.UpdatePath();
                }
                else
                {
                    // Over other tiles, horizontal motion stops but vertical speed is kept, so the
                    // fall continues.
                    enemy.Velocity = new Vector3(0f, enemy.Velocity.Y, 0f);
                }
                return true;
            }
        }
        return false;
    }
}
