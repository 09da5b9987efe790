/*
 * Holds several independent pieces of client code. A handle rents a list from a shared static pool
 * and gives it back on Dispose. A character model loads its body and weapon models and builds
 * three hit spheres by posing the body halfway through an animation clip. A clan-creation menu
 * checks its fields locally, then asks the community service to create the clan and routes the
 * player by whether they are now in a clan. The file also has a plain options record and a loading
 * screen that draws a progress bar from a running meter.
 */
using GuncraftDataService;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;

/// <summary>
/// Pairs a pooled list with a cell coordinate and a counter; after Dispose, Items is null, so the
/// handle must not be read again.
/// </summary>
internal sealed class ListPoolHandle : IDisposable
{
	internal short CellX;

	internal short CellY;

	internal int UseCount;

	internal List<PackedBytes> Items;

	/// <summary>
	/// One pool is shared by every handle, built with the argument 10.
	/// </summary>
	private static readonly ListPool<List<PackedBytes>> pool = new ListPool<List<PackedBytes>>(10);

	internal ListPoolHandle(short cellX, short cellY)
	{
		this.CellX = cellX;
		this.CellY = cellY;
		this.Items = ListPoolHandle.pool.Rent();
		this.UseCount = 0;
	}

	public void Dispose()
	{
		ListPoolHandle.pool.Return(this.Items);
		this.Items = null;
		GC.SuppressFinalize(this);
	}
}

internal sealed class CharacterModel
{
	internal Dictionary<int, Model> FirstPersonWeapons = new Dictionary<int, Model>();

	internal Dictionary<int, Model> ThirdPersonWeapons = new Dictionary<int, Model>();

	internal bool HidesWeapon;

	internal Model BodyModel;

	internal List<Hitbox> Hitboxes = new List<Hitbox>();

	internal WeldaVo.GunCraft.SkinnedAnimation.Loop LoopMode;

	/// <summary>
	/// With simple true, no weapon models load and both weapon dictionaries stay empty, keyed by
	/// index into ModelLibrary.Letters otherwise.
	/// </summary>
	internal CharacterModel([Localizable(false)] string name, bool simple, WeldaVo.GunCraft.SkinnedAnimation.Loop loop, [Localizable(false)] string suffix = null)
	{
		this.HidesWeapon = simple;
		this.LoopMode = loop;
		this.BodyModel = GameContext.GetContent().Load<Model>(string.Format(ResourceStrings.ResolveString(474023266), name));
		if (!simple)
		{
			for (int i = 0; i < ModelLibrary.Letters.Length; i++)
			{
				this.FirstPersonWeapons.Add(i, GameContext.GetContent().Load<Model>(string.Format(ResourceStrings.ResolveString(474023181), ModelLibrary.Letters[i], suffix)));
				this.ThirdPersonWeapons.Add(i, GameContext.GetContent().Load<Model>(string.Format(ResourceStrings.ResolveString(474023220), ModelLibrary.Letters[i], suffix)));
			}
		}
		// The body model's Tag must be SkinningData, and the model must carry at least one clip,
		// or the code below fails.
		WeldaVo.GunCraft.SkinnedAnimation.SkinningData skinningData = (WeldaVo.GunCraft.SkinnedAnimation.SkinningData)this.BodyModel.Tag;
		WeldaVo.GunCraft.SkinnedAnimation.AnimationPlayer animationPlayer = new WeldaVo.GunCraft.SkinnedAnimation.AnimationPlayer(skinningData);
		WeldaVo.GunCraft.SkinnedAnimation.AnimationClip animationClip = null;
		// Keeps only the last clip in the dictionary's enumeration order.
		using (Dictionary<string, WeldaVo.GunCraft.SkinnedAnimation.AnimationClip>.ValueCollection.Enumerator enumerator = skinningData.AnimationClips.Values.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				WeldaVo.GunCraft.SkinnedAnimation.AnimationClip current = enumerator.Current;
				animationClip = current;
			}
		}
		animationPlayer.StartClip(animationClip, WeldaVo.GunCraft.SkinnedAnimation.Direction.Default, WeldaVo.GunCraft.SkinnedAnimation.Loop.OneRun);
		// Advances by half the clip's duration to sample the pose at its midpoint, so hit spheres
		// come from a mid-animation pose.
		animationPlayer.Update(new TimeSpan(animationClip.Duration.Ticks / 2L), false, Matrix.Identity, null);
		// Indexing BoneIndices throws KeyNotFoundException if the model lacks any of these three
		// bones.
		int value = skinningData.BoneIndices[ResourceStrings.ResolveString(474053134)];
		int value2 = skinningData.BoneIndices[ResourceStrings.ResolveString(474023134)];
		int value3 = skinningData.BoneIndices[ResourceStrings.ResolveString(474067729)];
		Matrix[] worldTransforms = animationPlayer.GetWorldTransforms();
		Vector3 translation = worldTransforms[value2].Translation;
		Vector3 translation2 = worldTransforms[value].Translation;
		Vector3 translation3 = worldTransforms[value3].Translation;
		// Each sphere is centred halfway between two bone positions, with radius equal to their
		// distance divided by 1.35; for example, bones 2.7 units apart give a radius of 2. The
		// three spheres get third arguments of 2, 1 and 0.5.
		this.Hitboxes.Add(new Hitbox(HitboxKind.Head, new BoundingSphere((translation - translation2) / 2f + translation2, (translation - translation2).Length() / 1.35f), 2f));
		this.Hitboxes.Add(new Hitbox(HitboxKind.Body, new BoundingSphere((translation2 - translation3) / 2f + translation3, (translation2 - translation3).Length() / 1.35f), 1f));
		// The legs sphere spans from the model origin to the third bone, centred at half that
		// bone's position, with the smaller divisor of 1.8.
		this.Hitboxes.Add(new Hitbox(HitboxKind.Legs, new BoundingSphere((translation3 - Vector3.Zero) / 2f, (translation3 - Vector3.Zero).Length() / 1.8f), 0.5f));
	}
}

