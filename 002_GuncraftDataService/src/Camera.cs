/*
 * Stores a camera's position, field of view, view matrix and projection matrix, and keeps Frustum
 * matching their product. Setting the position goes through OnPositionChanged, and setting the
 * field of view rebuilds the projection. Both paths end in UpdateViewProjection. Subclasses supply
 * the view matrix through SetView.
 */
using Microsoft.Xna.Framework;

internal abstract class Camera
{
    private Matrix projectionMatrix;
    private Matrix viewMatrix;
    /// <summary>
    /// Default field of view is π/4 radians (45°), in the radians that CreatePerspectiveFieldOfView
    /// expects.
    /// </summary>
    private float angle = 0.7853982f;
    private Vector3 position = Vector3.Zero;

    protected internal readonly BoundingFrustum Frustum = new BoundingFrustum(Matrix.Identity);

    protected internal Matrix GetView()
    {
        return this.viewMatrix;
    }

    protected void SetView(Matrix viewMatrix)
    {
        this.viewMatrix = viewMatrix;
    }

    protected internal Matrix GetProjection()
    {
        return this.projectionMatrix;
    }

    protected void SetProjection(Matrix projectionMatrix)
    {
        this.projectionMatrix = projectionMatrix;
    }

    internal Vector3 GetPosition()
    {
        return this.position;
    }

    internal void SetPosition(Vector3 position)
    {
        this.position = position;
        this.OnPositionChanged();
    }

    internal float GetFieldOfView()
    {
        return this.angle;
    }

    internal void SetFieldOfView(float angle)
    {
        this.angle = angle;
        this.UpdateProjection();
    }

    internal virtual void UpdateProjection()
    {
        // The aspect ratio is fixed at 16:9, and the near and far planes at 0.1 and 750 bound the
        // frustum used for culling.
        this.projectionMatrix = Matrix.CreatePerspectiveFieldOfView(this.angle, 1.7777778f, 0.1f, 750f);
        this.UpdateViewProjection();
    }

    protected virtual void OnPositionChanged()
    {
        this.UpdateViewProjection();
    }

    internal virtual void RefreshAll()
    {
        this.OnPositionChanged();
        this.UpdateProjection();
    }

    protected virtual void UpdateViewProjection()
    {
        // SetView and SetProjection do not call this, so Frustum stays stale until a position
        // change, a field-of-view change or RefreshAll runs.
        this.Frustum.Matrix = this.GetView() * this.GetProjection();
    }

    internal virtual void Update(GameTime gameTime)
    {
    }
}
