/*
 * Holds a checkpoint's rotation byte and its size as a Vector3uint.
 */
namespace WeldaVo.Guncraft.model
{
  internal class CheckpointStruct
  {
    internal byte Rotation;
    internal Vector3uint Size;
  }
}