/// <summary>
/// Lets a player name a new clan, pick its privacy and submit it; errors are kept in errorMessage
/// and drawn above the menu.
/// </summary>
internal sealed class ClanCreationScreen : MenuScreen3
{
	private TextInputField clanNameField;

	private TextInputField clanTagField;

	private IconLabel inviteOnlyToggle;

	private IconLabel applicationsToggle;

	private string errorMessage = string.Empty;

	internal ClanCreationScreen() : base(ResourceStrings2.CreateClanLabel())
	{
		this.clanNameField = (TextInputField)this.Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ClanNameLabel()), string.Empty, this.Font));
		this.clanNameField.AddSelected(new EventHandler<ClickEventArgs>(this.SubmitClan));
		this.clanNameField.HasMaxLength = true;
		// Name input is capped at 20 characters and the tag at 4.
		this.clanNameField.MaxLength = 20;
		this.clanTagField = (TextInputField)this.Menu.AddItem(new TextInputField(GameContext.WithSuffix(ResourceStrings2.ClanTagLabel()), string.Empty, this.Font));
		this.clanTagField.AddSelected(new EventHandler<ClickEventArgs>(this.SubmitClan));
		this.clanTagField.HasMaxLength = true;
		this.clanTagField.MaxLength = 4;
		this.inviteOnlyToggle = (IconLabel)this.Menu.AddItem(new IconLabel(ResourceStrings2.InviteOnlyLabel(), false, this.Font));
		this.inviteOnlyToggle.AddSelected(new EventHandler<ClickEventArgs>(this.ToggleInviteOnly));
		this.applicationsToggle = (IconLabel)this.Menu.AddItem(new IconLabel(ResourceStrings2.ResourceText039(), false, this.Font));
		// Turning applications on also forces invite-only on, and ToggleInviteOnly turns
		// applications off when invite-only goes off. Together these keep the rule that
		// applications on implies invite-only on.
		this.applicationsToggle.AddSelected(delegate(object sender, ClickEventArgs e)
		{
			this.applicationsToggle.ShowIcon = !this.applicationsToggle.ShowIcon;
			if (this.applicationsToggle.ShowIcon)
			{
				this.inviteOnlyToggle.ShowIcon = true;
			}
		});
		this.Menu.AddItem(new MenuItem(ResourceStrings2.CreateClanLabel(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(this.SubmitClan));
		this.Menu.AddItem(new MenuItem(ResourceStrings2.ResourceText057(), this.Font)).AddSelected(new EventHandler<ClickEventArgs>(this.OnBackRequested));
		this.clanNameField.BeginEdit();
	}

	internal void ToggleInviteOnly(object sender, ClickEventArgs e)
	{
		this.inviteOnlyToggle.ShowIcon = !this.inviteOnlyToggle.ShowIcon;
		if (!this.inviteOnlyToggle.ShowIcon)
		{
			this.applicationsToggle.ShowIcon = false;
		}
	}

	/// <summary>
	/// Checks run in order: blank name, blank tag, banned words in the name, then in the tag. The
	/// first failure sets its message and stops, and the filtered text is discarded.
	/// </summary>
	internal void SubmitClan(object sender, ClickEventArgs e)
	{
		if (TextUtility.IsBlank(this.clanNameField.Text))
		{
			this.errorMessage = ResourceStrings2.BlankClanNameMessage();
			return;
		}
		if (TextUtility.IsBlank(this.clanTagField.Text))
		{
			this.errorMessage = ResourceStrings2.BlankClanTagMessage();
			return;
		}
		string text;
		if (!GameState2.FilterBannedWords(this.clanNameField.Text, GameState2.FilterMode.Strict, out text))
		{
			this.errorMessage = ResourceStrings2.ClanNameInvalidMessage();
			return;
		}
		if (!GameState2.FilterBannedWords(this.clanTagField.Text, GameState2.FilterMode.Strict, out text))
		{
			this.errorMessage = ResourceStrings2.ClanTagInvalidMessage();
			return;
		}
		try
		{
			CommunityFeaturesClient communityFeaturesClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath());
			ClanInfo.ClanPrivacy clanPrivacy;
			try
			{
				// Both toggles on gives ApplicationsAccepted, only invite-only gives InviteOnly,
				// and neither gives Public.
				if (this.inviteOnlyToggle.ShowIcon && this.applicationsToggle.ShowIcon)
				{
					clanPrivacy = ClanInfo.ClanPrivacy.ApplicationsAccepted;
				}
				else
				{
					if (this.inviteOnlyToggle.ShowIcon)
					{
						clanPrivacy = ClanInfo.ClanPrivacy.InviteOnly;
					}
					else
					{
						clanPrivacy = ClanInfo.ClanPrivacy.Public;
					}
				}
				communityFeaturesClient.CreateClan(GameState2.ClientId, new ClanInfo
				{
					clan_name = this.clanNameField.Text,
					clan_tag = this.clanTagField.Text,
					clan_privacy = clanPrivacy
				});
			}
			finally
			{
				if (communityFeaturesClient != null)
				{
					((IDisposable)communityFeaturesClient).Dispose();
				}
			}
			// Reached only when CreateClan returned without throwing; it reuses the back path to
			// leave the screen.
			this.HandleBack(e.GetPlayerIndex());
		}
		catch (FaultException<GuncraftDataService.DataServiceCustomException> faultException)
		{
			// Service faults map to specific messages, and any unlisted error type falls back to
			// the generic clan error.
			switch (faultException.Detail.ErrorType)
			{
			case GuncraftDataService.DataServiceCustomException.Error.ClanNameTooShort:
			case GuncraftDataService.DataServiceCustomException.Error.ClanNameTooLong:
				this.errorMessage = ResourceStrings2.ClanNameLengthMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.ClanNameInvalidChars:
			case GuncraftDataService.DataServiceCustomException.Error.ClanNameInappropriate:
				this.errorMessage = ResourceStrings2.ClanNameInvalidMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.ClanTagTooShort:
			case GuncraftDataService.DataServiceCustomException.Error.ClanTagTooLong:
				this.errorMessage = ResourceStrings2.ClanTagLengthMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.ClanTagInvalidChars:
			case GuncraftDataService.DataServiceCustomException.Error.ClanTagInappropriate:
				this.errorMessage = ResourceStrings2.ClanTagInvalidMessage();
				break;
			case GuncraftDataService.DataServiceCustomException.Error.ClanNameAlreadyExists:
				this.errorMessage = ResourceStrings2.ClanNameTakenMessage();
				break;
			default:
				this.errorMessage = ResourceStrings2.ClanErrorMessage();
				break;
			}
		}
		catch (Exception)
		{
			this.errorMessage = ResourceStrings2.ClanErrorMessage();
		}
	}

	internal override void Draw3(GameTime gameTime)
	{
		base.Draw3(gameTime);
		this.GetScreenManager().GetSpriteBatch().Begin();
		// X 640 is the centre of the 1280-wide layout used across these screens; the message sits
		// 40 units above the menu list.
		SpriteHelper.DrawCenteredString(this.GetScreenManager().GetSpriteBatch(), this.GetScreenManager().GetFont(), this.errorMessage, new Vector2(640f, this.Menu.ListPosition.Y - 40f), Color.Yellow, new Color?(Color.DarkRed));
		this.GetScreenManager().GetSpriteBatch().End();
	}

	/// <summary>
	/// After the base back handling, asks the service whether the player is in a clan to choose
	/// between the clan screen and the clan list. If the service call fails, the error is logged
	/// and the friends menu opens instead.
	/// </summary>
	protected override void HandleBack(PlayerIndex playerIndex)
	{
		base.HandleBack(playerIndex);
		try
		{
			CommunityFeaturesClient communityFeaturesClient = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath());
			try
			{
				if (communityFeaturesClient.PlayerInClan(GameState2.ClientId))
				{
					this.GetScreenManager().AddScreen(new ClanScreen(), this.GetControllingPlayer());
				}
				else
				{
					this.GetScreenManager().AddScreen(new ClanListScreen(), this.GetControllingPlayer());
				}
			}
			finally
			{
				if (communityFeaturesClient != null)
				{
					((IDisposable)communityFeaturesClient).Dispose();
				}
			}
		}
		catch (Exception ex)
		{
			GameState2.Log.LogError(ex);
			this.GetScreenManager().AddScreen(new FriendsMenu(), this.GetControllingPlayer());
		}
	}
}

