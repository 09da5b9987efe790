/// <summary>
/// Draws a rotating top-down radar. UpdateBlips runs each update: it fades blips, tracks how long
/// remote players have stood still and steps the jamming animation. DrawRadar then draws the
/// background, then either the jamming animation or the player and unit blips clipped to an inset
/// area, and last the local player's marker at the centre. World X and Z become radar x and y
/// through a matrix that centres on the camera, turns by its yaw and scales by 1.5. Per-player blip
/// state lives on PlayerCharacter and is shared by both methods, and CreateBatch must run before
/// DrawRadar uses the batch.
/// </summary>
internal sealed class RadarRenderer
{
	private readonly Microsoft.Xna.Framework.Rectangle bounds;

	private readonly Microsoft.Xna.Framework.Rectangle innerBounds;

	private readonly Microsoft.Xna.Framework.Vector2 center;

	private readonly Microsoft.Xna.Framework.Matrix scaleMatrix = Microsoft.Xna.Framework.Matrix.CreateScale(1.5f);

	private Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch;

	private static readonly Microsoft.Xna.Framework.Graphics.RasterizerState scissorRasterizerState = new Microsoft.Xna.Framework.Graphics.RasterizerState()
	{
		ScissorTestEnable = true
	};

	/// <summary>
	/// Number of jamming frames; SpriteAtlas.RadarJamFrames is indexed from 0 to frameCount - 1.
	/// </summary>
	private int frameCount = 7;

	private int currentFrame;

	private double frameTimer;

	/// <summary>
	/// Milliseconds between alpha steps in UpdateBlips.
	/// </summary>
	private int fadeInterval = 250;

	internal RadarRenderer(Microsoft.Xna.Framework.Rectangle rectangle)
	{
		this.bounds = rectangle;
		// Insets 15 pixels left and right and 13 top and bottom. For example, (100, 50, 200, 180)
		// gives (115, 63, 170, 154).
		this.innerBounds = new Microsoft.Xna.Framework.Rectangle(rectangle.X + 15, rectangle.Y + 13, rectangle.Width - 30, rectangle.Height - 26);
		// The centre is truncated to whole pixels; for the example bounds it is (200, 140).
		this.center = new Microsoft.Xna.Framework.Vector2((float)((int)((float)this.bounds.X + (float)this.bounds.Width / 2f)), (float)((int)((float)this.bounds.Y + (float)this.bounds.Height / 2f)));
	}

	internal void CreateBatch()
	{
		this.spriteBatch = new Microsoft.Xna.Framework.Graphics.SpriteBatch(GameContext.GetDevice());
	}

	internal void UpdateBlips(Microsoft.Xna.Framework.GameTime gameTime)
	{
		PlayerCharacter player = null;
		foreach (PlayerCharacter current in GameContext.Session.Players.Values)
		{
			player = current;
			if (player == null)
			{
				continue;
			}
			if (player.BlipAlpha > 0f)
			{
				// Each time 250 ms have built up, alpha drops by only that frame's elapsed
				// seconds. At 60 fps that is about 0.0167 every 250 ms, so a 0.5 blip fades over
				// roughly 7.5 seconds.
				player.BlipFadeTimer = player.BlipFadeTimer + gameTime.ElapsedGameTime.TotalMilliseconds;
				if (player.BlipFadeTimer >= (double)this.fadeInterval)
				{
					player.BlipAlpha = player.BlipAlpha - (float)gameTime.ElapsedGameTime.TotalSeconds;
					// x - x resets the timer to 0, dropping any time past the interval.
					player.BlipFadeTimer = player.BlipFadeTimer - player.BlipFadeTimer;
					if (player.BlipAlpha <= 0f)
					{
						player.IsRunning = false;
					}
				}
			}
			if (player != GameContext.Session.GetLocalPlayer())
			{
				// StillTime goes back to 0 on any movement and otherwise builds up in
				// milliseconds; DrawRadar compares it with 2000 and 0.
				if (player.Position != player.EndPosition)
				{
					player.StillTime = 0;
					player.EndPosition = player.Position;
				}
				else
				{
					player.StillTime = player.StillTime + gameTime.ElapsedGameTime.TotalMilliseconds;
				}
			}
			// Only the local player drives the jamming animation. When not jammed, frameTimer
			// restarts from zero, but currentFrame is kept.
			if (player != GameContext.Session.GetLocalPlayer())
			{
				continue;
			}
			if (player.IsJammed())
			{
				this.AdvanceFrame(gameTime);
			}
			else
			{
				this.frameTimer = 0;
			}
		}
	}

