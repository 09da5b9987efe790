using WeldaVo.Guncraft;
using WeldaVo.Guncraft.model;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Substrate;

internal sealed class FrustumCamera : CameraRig2
{
	protected override void UpdateViewProjection() {
		this.azp.Matrix = this.azr() * this.azt();
	}

	internal void SetPosition(Vector3 position
	) {
		this.hns = position;
	}
}