/// <summary>
/// Holds match settings as public fields. Only Mode, Sensitivity and PlayerName have non-default
/// starting values, and the rest start at zero or false.
/// </summary>
internal sealed class GameOptions2
{
	/// <summary>
	/// Starts with three flags combined.
	/// </summary>
	internal ModelKind Mode = ModelKind.Primary | ModelKind.Secondary | ModelKind.Tertiary;

	internal int ScoreLimit;

	internal int TimeLimit;

	internal int RoundCount;

	internal int RespawnDelay;

	internal bool FriendlyFire;

	internal bool ShowHud;

	internal float Sensitivity = 0.5f;

	internal int MaxPlayers;

	internal int MinPlayers;

	internal int KillLimit;

	internal string PlayerName = string.Empty;

	internal int AssistPoints;

	internal bool AllowVoting;

	internal int StartingCash;

	internal int CashPerKill;

	internal bool AutoBalance;

	internal int WarmupSeconds;

	internal int CooldownSeconds;

	internal bool ShowNames;

	internal int Difficulty;

	internal FireMode Map;
}

internal sealed class LoadingScreen : MenuScreen3
{
	private readonly Rectangle progressBounds;

	private readonly ProgressMeter progress = new ProgressMeter();

	private string statusText = string.Empty;

	public LoadingScreen() : base(ResourceStrings2.LoadingTitle().ToUpper(GameSession.GetCulture()))
	{
		this.Menu.ListPosition.Y = 500f;
		// The bar starts at the list's X, 360 units down, and is 32 tall, ending 80 units short of
		// the 1280 right edge. For example, a list X of 200 gives a width of 1000.
		this.progressBounds = new Rectangle((int)this.Menu.ListPosition.X, 360, 1280 - ((int)this.Menu.ListPosition.X + 80), 32);
	}

