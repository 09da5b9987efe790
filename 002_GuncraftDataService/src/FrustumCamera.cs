/*
 * A camera rig that builds its frustum from view times projection, and whose SetPosition stores
 * the given vector in forward.
 */
using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Substrate;

internal sealed class FrustumCamera : CameraRig2
{
	protected override void UpdateViewProjection() {
		this.Frustum.Matrix = this.GetView() * this.GetProjection();
	}

	internal void SetPosition(Vector3 position
	) {
		this.forward = position;
	}
}
