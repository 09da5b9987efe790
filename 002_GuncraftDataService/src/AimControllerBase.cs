/*
 * Turns right-stick or mouse movement into yaw and pitch changes on a CameraRig2 each frame.
 * UpdateRotation calls ReadInput, which fills deltaX and deltaY, and then subtracts them from the
 * rig's yaw and pitch. The mouse path measures movement against lastMouse and then warps the
 * cursor back to the viewport centre. SetRotation and CenterMouse both reset lastMouse to that
 * centre, so each delta is measured from the middle of the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

internal abstract class AimControllerBase
{
	internal AimControllerBase(SceneObject owner)
	{
		this.ownerScreen = owner;
	}

	internal CameraRig2 GetRotation()
	{
		return this.rotation;
	}

	internal void SetRotation(CameraRig2 value)
	{
		// Resetting lastMouse to the centre when a rig is attached keeps the first mouse delta
		// from including wherever the cursor happened to be.
		this.rotation = value;
		bool flag = this.rotation != null;
		if (flag)
		{
			this.lastMouse = new MouseState(GameContext.GetViewport().Width / 2, GameContext.GetViewport().Height / 2, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
		}
	}

	protected virtual void ReadInput(GameTime gameTime)
	{
		// While the game window is inactive, no input is read and deltaX and deltaY keep their
		// previous values, which UpdateRotation still applies.
		bool flag = !GameContext.GetGame().IsActive;
		if (!flag)
		{
			bool flag2 = InputBindings.ActivePlayer != InputMode.KeyboardMouse;
			if (flag2)
			{
				float sensitivity = GameSession.MasterVolume;
				this.deltaX = (float)InputBindings.GetRightThumbStick().X / ((float)this.dragScale * (1f / sensitivity));
				this.deltaY = (float)(-(float)InputBindings.GetRightThumbStick().Y) / ((float)this.dragScale * (1f / sensitivity));
				bool flag3 = GameSession.ShowNames;
				if (flag3)
				{
					this.deltaY = -this.deltaY;
				}
			}
			else
			{
				float sensitivity = GameSession.EffectsVolume;
				MouseState state = Mouse.GetState();
				// A 100-pixel move with a factor of 1 gives 100 / 500 = 0.2 before the per-second
				// scaling.
				this.deltaX = (float)(state.X - this.lastMouse.X) / (500f * (1f / sensitivity));
				this.deltaY = (float)(state.Y - this.lastMouse.Y) / (500f * (1f / sensitivity));
				bool flag4 = GameContext.Session.GetLocalPlayer().FireRate.ContainsModifierFlag(LocalizedEntry.ModifierFlag.Zoom) && GameContext.Session.GetLocalPlayer().IsScoped();
				// While the local player is scoped with a zoom-modified weapon, mouse turning is
				// quartered.
				if (flag4)
				{
					this.deltaX /= 4f;
					this.deltaY /= 4f;
				}
				// Recentring after the deltas are taken means the next frame's delta again starts
				// from the viewport centre.
				this.CenterMouse();
				bool flag5 = GameSession.ShowHints;
				if (flag5)
				{
					this.deltaY = -this.deltaY;
				}
			}
			// Multiplying by elapsed seconds keeps the turn rate independent of frame rate.
			float num = (float)gameTime.ElapsedGameTime.TotalSeconds;
			this.deltaX *= this.sensitivity * num;
			this.deltaY *= this.sensitivity * num;
		}
	}

	internal virtual void UpdateRotation(GameTime gameTime, bool active)
	{
		bool flag = active;
		if (flag)
		{
			// GetRotation must return a non-null rig whenever active is true, or these calls fail.
			this.ReadInput(gameTime);
			this.GetRotation().SetYaw(this.GetRotation().GetYaw() - this.deltaX);
			this.GetRotation().SetPitch(this.GetRotation().GetPitch() - this.deltaY);
			// Pitch is clamped to ±π/2 so the view cannot flip over the vertical.
			this.GetRotation().SetPitch(MathHelper.Clamp(this.GetRotation().GetPitch(), (float)(-(float)Math.PI / 2), (float)Math.PI / 2));
		}
	}

	protected internal void CenterMouse()
	{
		this.lastMouse = new MouseState(GameContext.GetViewport().Width / 2, GameContext.GetViewport().Height / 2, 0, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released);
		Mouse.SetPosition(this.lastMouse.X, this.lastMouse.Y);
	}

	private CameraRig2 rotation;

	protected MouseState lastMouse;

	protected SceneObject ownerScreen;

	protected float deltaX;

	protected float deltaY;

	internal float sensitivity = 60f;

	internal int fallbackWidth = 20;

	internal int dragScale = 20;
}