	internal override void LoadContent()
	{
		base.LoadContent();
		// If setting the texts or starting the meter throws, the status shows a failure and a
		// return item is added. That item removes this screen and opens the main menu.
		try
		{
			this.Text = ResourceStrings2.LoadingLabel().ToUpper(GameSession.GetCulture());
			this.statusText = ResourceStrings2.ResourceText021().ToUpper(GameSession.GetCulture());
			this.progress.Start();
		}
		catch (Exception)
		{
			this.statusText = ResourceStrings2.LoadFailedMessage().ToUpper(GameSession.GetCulture());
			this.AddItem(ResourceStrings2.ReturnToMenuLabel(), delegate(object sender, ClickEventArgs e)
			{
				this.GetScreenManager().RemoveScreen(this);
				this.GetScreenManager().AddScreen(new MainMenuScreen(), this.GetControllingPlayer());
			});
		}
	}

	internal override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
	{
		base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
	}

	internal override void Draw3(GameTime gameTime)
	{
		base.Draw3(gameTime);
		SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
		spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
		// Status lines are centred between the list's X and the right edge, two line spacings
		// below the title position.
		SpriteHelper.DrawCenteredLines(spriteBatch, this.GetScreenManager().GetFont(), this.statusText, new Vector2(this.Menu.ListPosition.X + (1280f - this.Menu.ListPosition.X) / 2f, this.Position.Y + (float)(this.Font.LineSpacing * 2)), Color.White, null);
		SpriteHelper.DrawNineSlice(spriteBatch, SpriteHelper.atlasTexture, this.progressBounds, 4, 4, Color.Lime, HudSourceRects.SlotSquareLarge);
		// Fill sits 4 units inside the frame, and its width scales with Percent out of 100. With a
		// 1000-wide bar at 50 percent, it is (1000 - 8) * 50 / 100 = 496.
		SpriteHelper.FillRect(spriteBatch, new Rectangle(this.progressBounds.X + 4, this.progressBounds.Y + 4, (int)((float)(this.progressBounds.Width - 8) * this.progress.Percent / 100f), this.progressBounds.Height - 8), new Color(0, 255, 0, 128));
		SpriteFont font = this.GetScreenManager().GetFont();
		string text = this.progress.Percent.ToString();
		// Percent text is followed by a resolved suffix string and drawn 10 units in from the
		// bar's left.
		SpriteHelper.DrawOutlinedString(spriteBatch, font, text + ResourceStrings.ResolveString(474073706), new Vector2((float)(this.progressBounds.X + 10), (float)this.progressBounds.Y), Color.White, Color.DarkGreen);
		spriteBatch.End();
	}

	/// <summary>
	/// Back input is ignored here, so the failure item is the only way out from this screen.
	/// </summary>
	protected override void HandleBack(PlayerIndex playerIndex)
	{
	}
}
