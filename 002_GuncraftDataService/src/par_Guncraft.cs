/*
 * Supplies XNA game pieces: spawn modes that change a player's grenade ability or loadout while
 * held, a content manager that gives models a blank skinning Tag, a block filter, a spinning
 * model, a spark preset, a login menu and vehicle physics. The login screen asks an update service
 * for the newest version before building its menu, then offers either login or only continue and
 * back. A successful login stores the name, starts authentication, loads the profile and moves on.
 * The vehicle mover gathers key input in OnUpdated into moveInput, and ApplyGravity turns it into
 * velocity and position, resolves collisions, then clears it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BlockType = WeldaVo.Guncraft.model.BlockType;
using Keys = System.Windows.Forms.Keys;

/// <summary>
/// Spawn mode whose pickup swaps the local player's grenade ability for a bunker-buster strike and
/// whose drop puts a placement rule back; it starts selectable but disabled, with a stock cap of
/// 400.
/// </summary>
internal sealed class PistolSpawnMode : Entity
{
    /// <summary>
    /// Set to null at construction and again each time OnDeployed runs; nothing else in this class
    /// assigns it.
    /// </summary>
    internal BunkerBusterVehicle activeSlot;
    internal PistolSpawnMode(
        VehicleKind kind,
        string name,
        int cost,
        string description,
        bool unlocked
    ) : base(kind, name, cost, description, unlocked)
    {
        this.activeSlot = null;
        this.SetSelectable(true);
        this.SetEnabled(false);
        this.maxStock = 400u;
    }
    /// <summary>
    /// Only the local player's ability and mode change here; for any other player just the base
    /// pickup runs. The swap happens before the base request is sent.
    /// </summary>
    internal override void SendPickupRequest(PlayerCharacter player, bool notify)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            player.GrenadeAbility = new BunkerBusterStrike(player);
            player.SetMode(PlayerMode.BunkerBuster);
        }
        base.SendPickupRequest(player, notify);
    }
    /// <summary>
    /// Mirrors SendPickupRequest: for the local player the grenade ability becomes a new
    /// PlacementRule and the mode returns to Default before the base drop runs; a fresh object is
    /// built rather than restoring the one replaced at pickup.
    /// </summary>
    internal override void SendDropRequest(PlayerCharacter player)
    {
        if (player == GameContext.Session.GetLocalPlayer())
        {
            player.GrenadeAbility = new PlacementRule(player);
            player.SetMode(PlayerMode.Default);
        }
        base.SendDropRequest(player);
    }
    internal override void OnDeployed()
    {
        activeSlot = null;
    }
}
/// <summary>
/// Content manager that patches models after loading so that every Model it returns has a non-null
/// Tag.
/// </summary>
public sealed class ContentLoader : ContentManager
{
    public ContentLoader(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Loads through the base manager first; only a Model with a null Tag is changed, and every
    /// other asset type passes through untouched. Because ContentManager caches assets by name, the
    /// Tag set here stays on the cached model, so later loads of the same id find it already set.
    /// </summary>
    public override T Load<T>(string id)
    {
        T result = base.Load<T>(id);
        // A model whose art is missing comes back blank, without the skinning data its content would carry.
        Model model = result as Model;
        if (model != null && model.Tag == null)
            model.Tag = WeldaVo.GunCraft.SkinnedAnimation.SkinningData.Blank();
        return result;
    }
}
/// <summary>
/// Immutable pair of a grid position and the block state tied to it; both fields are readonly and
/// set only by the constructor.
/// </summary>
internal struct TargetPair
{
    internal readonly GridPoint Model;
    internal readonly BlockState Target;
    internal TargetPair(GridPoint model, BlockState target)
    {
        this.Model = model;
        this.Target = target;
    }
}
/// <summary>
/// Equality comparer for WeaponKind that compares with == and hashes with the value's own hash
/// code, handed out through Instance.
/// </summary>
public sealed class WeaponKindComparer : IEqualityComparer<WeaponKind>
{
    private static WeaponKindComparer instance;
    /// <summary>
    /// Builds the comparer on the first call and returns the stored one afterwards; the comparer
    /// holds no state, so any instance compares the same way.
    /// </summary>
    public static WeaponKindComparer Instance()
    {
        WeaponKindComparer comparer = instance;
        if (comparer == null)
        {
            comparer = new WeaponKindComparer();
            instance = comparer;
        }
        return comparer;
    }
    public bool Equals(WeaponKind x, WeaponKind y)
    {
        return x == y;
    }
    public int GetHashCode(WeaponKind obj)
    {
        return obj.GetHashCode();
    }
}
/// <summary>
/// Groups block types into named category palettes plus a Blocks list whose single entry holds
/// every type that passes isBlockValid.
/// </summary>
internal sealed class BlockPalette
{
    internal System.Collections.Generic.List<BlockPalette2> Blocks;
    internal BlockPalette2 Floor;
    internal BlockPalette2 Wall;
    internal BlockPalette2 Ceiling;
    internal BlockPalette2 Door;
    internal BlockPalette2 Window;
    internal BlockPalette2 Ramp;
    internal BlockPalette2 Stairs;
    internal BlockPalette2 Cover;
    internal BlockPalette2 Hazard;
    internal BlockPalette2 Decor;
    internal BlockPalette2 Light;
    internal BlockPalette2 Liquid;
    internal BlockPalette2 Pickup;
    internal System.Collections.Generic.List<BlockPalette2> Spawn;

    // Which block types each named category holds is not in the tree: the categories stay empty, and Blocks holds one
    // palette of every block type isBlockValid admits.
    internal BlockPalette()
    {
        // The category palettes must exist before the loop below, because isBlockValid reads
        // Cover, Hazard, Liquid and Pickup for every candidate type.
        this.Floor = new BlockPalette2();
        this.Wall = new BlockPalette2();
        this.Ceiling = new BlockPalette2();
        this.Door = new BlockPalette2();
        this.Window = new BlockPalette2();
        this.Ramp = new BlockPalette2();
        this.Stairs = new BlockPalette2();
        this.Cover = new BlockPalette2();
        this.Hazard = new BlockPalette2();
        this.Decor = new BlockPalette2();
        this.Light = new BlockPalette2();
        this.Liquid = new BlockPalette2();
        this.Pickup = new BlockPalette2();
        this.Spawn = new System.Collections.Generic.List<BlockPalette2>();
        BlockPalette2 all = new BlockPalette2();
        // i runs from 0 to 254 and the added type is i + 1, so the candidates are byte values 1
        // through 255 and value 0 is never offered. For example i = 0 tests and adds type 1, and i
        // = 254 tests and adds type 255.
        for (int i = 0; i < 255; i++)
        {
            if (this.isBlockValid(i))
                all.BlockTypes.Add((WeldaVo.Guncraft.model.BlockType)(byte)(i + 1));
        }
        this.Blocks = new System.Collections.Generic.List<BlockPalette2> { all };
    }

    /// <summary>
    /// Takes the loop index, not the block type, and applies the same + 1 shift as the constructor,
    /// so both refer to the same type. It rejects the two deprecated types and XYZ_Maximum, and the
    /// special types listed below; every other type is valid.
    /// </summary>
    private bool isBlockValid(int intBlockType)
    {
        WeldaVo.Guncraft.model.BlockType tempType = (WeldaVo.Guncraft.model.BlockType)(byte)((byte)intBlockType + 1);
        if (tempType != WeldaVo.Guncraft.model.BlockType.XYZ_DeprecatedOne)
        {
            switch (tempType)
            {
                case WeldaVo.Guncraft.model.BlockType.XYZ_DeprecatedTwo:
                case WeldaVo.Guncraft.model.BlockType.XYZ_Maximum:
                    return false;
            }

            // Team, solid-color, muzzle-flash, gun-handle and checkpoint types are rejected for
            // everyone; types listed in the Cover, Hazard, Liquid or Pickup palettes are rejected
            // only when GameSession.IsPreorderOwner is false.
            if ((!GameSession.IsPreorderOwner && (this.Cover.BlockTypes.Contains(tempType) || this.Hazard.BlockTypes.Contains(tempType) || this.Liquid.BlockTypes.Contains(tempType) || this.Pickup.BlockTypes.Contains(tempType))) || (tempType == WeldaVo.Guncraft.model.BlockType.XYZ_RedTeamBlock || tempType == WeldaVo.Guncraft.model.BlockType.XYZ_BlueTeamBlock || tempType == WeldaVo.Guncraft.model.BlockType.XYZ_SolidColorGC || tempType == WeldaVo.Guncraft.model.BlockType.XYZ_MuzzleFlash || tempType == WeldaVo.Guncraft.model.BlockType.XYZ_GunHandle || tempType == WeldaVo.Guncraft.model.BlockType.XYZ_Checkpoint))
            {
                return false;
            }else { return true; }
        }
        return false;
    }
}
/// <summary>
/// Model whose world transform is a rotation about the vertical axis by spinAngle followed by a
/// move to Position.
/// </summary>
internal sealed class RotatingBody : SpinningModel
{
    /// <summary>
    /// Angle in radians for Matrix.CreateRotationY; Initialize resets it to zero and GetWorldMatrix
    /// only reads it.
    /// </summary>
    internal float spinAngle;
    internal override void Initialize(ItemDefinition item)
    {
        base.Initialize(item);
        spinAngle = 0f;
    }
    /// <summary>
    /// With XNA's row-vector convention, rotation * translation turns the model about its own
    /// origin and then places it; the reverse order would swing it around the world origin instead.
    /// </summary>
    internal override Matrix GetWorldMatrix(GameTime gameTime)
    {
        Matrix rotation = Matrix.CreateRotationY(this.spinAngle);
        return rotation * Matrix.CreateTranslation(this.Position);
    }
}
/// <summary>
/// Immutable layout settings; the constructor stores its arguments and derives Count from the total
/// and the stride.
/// </summary>
internal sealed class ArenaLayout
{
    internal readonly bool HasNoAmmo;
    internal readonly int InitialCooldown;
    internal readonly int Stride;
    internal readonly int Offset;
    internal readonly bool Repeat;
    internal readonly int Count;
    internal readonly bool Visible;
    /// <summary>
    /// Count is the total divided by three strides with integer division, or the total itself when
    /// the stride is zero, which also avoids dividing by zero. For example total 90 with stride 5
    /// gives 90 / 15 = 6, and total 100 with stride 5 also gives 6 because the remainder is
    /// dropped.
    /// </summary>
    internal ArenaLayout(bool enabled, int total, int stride, int offset, bool repeat, bool visible)
    {
        // The enabled argument is stored in HasNoAmmo and the total in InitialCooldown.
        HasNoAmmo = enabled;
        InitialCooldown = total;
        Stride = stride;
        Offset = offset;
        Repeat = repeat;
        if (Stride == 0)
        {
            Count = InitialCooldown;
        }
        else
        {
            Count = InitialCooldown / (Stride * 3);
        }
        Visible = visible;
    }
}

/// <summary>
/// Particle preset for short sparks: up to 200 particles living half a second each, white from
/// start to end, with a slight downward gravity and no rotation.
/// </summary>
internal sealed class SparkEmitterConfig : EffectConfigBase
{
    protected override void InitializeSettings(ParticleSettings settings)
    {
        // The texture name comes from the resource string table rather than from a literal.
        settings.TextureName = ResourceStrings.ResolveString(474043151);
        settings.MaxParticles = 200;
        settings.Lifetime = TimeSpan.FromSeconds(0.5);
        settings.MinSpeed = 0f;
        settings.MaxSpeed = 2f;
        settings.Damping = -1f;
        settings.Scale = 1f;
        settings.Gravity = new Vector3(0f, -1f, 0f);
        settings.Turbulence = 0f;
        settings.StartColor = Color.White;
        settings.EndColor = Color.White;
        settings.MinRotation = 0f;
        settings.MaxRotation = 0f;
        settings.FadeInStart = 0.5f;
        settings.FadeInEnd = 0.5f;
        settings.FadeOutStart = 0.5f;
        settings.FadeOutEnd = 0.5f;
        // Additive blending adds each particle's color onto what is already drawn, so overlapping
        // sparks get brighter and never darken the scene.
        settings.Blend = BlendState.Additive;
    }
}
/// <summary>
/// Spawn mode that grants bonus points and a shotgun as secondary weapon on pickup and takes them
/// back on drop; unlike PistolSpawnMode it acts on every player, not only the local one.
/// </summary>
internal sealed class ShotgunSpawnMode : Entity
{
    internal ShotgunSpawnMode(
        VehicleKind kind,
        string name,
        int cost,
        string description,
        bool unlocked
    ) : base(kind, name, cost, description, unlocked)
    {
        this.SetEnabled(true);
        // Starts enabled, with a respawn time of 180 seconds and a stock cap of 700.
        this.respawnSeconds = 180f;
        this.maxStock = 700u;
    }
    /// <summary>
    /// Sets the bonus fields and stops sprinting before handing the player a new shotgun
    /// WeaponInstance, then runs the base pickup last, after the player's state has already
    /// changed.
    /// </summary>
    internal override void SendPickupRequest(PlayerCharacter player, bool notify)
    {
        player.BonusPoints = 400;
        player.BonusRatio = 0.4f;
        player.HasBonus = true;
        player.IsSprinting = false;
        player.SecondaryWeapon = new WeaponInstance(WeaponKind.XYZ_Shotgun, player);
        player.Animator.SetWeaponType(WeaponKind.XYZ_Pistol);
        base.SendPickupRequest(player, notify);
    }
    /// <summary>
    /// Undoes the pickup in order: bonus fields to zero, loadout reset, this mode's slot cleared
    /// for the player, then the base drop.
    /// </summary>
    internal override void SendDropRequest(PlayerCharacter player)
    {
        player.BonusPoints = 0;
        player.BonusRatio = 0f;
        player.HasBonus = false;
        player.ResetLoadout();
        this.ClearSlot(player);
        base.SendDropRequest(player);
    }
}
/// <summary>
/// Login menu; building it logs out any previous session, so it always starts from a signed-out
/// state.
/// </summary>
internal sealed class MainMenuScreen : MenuScreen3
{
    public TextInputField UsernameBox;
    public TextInputField PasswordBox;
    public IconLabel RememberBox;
    /// <summary>
    /// Text drawn under the title, where null shows nothing. The version check and login results
    /// set it, and any key press clears it.
    /// </summary>
    private string statusMessage;
    /// <summary>
    /// True when a remembered display name existed at construction; it sets the starting state of
    /// the remember toggle.
    /// </summary>
    private readonly bool rememberUsername;
    /// <summary>
    /// The remembered name that prefills the username box; SaveUsername compares against it to
    /// decide whether anything needs saving.
    /// </summary>
    private readonly string savedUsername = string.Empty;
    /// <summary>
    /// Stays empty when the update query throws, which makes the version check below hide the login
    /// items.
    /// </summary>
    private string latestVersion = string.Empty;
    internal MainMenuScreen() : base(ResourceStrings.ResolveString(474061708))
    {
        this.Menu.ListPosition.Y = 100f;
        this.ScrollUpFactor = 1;
        // Logs out, leaves chat, and clears user info and the preorder flag before any menu item
        // exists, so nothing from an earlier login carries into this screen.
        GameState2.LogoutUser();
        if (GameSession.ChatSession != null)
        {
            GameSession.ChatSession.Quit(ResourceStrings.ResolveString(474043599));
        }
        GameSession.UserInfo = null;
        GameSession.IsPreorderOwner = false;
        // From here on any key clears the status message; ResetFocus and the name-entry item
        // remove this handler again.
        KeyInput.AddKeyHandler(this.OnKeyPressed);
        try
        {
            NetworkDiagnostics.LogHostAddresses();
            // The client is disposed in finally, so it is released even when the version query
            // throws; the outer catch only logs, leaving latestVersion empty.
            UpdatesClient updatesClient = new UpdatesClient(ResourceStrings.ResolveString(474079146), GameState2.GetClientDataPath());
            try
            {
                this.latestVersion = updatesClient.GetPlatformVersion(GuncraftDataService.UserInfo.Client.Desura);
            }
            finally
            {
                ((System.IDisposable)updatesClient).Dispose();
            }
        }
        catch (System.Exception exception)
        {
            GameState2.Log.Write(ResourceStrings.ResolveString(474043608));
            GameState2.Log.Write(exception);
        }
        // A non-empty remembered display name prefills the username box and turns the remember
        // toggle on.
        if (!String.IsNullOrEmpty(GameSession.DisplayName))
        {
            this.savedUsername = GameSession.DisplayName;
            this.rememberUsername = true;
        }
        this.UsernameBox = this.AddButton(GameContext.WithSuffix(ResourceStrings2.ResourceText1233()).ToUpper(GameSession.GetCulture()), this.savedUsername, this.OnLoginSelected);
        this.PasswordBox = this.AddButton(GameContext.WithSuffix(ResourceStrings2.ResourceText890()).ToUpper(GameSession.GetCulture()), string.Empty, this.OnLoginSelected);
        this.PasswordBox.IsMasked = true;
        // The toggle's state is its ShowIcon flag, flipped on each click and read later by
        // SaveUsername.
        this.RememberBox = this.AddToggle(GameContext.WithSuffix(ResourceStrings2.ResourceText1050()).ToUpper(GameSession.GetCulture()), this.rememberUsername, (sender, e) =>
        {
            this.RememberBox.ShowIcon = !this.RememberBox.ShowIcon;
        });
        MenuItem websiteItem;
        MenuItem upgradeItem;
        MenuItem nameItem;
        MenuItem continueItem;
        MenuItem backItem;
        MenuItem loginItem = this.AddItem(ResourceStrings2.ResourceText750().ToUpper(GameSession.GetCulture()), this.OnLoginSelected);
        MenuItem offlineItem = this.AddItem(ResourceStrings2.ResourceText996().ToUpper(GameSession.GetCulture()), this.OnOfflineSelected);
        websiteItem = this.AddItem(ResourceStrings2.ResourceText628().ToUpper(GameSession.GetCulture()), (sender, e) =>
        {
            GameContext.OpenUrl(ResourceStrings.ResolveString(474043414));
        });
        upgradeItem = this.AddItem(ResourceStrings2.ResourceText1225().ToUpper(GameSession.GetCulture()), (sender, e) =>
        {
            // The upgrade and name-entry screens receive whatever the text boxes hold at click
            // time.
            AccountUpgradeScreen upgradeScreen = new AccountUpgradeScreen(this.UsernameBox.Text, this.PasswordBox.Text);
            this.GetScreenManager().AddScreen(upgradeScreen, e.GetPlayerIndex());
        });
        nameItem = this.AddItem(ResourceStrings2.ResourceText1028().ToUpper(GameSession.GetCulture()), (sender, e) =>
        {
            NameEntryScreen nameScreen = new NameEntryScreen(this.UsernameBox.Text);
            this.GetScreenManager().AddScreen(nameScreen, e.GetPlayerIndex());
            KeyInput.RemoveKeyHandler(this.OnKeyPressed);
        });
        continueItem = this.AddItem(ResourceStrings2.ResourceText917().ToUpper(GameSession.GetCulture()), this.OnContinueSelected);
        backItem = this.AddItem(ResourceStrings2.ResourceText970().ToUpper(GameSession.GetCulture()), this.OnBackRequested);
        // The secondary items are shifted by 150; when login is hidden, continue and back are
        // moved back to offset 0.
        websiteItem.Offset = upgradeItem.Offset = nameItem.Offset = continueItem.Offset = backItem.Offset = 150;
        // Login is hidden when the version is blank, when the newest version is more than 0.02
        // above this build, or when the service returned a marker string. new decimal(2, 0, 0,
        // false, 2) is 2 at scale 2, that is 0.02. For example latest 1.25 against this build's
        // 1.20 gives 0.05, above 0.02, so login is hidden; 1.21 gives 0.01 and login stays.
        if (TextUtility.IsBlank(this.latestVersion) || Convert.ToDecimal(this.latestVersion.Trim(), CultureInfo.InvariantCulture.NumberFormat) - Convert.ToDecimal(GameState2.GetShortVersion(), CultureInfo.InvariantCulture.NumberFormat) > new decimal(2, 0, 0, false, 2) || this.latestVersion == ResourceStrings.ResolveString(474043557))
        {
            // The marker string gets its own message; every other hiding case, including a failed
            // update query, shows the generic update message.
            if (this.latestVersion == ResourceStrings.ResolveString(474043557))
            {
                this.statusMessage = ResourceStrings.ResolveString(474043566);
            }
            else
            {
                this.statusMessage = ResourceStrings2.ResourceText819();
            }
            this.Menu.RemoveItem(loginItem);
            this.Menu.RemoveItem(offlineItem);
            this.Menu.RemoveItem(this.UsernameBox);
            this.Menu.RemoveItem(this.PasswordBox);
            this.Menu.RemoveItem(this.RememberBox);
            this.Menu.RemoveItem(websiteItem);
            this.Menu.RemoveItem(upgradeItem);
            this.Menu.RemoveItem(nameItem);
            // Unhooking OnLoginSelected from both text boxes keeps them from starting a login once
            // they are off the menu.
            this.UsernameBox.RemoveSelected(this.OnLoginSelected);
            this.PasswordBox.RemoveSelected(this.OnLoginSelected);
            continueItem.Offset = backItem.Offset = 0;
        }
        else
        {
            this.statusMessage = null;
            // With login available, editing starts in the username box.
            this.UsernameBox.BeginEdit();
        }
    }
    /// <summary>
    /// The status set during construction is wrapped here with the screen manager's font to the
    /// list's X position minus 40 pixels, and the lines are joined with a separator string.
    /// </summary>
    internal override void LoadContent()
    {
        base.LoadContent();
        if (this.statusMessage != null)
        {
            this.statusMessage = String.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.statusMessage, this.Menu.ListPosition.X - 40f));
        }
    }
    /// <summary>
    /// Sends the password in a one-element array with the username; a returned client id means
    /// success. The following steps run in order: save the name, copy it into the profile, start
    /// authentication, store the client id, load profile data, continue. If a later step throws,
    /// the earlier ones stay done and the general catch reports an error.
    /// </summary>
    private void OnLoginSelected(object sender, ClickEventArgs e)
    {
        string[] credentials = new string[1];
        credentials[0] = this.PasswordBox.Text;
        try
        {
            string clientId = AccountService.Call(ServiceMethod.Login, this.UsernameBox.Text, credentials, null);
            this.SaveUsername();
            ClassDescriptor lastProfile = GameSession.Profile;
            ClassDescriptor profile = GameSession.Profile;
            string username = this.UsernameBox.Text;
            profile.Username = username;
            lastProfile.LastLoginName = username;
            AuthenticationService.Start(clientId);
            GameState2.ClientId = clientId;
            GameSession.LoadProfileData();
            this.OnContinueSelected(sender, e);
        }
        catch (FaultException<GuncraftDataService.DataServiceCustomException> fault)
        {
            // This typed fault catch must stay ahead of the general one, since C# rejects a
            // general catch placed before a more specific one.
            GuncraftDataService.DataServiceCustomException.Error error = fault.Detail.ErrorType;
            switch (error)
            {
                // Wrong username and wrong password share one message, so the reply does not say
                // which part failed.
                case GuncraftDataService.DataServiceCustomException.Error.InvalidUsername:
                case GuncraftDataService.DataServiceCustomException.Error.InvalidPassword:
                    this.statusMessage = ResourceStrings2.ResourceText672();
                    break;
                // The password box is cleared and the reset screen pushed on top; this screen
                // stays underneath with no status.
                case GuncraftDataService.DataServiceCustomException.Error.PasswordResetRequired:
                    {
                        PasswordResetScreen resetScreen = new PasswordResetScreen(this.UsernameBox.Text, this.PasswordBox.Text);
                        this.PasswordBox.Text = string.Empty;
                        this.GetScreenManager().AddScreen(resetScreen, PlayerIndex.One);
                        this.statusMessage = null;
                        break;
                    }
                case GuncraftDataService.DataServiceCustomException.Error.GameKeyNoLongerValid:
                    this.statusMessage = ResourceStrings2.ResourceText591();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UserHasBeenBanned:
                    this.statusMessage = ResourceStrings2.ResourceText008();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.UserTemporarilyBanned:
                    // Temporary bans insert the fault's detail message into the localized format
                    // string.
                    this.statusMessage = string.Format(ResourceStrings2.ResourceText009(), fault.Detail.Message);
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.NoGameKeyOnAccount:
                    this.statusMessage = ResourceStrings2.ResourceText849();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.IPAddressBanned:
                    this.statusMessage = ResourceStrings2.ResourceText682();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.IPAddressTemporarilyBanned:
                    this.statusMessage = string.Format(ResourceStrings2.ResourceText683(), fault.Detail.Message);
                    break;
                // Replaces this screen with a LoginScreen carrying the entered credentials instead
                // of stacking on top of it.
                case GuncraftDataService.DataServiceCustomException.Error.UsernameChangeRequired:
                    {
                        LoginScreen loginScreen = new LoginScreen(this.UsernameBox.Text, this.PasswordBox.Text);
                        this.GetScreenManager().AddScreen(loginScreen, this.GetControllingPlayer());
                        this.GetScreenManager().RemoveScreen(this);
                        this.statusMessage = null;
                        break;
                    }
                case GuncraftDataService.DataServiceCustomException.Error.UserAlreadyLoggedIn:
                    this.statusMessage = ResourceStrings2.ResourceText1228();
                    break;
                case GuncraftDataService.DataServiceCustomException.Error.NotARetailGameKey:
                    // Opens a web page before setting the message.
                    GameContext.OpenUrl(ResourceStrings.ResolveString(474044374));
                    this.statusMessage = ResourceStrings2.ResourceText073();
                    break;
                // Any other error code gets the generic message, and the fault is written to the
                // log and flushed.
                default:
                    this.statusMessage = ResourceStrings2.ResourceText507();
                    GameState2.Log.Write(ResourceStrings.ResolveString(474044412));
                    GameState2.Log.Write(fault);
                    GameState2.Log.Flush();
                    break;
            }
        }
        catch (System.Exception exception)
        {
            this.statusMessage = ResourceStrings2.ResourceText507();
            GameState2.Log.Write(ResourceStrings.ResolveString(474044322));
            GameState2.Log.Write(exception);
            GameState2.Log.Flush();
        }
        // Wraps the message the catch blocks set, as LoadContent does for the first one; a null
        // message, as in the reset and username-change cases, is left alone.
        if (this.statusMessage != null)
        {
            this.statusMessage = string.Join(ResourceStrings.ResolveString(474074340), GameSession.WrapText(this.GetScreenManager().GetFont(), this.statusMessage, this.Menu.ListPosition.X - 40f));
        }
    }
    /// <summary>
    /// Shared by the continue item and a successful login: marks approved guns, pushes the next
    /// main menu and exits this screen.
    /// </summary>
    private void OnContinueSelected(object sender, ClickEventArgs e)
    {
        GameSession.MarkApprovedGuns();
        MainMenuScreen2 menuScreen = new MainMenuScreen2();
        this.GetScreenManager().AddScreen(menuScreen, e.GetPlayerIndex());
        this.ExitScreen();
    }
    /// <summary>
    /// Opens the setup screen on top with the typed credentials, without exiting this screen.
    /// </summary>
    private void OnOfflineSelected(object sender, ClickEventArgs e)
    {
        GameSetupScreen2 setupScreen = new GameSetupScreen2(this.UsernameBox.Text, this.PasswordBox.Text, this.GetScreenManager().GetFont());
        this.GetScreenManager().AddScreen(setupScreen, e.GetPlayerIndex());
    }
    /// <summary>
    /// Saves only when the typed name differs from the remembered one, so a changed toggle with an
    /// unchanged name saves nothing. With the toggle on, the name becomes the display name and
    /// profile username; otherwise the display name is cleared. Both paths then call
    /// SubscribeToServer.
    /// </summary>
    private void SaveUsername()
    {
        if (this.UsernameBox != null && this.UsernameBox.Text != this.savedUsername)
        {
            if (this.RememberBox.ShowIcon)
            {
                ClassDescriptor profile = GameSession.Profile;
                string username = this.UsernameBox.Text;
                GameSession.DisplayName = username;
                profile.Username = username;
                GameSession.SubscribeToServer();
                return;
            }
            GameSession.DisplayName = string.Empty;
            GameSession.SubscribeToServer();
        }
    }
    /// <summary>
    /// Back asks for confirmation; only the confirm event closes the window.
    /// </summary>
    protected override void HandleBack(PlayerIndex playerIndex)
    {
        EventBridge confirmQuit = new EventBridge(ResourceStrings2.ResourceText383(), ResourceStrings2.ResourceText1274(), ResourceStrings2.ResourceText839());
        confirmQuit.AddTriggered((sender, e) =>
        {
            GameContext.GetGame().CloseWindow(false);
        });
        this.GetScreenManager().AddScreen(confirmQuit, playerIndex);
    }
    /// <summary>
    /// The status text is drawn in its own sprite batch before base.Draw3, so the menu is drawn
    /// after it.
    /// </summary>
    internal override void Draw3(GameTime gameTime)
    {
        SpriteBatch spriteBatch = this.GetScreenManager().GetSpriteBatch();
        spriteBatch.Begin();
        this.DrawStatus(spriteBatch);
        spriteBatch.End();
        base.Draw3(gameTime);
    }
    private void DrawStatus(SpriteBatch spriteBatch)
    {
        SpriteFont font = this.GetScreenManager().GetFont();
        if (this.statusMessage != null)
        {
            // The text is centered on Position.X, two title-font lines below the screen position,
            // and moves with ScrollOffset.
            SpriteHelper.DrawCenteredLines(spriteBatch, font, this.statusMessage, new Vector2(this.Position.X, this.Position.Y + this.TitleFont.LineSpacing * 2 + this.ScrollOffset), Color.White, null);
        }
    }
    /// <summary>
    /// Any key clears the status, so an old error disappears as soon as the user types again.
    /// </summary>
    private void OnKeyPressed(Keys key)
    {
        this.statusMessage = null;
    }
    /// <summary>
    /// Removes the key handler registered in the constructor before the base reset.
    /// </summary>
    internal override void ResetFocus()
    {
        KeyInput.RemoveKeyHandler(this.OnKeyPressed);
        base.ResetFocus();
    }
}
/// <summary>
/// Vehicle movement: OnUpdated turns held keys into moveInput and body tilt, and ApplyGravity
/// integrates that input, gravity and drag into velocity and position and resolves collisions.
/// </summary>
internal sealed class PlayerMover : PhysicsBody
{
    /// <summary>
    /// Whether any movement key was held last frame; a change starts or stops the engine sound once
    /// per transition.
    /// </summary>
    private bool wasMoving;
    /// <summary>
    /// Fractional boost drain kept between frames, so small per-frame amounts still subtract whole
    /// units over time.
    /// </summary>
    private float boostDrainCarry;
    /// <summary>
    /// Input force summed during one frame; ApplyGravity rotates it by yaw, uses it and resets it
    /// to zero.
    /// </summary>
    private Microsoft.Xna.Framework.Vector3 moveInput = Microsoft.Xna.Framework.Vector3.Zero;
    internal PlayerMover(Door door, PlayerCharacter player = null) : base(door, player)
    {
        // MoveSpeed is the input force per pressed key before rotation; AirDrag scales the
        // velocity-proportional drag in ApplyGravity.
        this.MoveSpeed = 17.5f;
        this.AirDrag = 0.85f;
    }
    internal override void Update(GameTime gameTime, bool handleInput)
    {
        // Alpha and Scale are zeroed each frame and set again only while a direction key is held,
        // so they fall back to zero on release.
        this.Owner2.Alpha = 0f;
        this.Owner2.Scale = 0f;
        if (this.Owner2.GetDriver() == GameContext.Session.GetLocalPlayer())
        {
            // The local driver's vehicle faces where the camera looks, wrapped to the range -π to
            // π.
            this.Owner2.Yaw = MathHelper.WrapAngle(GameContext.Session.Camera.GetYaw());
        }
        // Input reaches the base update only when the caller allows it and the owner, if there is
        // one, is not blocking input.
        base.Update(gameTime, handleInput && (this.Owner == null || !this.Owner.IsInputBlocked()));
        // When all three components are under 0.01 in size, velocity snaps to zero, so drag cannot
        // leave the vehicle creeping forever.
        if (Math.Abs(this.Owner2.Velocity.X) < 0.01f && Math.Abs(this.Owner2.Velocity.Y) < 0.01f && Math.Abs(this.Owner2.Velocity.Z) < 0.01f)
        {
            this.Owner2.Velocity = Microsoft.Xna.Framework.Vector3.Zero;
        }
    }
    /// <summary>
    /// Opposite keys cancel in moveInput but still count as moving, so the engine sound keeps
    /// playing. With forward and back both held, the later check wins Scale; left wins Alpha over
    /// right the same way.
    /// </summary>
    protected internal override void OnUpdated(GameTime gameTime, Microsoft.Xna.Framework.Vector3 position)
    {
        bool moving = false;
        if (InputBindings.IsBinding6PressedAlt())
        {
            moving = true;
            this.moveInput += Microsoft.Xna.Framework.Vector3.Forward * this.MoveSpeed;
            this.Owner2.Scale = 0.20943952f;
        }
        if (InputBindings.IsBinding9PressedAlt())
        {
            moving = true;
            this.moveInput += Microsoft.Xna.Framework.Vector3.Backward * this.MoveSpeed;
            this.Owner2.Scale = -0.20943952f;
        }
        if (InputBindings.IsBinding8Pressed())
        {
            moving = true;
            this.moveInput += Microsoft.Xna.Framework.Vector3.Right * this.MoveSpeed;
            this.Owner2.Alpha = -0.20943952f;
        }
        if (InputBindings.IsBinding7Pressed())
        {
            moving = true;
            this.moveInput += Microsoft.Xna.Framework.Vector3.Left * this.MoveSpeed;
            this.Owner2.Alpha = 0.20943952f;
        }
        // Boost doubles this frame's input. In a started race with more than 5 life it costs life;
        // otherwise it applies only while GameState.IsPaused is true.
        if (InputBindings.IsBinding10Pressed())
        {
            if (GameState.Session.Mode == GameMode.Race && GameState.Session.IsStarted && GameContext.Session.GetLocalPlayer().RemainingLife > 5)
            {
                // Only racers who are not eliminated, paused or spectating are ranked; if the
                // local player is filtered out, neither boost nor drain applies.
                List<PlayerCharacter> racers = new List<PlayerCharacter>();
                foreach (PlayerCharacter racer in GameContext.Session.Players.Values)
                {
                    if (!racer.IsEliminated && !racer.IsPaused && racer.Team != Team.XYZ_Spectator)
                    {
                        racers.Add(racer);
                    }
                }
                HudRenderer.SortPlayers(GameMode.Race, racers);
                for (int rank = 0; rank < racers.Count; rank++)
                {
                    if (racers[rank] == GameContext.Session.GetLocalPlayer())
                    {
                        this.moveInput *= 2f;
                        // Drain per second falls with sorted index: 12.5 plus a share of 37.5 for
                        // each racer after this one. With 4 racers, index 0 drains 12.5 + 3 ×
                        // 9.375 = 40.625 per second and index 3 drains 12.5. At 60 frames per
                        // second index 0 adds about 0.677 per frame; the integer part is taken and
                        // the rest carried, so life drops by 1 about two frames in three.
                        float drain = 12.5f + (racers.Count - rank - 1) * (37.5f / racers.Count);
                        this.boostDrainCarry += drain * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        int drained = (int)this.boostDrainCarry;
                        this.boostDrainCarry -= drained;
                        // Boosting never takes life below 5, matching the entry check.
                        GameContext.Session.GetLocalPlayer().RemainingLife = Math.Max(GameContext.Session.GetLocalPlayer().RemainingLife - drained, 5);
                        GameContext.Session.GetLocalPlayer().IsCountingDown = false;
                    }
                }
            }
            else if (GameState.IsPaused)
            {
                this.moveInput *= 2f;
            }
        }
        // Sounds change only on transitions between moving and stopped, not every frame; bikes use
        // their own sound.
        if (moving && !this.wasMoving)
        {
            if (this.Owner2 is AttackBike)
            {
                this.Owner.Batcher.StartBikeSound();
            }
            else
            {
                this.Owner.Batcher.StartEngineSound();
            }
        }
        else if (this.wasMoving && !moving)
        {
            if (this.Owner2 is AttackBike)
            {
                this.Owner.Batcher.StopBikeSound();
            }
            else
            {
                this.Owner.Batcher.StopEngineSound();
            }
        }
        this.wasMoving = moving;
    }
    /// <summary>
    /// Runs the whole physics step: rotate input by yaw, add or subtract gravity from blocks under
    /// and ahead of the vehicle, integrate velocity and position, then push out of other units and
    /// world geometry and clamp. The world matrix is read once at the start, so collision probes
    /// later in the method use the transform from before this frame's move.
    /// </summary>
    internal override void ApplyGravity(float elapsed)
    {
        Vector3 move = Vector3.Transform(this.moveInput, Matrix.CreateRotationY(this.Owner2.Yaw));
        Matrix world = this.Owner2.GetWorldMatrix();
        if (this.Owner2.GetDriver() != null)
        {
            // The ahead probe sits 1.5 units along local -Z, XNA's forward, and 0.65 units below
            // the vehicle.
            BlockState below = WorldManager.GetBlockAt(this.Owner2.Position - Vector3.Up * 0.65f);
            BlockState ahead = WorldManager.GetBlockAt(Vector3.Transform(new Vector3(0f, -0.65f, -1.5f), world));
            // On Up blocks in a race, vertical velocity is set directly to a third of gravity,
            // positive while the binding is held and negative otherwise, and vertical input is
            // dropped.
            if (GameState.Session.Mode == GameMode.Race && (WorldManager.GetBlockAt(this.Owner2.GetDriver().GetHeadPosition()).Type == BlockType.Up || WorldManager.GetBlockAt(this.Owner2.GetDriver().GetPosition()).Type == BlockType.Up))
            {
                if (InputBindings.IsBinding11Pressed())
                {
                    this.Owner2.Velocity.Y = PhysicsBody.GravityAcceleration / 3f;
                }
                else
                {
                    this.Owner2.Velocity.Y = -PhysicsBody.GravityAcceleration / 3f;
                }
                move.Y = 0f;
            }
            else if (!TileTable.Tiles[(byte)below.Type].ShowGrid && below.Type != BlockType.XYZ_Water && !TileTable.Tiles[(byte)ahead.Type].ShowGrid && ahead.Type != BlockType.XYZ_Water)
            {
                // When neither the block below nor the one ahead is a grid-showing tile or water,
                // gravity scaled by the session's factor is added to the input.
                move.Y = move.Y + PhysicsBody.GravityAcceleration * GameState.Session.GravityScale;
            }
            else
            {
                // Otherwise the probes are repeated at the shallower depth of 0.5; if either hits
                // a grid-showing tile or water, gravity is subtracted instead. If only the deeper
                // 0.65 probe hit, move.Y is left unchanged.
                below = WorldManager.GetBlockAt(this.Owner2.Position - Vector3.Up * 0.5f);
                bool submerged = TileTable.Tiles[(byte)below.Type].ShowGrid || below.Type == BlockType.XYZ_Water;
                if (!submerged)
                {
                    ahead = WorldManager.GetBlockAt(Vector3.Transform(new Vector3(0f, -0.5f, -1.5f), world));
                    submerged = TileTable.Tiles[(byte)ahead.Type].ShowGrid || ahead.Type == BlockType.XYZ_Water;
                }
                if (submerged)
                {
                    move.Y = move.Y - PhysicsBody.GravityAcceleration * GameState.Session.GravityScale;
                }
            }
        }
        else if (!TileTable.Tiles[(byte)WorldManager.GetBlockAt(this.Owner2.Position - Vector3.Up * 0.1f).Type].ShowGrid && WorldManager.GetBlockAt(this.Owner2.Position - Vector3.Up * 0.1f).Type != BlockType.XYZ_Water)
        {
            // Without a driver, a single probe 0.1 below decides whether gravity is added; nothing
            // is ever subtracted on this path.
            move.Y = move.Y + PhysicsBody.GravityAcceleration * GameState.Session.GravityScale;
        }
        // Drag is proportional to velocity, so under constant input speed settles where move
        // equals AirDrag times velocity: one forward key of 17.5 settles horizontal speed near
        // 17.5 / 0.85 ≈ 20.6.
        Vector3 acceleration = move - this.AirDrag * this.Owner2.Velocity;
        this.Owner2.Velocity += acceleration * elapsed;
        // Cleared here so this frame's input is not applied again next frame; OnUpdated refills
        // it.
        this.moveInput = Microsoft.Xna.Framework.Vector3.Zero;
        this.Owner2.Position += this.Owner2.Velocity * elapsed;
        // Pushing away from overlapping units comes before the world check, and only one unit
        // overlap is resolved per frame.
        Vector3 push = this.ComputeCollisionPush();
        if (push != Microsoft.Xna.Framework.Vector3.Zero)
        {
            this.Owner2.Position -= push;
        }
        bool collided = false;
        Vector3 contact = Microsoft.Xna.Framework.Vector3.Zero;
        // Only the first hitbox that touches the world gives a normal; the loop stops there.
        foreach (Hitbox hitbox in this.Owner2.OverlayPrimitives)
        {
            Microsoft.Xna.Framework.Vector3? normal = WorldManager.GetSphereContactNormal(hitbox.Bounds.Transform(world), this.IsEnabled);
            if (normal.HasValue)
            {
                collided = true;
                contact += normal.Value;
                break;
            }
        }
        if (collided)
        {
            // The reflection runs when moving into the contact, or when the contact points down
            // while vertical velocity is exactly zero. It subtracts 1.2 times the velocity along
            // the normal: 10 along it becomes 10 − 12 = −2, a rebound at a fifth of the speed.
            if (Microsoft.Xna.Framework.Vector3.Dot(contact, this.Owner2.Velocity) > 0f || contact.Y < 0f && this.Owner2.Velocity.Y == 0f)
            {
                this.Owner2.Position -= contact;
                Vector3 direction = Microsoft.Xna.Framework.Vector3.Normalize(contact);
                this.Owner2.Velocity -= direction * 2f * 0.6f * Microsoft.Xna.Framework.Vector3.Dot(this.Owner2.Velocity, direction);
            }
        }
        {
            Microsoft.Xna.Framework.Vector3 clamped;
            // TryClampPosition has the final say on position after all pushes.
            if (this.TryClampPosition(this.Owner2.Position, this.Owner2.Velocity, out clamped))
            {
                this.Owner2.Position = clamped;
            }
        }
    }
    protected internal override void OnMoved(Microsoft.Xna.Framework.Vector3 position, GameTime gameTime)
    {
    }
    /// <summary>
    /// Returns the push for the first overlapping hitbox pair found: a vector from this sphere's
    /// center toward the other's whose length is the overlap, which ApplyGravity subtracts to move
    /// away. Radii 1 and 1 with centers 1.5 apart give a push of length 0.5. Flag carriers and this
    /// vehicle itself are skipped, and no overlap gives zero.
    /// </summary>
    internal Microsoft.Xna.Framework.Vector3 ComputeCollisionPush()
    {
        Microsoft.Xna.Framework.Matrix world = this.Owner2.GetWorldMatrix();
        Microsoft.Xna.Framework.Matrix otherWorld;
        Microsoft.Xna.Framework.BoundingSphere sphere;
        Microsoft.Xna.Framework.BoundingSphere otherSphere;
        foreach (Unit unit in GameContext.Session.Camera2.Values)
        {
            if (object.ReferenceEquals(unit, this.Owner2) || unit is FlagCarrier)
            {
                continue;
            }
            otherWorld = unit.GetWorldMatrix();
            foreach (Hitbox hitbox in this.Owner2.OverlayPrimitives)
            {
                sphere = hitbox.Bounds.Transform(world);
                foreach (Hitbox otherHitbox in unit.OverlayPrimitives)
                {
                    otherSphere = otherHitbox.Bounds.Transform(otherWorld);
                    if (sphere.Intersects(otherSphere))
                    {
                        return Microsoft.Xna.Framework.Vector3.Normalize(otherSphere.Center - sphere.Center) * (sphere.Radius + otherSphere.Radius - Microsoft.Xna.Framework.Vector3.Distance(sphere.Center, otherSphere.Center));
                    }
                }
            }
        }
        return Microsoft.Xna.Framework.Vector3.Zero;
    }
}
