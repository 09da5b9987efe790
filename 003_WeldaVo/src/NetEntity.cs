/// <summary>
/// Networked actor: the packed wire form of its position (three 16-bit half floats) and angles
/// (one byte each: yaw, pitch, roll), the packed values last saved for change detection, and
/// markUpdated, which records the current world-placed hit spheres for the given time.
/// </summary>
internal abstract class NetEntity : Actor
{
    internal ushort newX1;
    internal ushort newY1;
    internal ushort newZ1;
    internal byte newRotX;
    internal byte newRotY;
    internal byte newRotZ;

    protected ushort oldX1;
    protected ushort oldY1;
    protected ushort oldZ1;
    protected byte oldRotX;
    protected byte oldRotY;
    protected byte oldRotZ;

    /// <summary>
    /// The transform is taken at call time and the sphere list is copied, so later changes leave
    /// the record unchanged.
    /// </summary>
    internal void markUpdated(float time)
    {
        history.Add(time, GetWorldMatrix(), collisionComponents);
    }
}