	internal void AdvanceFrame(Microsoft.Xna.Framework.GameTime gameTime)
	{
		double previous = this.frameTimer;
		System.TimeSpan elapsedGameTime = gameTime.ElapsedGameTime;
		this.frameTimer = previous + elapsedGameTime.TotalMilliseconds;
		// Advances one frame per 100 ms of accumulated time and wraps from frame 6 back to 0, so
		// the seven frames cycle in about 700 ms.
		if (this.frameTimer >= 100)
		{
			if (this.currentFrame >= this.frameCount - 1)
			{
				this.currentFrame = 0;
			}
			else
			{
				int frame = this.currentFrame;
				this.currentFrame = frame + 1;
			}
			this.frameTimer = this.frameTimer - this.frameTimer;
		}
	}

	internal void DrawRadar(Microsoft.Xna.Framework.GameTime gameTime)
	{
		float rotation;
		// Saved here so it can be restored once the clipped drawing is done.
		Microsoft.Xna.Framework.Rectangle scissorRectangle = this.spriteBatch.GraphicsDevice.ScissorRectangle;
		this.spriteBatch.Begin();
		this.spriteBatch.Draw(SpriteHelper.secondaryTexture, this.bounds, new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.RadarBackground), Microsoft.Xna.Framework.Color.White * 0.75f);
		this.spriteBatch.End();
		PlayerCharacter localPlayer = GameContext.Session.GetLocalPlayer();
		// The jammed view returns early, before the scissor rectangle is changed, so there is
		// nothing to restore.
		if (localPlayer.IsJammed() && localPlayer.Team != Team.XYZ_Spectator)
		{
			this.spriteBatch.Begin();
			this.spriteBatch.Draw(SpriteHelper.secondaryTexture, this.innerBounds, new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.RadarJamFrames[this.currentFrame]), Microsoft.Xna.Framework.Color.White);
			this.spriteBatch.End();
			return;
		}
		Microsoft.Xna.Framework.Vector3 cameraPosition = GameContext.Session.Camera.GetPosition();
		if (localPlayer.Vehicle is TankUnit)
		{
			rotation = GameContext.Session.Camera.GetYaw() + localPlayer.Vehicle.Yaw;
		}
		else
		{
			rotation = GameContext.Session.Camera.GetYaw();
		}
		// The camera moves to the origin, the view turns by rotation, scales by 1.5, then moves to
		// the centre. With rotation 0, a player 10 units along +X from the camera lands 15 pixels
		// right of centre.
		this.spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, null, null, null, RadarRenderer.scissorRasterizerState, null, Microsoft.Xna.Framework.Matrix.CreateTranslation(-cameraPosition.X, -cameraPosition.Z, 0f) * Microsoft.Xna.Framework.Matrix.CreateRotationZ(rotation) * this.scaleMatrix * Microsoft.Xna.Framework.Matrix.CreateTranslation(this.center.X, this.center.Y, 0f));
		// The batch is deferred, so sprites are drawn at End, while this scissor rectangle is in
		// force; that clips blips to innerBounds.
		this.spriteBatch.GraphicsDevice.ScissorRectangle = this.innerBounds;
		foreach (PlayerCharacter value in GameContext.Session.Players.Values)
		{
			// Players in a vehicle are skipped here; the vehicle may still be drawn in the unit
			// loop below.
			if (value.Vehicle != null)
			{
				continue;
			}
			// Full-strength blips go to non-eliminated remote players who pass the ehz/eiq and
			// StillTime < 2000 test and are not spectators, or are teammates when the mode check
			// passes. When the local player is a spectator, every such player qualifies.
			if (!value.IsEliminated && value != localPlayer && (!value.ehz && value.eiq && value.StillTime < 2000 && value.Team != Team.XYZ_Spectator || GameState.Session.IsEnabledForMode() && value.Team == localPlayer.Team || localPlayer.Team == Team.XYZ_Spectator))
			{
				float single = value.Position.Y - cameraPosition.Y;
				Microsoft.Xna.Framework.Rectangle rectangle;
				// A height gap over 5 units above or below the camera picks the above or below
				// sprite; gaps of -5 to 5 use the level sprite.
				if (single > 5f)
				{
					rectangle = SpriteAtlas.BlipAbove;
				}
				else if (single < -5f)
				{
					rectangle = SpriteAtlas.BlipBelow;
				}
				else
				{
					rectangle = SpriteAtlas.BlipLevel;
				}
				Microsoft.Xna.Framework.Vector2 origin = (single > 5f ? new Microsoft.Xna.Framework.Vector2(5f, 11f) : new Microsoft.Xna.Framework.Vector2(5f, 5f));
				// Drawing at -rotation cancels the matrix rotation so icons stay upright. Scale
				// 0.6666667 times the matrix's 1.5 gives about 1, so blips keep their atlas size.
				this.spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Vector2(value.Position.X, value.Position.Z), new Microsoft.Xna.Framework.Rectangle?(rectangle), value.GetNameColor(), -rotation, origin, 0.6666667f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
				continue;
			}
			if (!value.ehz && value.eiq && value.StillTime <= 0 && !value.IsRunning)
			{
				continue;
			}
			// A set IsRunning flag starts a new blip at half alpha and is cleared at once;
			// UpdateBlips then fades it back to 0.
			if (value.IsRunning)
			{
				value.BlipAlpha = 0.5f;
				value.IsRunning = false;
			}
			if (value.BlipAlpha <= 0f)
			{
				continue;
			}
			float single1 = value.Position.Y - cameraPosition.Y;
			Microsoft.Xna.Framework.Rectangle rectangle1 = (single1 > 5f ? SpriteAtlas.BlipAbove : (single1 >= -5f ? SpriteAtlas.BlipLevel : SpriteAtlas.BlipBelow));
			Microsoft.Xna.Framework.Vector2 origin1 = (single1 > 5f ? new Microsoft.Xna.Framework.Vector2(5f, 10f) : new Microsoft.Xna.Framework.Vector2(5f, 5f));
			// The colour is scaled by BlipAlpha, so the blip fades as UpdateBlips lowers it.
			this.spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Vector2(value.Position.X, value.Position.Z), new Microsoft.Xna.Framework.Rectangle?(rectangle1), value.GetNameColor() * value.BlipAlpha, -rotation, origin1, 0.6666667f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
		}
		foreach (Unit unit in GameContext.Session.Camera2.Values)
		{
			// Flag blips are centred on their sprite, red for XYZ_Red and blue otherwise.
			if (unit is FlagCarrier)
			{
				this.spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Vector2(unit.Position.X, unit.Position.Z), new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.FlagBlip), unit.GetMode() == Team.XYZ_Red ? Microsoft.Xna.Framework.Color.Red : Microsoft.Xna.Framework.Color.Blue, -rotation, new Microsoft.Xna.Framework.Vector2((float)(SpriteAtlas.FlagBlip.Width / 2), (float)(SpriteAtlas.FlagBlip.Height / 2)), 0.6666667f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
			}
			else if (unit.IsFrozen && (!(unit is Vehicle) || unit != localPlayer.Vehicle))
			{
				// Frozen units are drawn unless the unit is the local player's own vehicle, which
				// the centre marker already shows.
				float single2 = unit.Position.Y - cameraPosition.Y;
				Microsoft.Xna.Framework.Rectangle rectangle2 = (unit.IsHidden ? SpriteAtlas.BlipHidden : (single2 > 5f ? SpriteAtlas.BlipAbove : (single2 >= -5f ? SpriteAtlas.BlipLevel : SpriteAtlas.BlipBelow)));
				Microsoft.Xna.Framework.Vector2 origin2 = (unit.IsHidden ? new Microsoft.Xna.Framework.Vector2(7f, 10f) : (single2 > 5f ? new Microsoft.Xna.Framework.Vector2(5f, 10f) : new Microsoft.Xna.Framework.Vector2(5f, 5f)));
				// A vehicle with a driver takes the driver's team; anything else uses GetMode().
				// Blue and Red map to those colours, and any other team to white.
				Team team = (unit is Vehicle && ((Vehicle)unit).GetDriver() != null ? ((Vehicle)unit).GetDriver().Team : unit.GetMode());
				Microsoft.Xna.Framework.Color blue = (team == Team.XYZ_Blue ? Microsoft.Xna.Framework.Color.Blue : (team == Team.XYZ_Red ? Microsoft.Xna.Framework.Color.Red : Microsoft.Xna.Framework.Color.White));
				this.spriteBatch.Draw(SpriteHelper.secondaryTexture, new Microsoft.Xna.Framework.Vector2(unit.Position.X, unit.Position.Z), new Microsoft.Xna.Framework.Rectangle?(rectangle2), blue, -rotation, origin2, 0.6666667f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
			}
		}
		// Ends the clipped, transformed batch before the centre marker, which needs neither.
		this.spriteBatch.End();
		this.spriteBatch.Begin();
		// The local player is always drawn unrotated at scale 1 in the exact centre.
		this.spriteBatch.Draw(SpriteHelper.secondaryTexture, this.center, new Microsoft.Xna.Framework.Rectangle?(SpriteAtlas.BlipLevel), localPlayer.GetNameColor(), 0f, new Microsoft.Xna.Framework.Vector2(5f, 5f), 1f, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, 0f);
		this.spriteBatch.End();
		this.spriteBatch.GraphicsDevice.ScissorRectangle = scissorRectangle;
	}
}
