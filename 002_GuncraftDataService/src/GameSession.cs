/*
 * Holds client-wide session state in static fields: settings, social lists, cached clan tags,
 * approved custom content and private chat conversations. Clan members, friends and clan tags are
 * fetched on BackgroundWorker threads and published under ClanLock, FriendsLock or clanTagLock,
 * and the query methods take the same locks. LoadProfileData refreshes user info, founder levels
 * and approved content hashes, and downloads packages that are missing. It then strips unapproved
 * custom items from loadouts and opens the IRC chat session, whose handlers fill PrivateChats.
 * SubscribeToServer hands WriteProfile to the server's save call. The rest are helpers for
 * drawing, text wrapping, lighting and image feeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using GuncraftDataService;
using Floe.Net;
using Lidgren.Network;
using Ionic.Zlib;

/// <summary>
/// Every member is static, so all callers in the process share one state. Only LoadProfileData and
/// the background loaders reset parts of it.
/// </summary>
internal static class GameSession
{
	/// <summary>
	/// SubscribeToServer uses this only when it is non-null and IsReady() returns true.
	/// </summary>
	internal static NetworkService Server;
	internal static string LoginEndpoint = ResourceStrings.ResolveString(474079160);
	internal static string ChatEndpoint = ResourceStrings.ResolveString(474079068);
	/// <summary>
	/// SaveHandlerName and SaveChannel are passed as-is to Server.Save together with the
	/// WriteProfile callback.
	/// </summary>
	internal static string SaveHandlerName = ResourceStrings.ResolveString(474079092);
	internal static string SaveChannel = ResourceStrings.ResolveString(474078982);
	/// <summary>
	/// GetPreferredName tries this first, and WriteProfile stores it after the UI scale line.
	/// </summary>
	internal static string DisplayName;
	internal static bool IsPrerelease;
	internal static bool IsLoaded;
	internal static bool IsReady = false;
	internal static bool IsLoginPending;
	internal static bool IsRegistering;
	internal static bool IsUpdateAvailable;
	/// <summary>
	/// WriteProfile writes each entry on its own line, in array order, after the settings and
	/// before the input bindings. The length of this array therefore sets how many lines that part
	/// of the saved profile has.
	/// </summary>
	internal static uint[] ChecksumTable = { 459648426u, 3107600254u, 3266446553u, 2205502960u, 4082401370u, 530983216u, 1153796682u, 3435893205u, 0u, 0u };
	internal static SoundEffect ClickSound;
	internal static IrcSession ChatSession;
	internal static readonly float DefaultMasterVolume = 1f;
	internal static readonly float DefaultEffectsVolume = 1f;
	/// <summary>
	/// WriteProfile writes EffectsVolume before MasterVolume, which is the reverse of their
	/// declaration order here.
	/// </summary>
	internal static float MasterVolume = DefaultMasterVolume;
	internal static float EffectsVolume = DefaultEffectsVolume;
	internal static readonly bool DefaultShowHints = false;
	internal static readonly bool DefaultShowNames = false;
	internal static bool ShowHints = DefaultShowHints;
	internal static bool ShowNames = DefaultShowNames;
	internal static readonly float DefaultUiScale = 0.5f;
	/// <summary>
	/// Kept private so that every change goes through SetUiScale, which also reapplies the display
	/// settings.
	/// </summary>
	private static float uiScale = DefaultUiScale;
	internal static bool IsSoundEnabled;
	/// <summary>
	/// Reached only through SetIsFullscreen and GetIsFullscreen, for the same reason as uiScale.
	/// </summary>
	private static bool isFullscreen;
	internal static bool ShowCrosshair = true;
	internal static bool ShowMinimap = true;
	internal static bool PlayMusic = true;
	internal static bool PlaySoundEffects = true;
	internal static List<QueuedEvent> QueuedEvents = new List<QueuedEvent>();
	internal static NetClient GameNetwork = null;
	internal static bool IsPreorderOwner = false;
	/// <summary>
	/// This is null when the lookup in LoadProfileData throws. IsPreorderOwner is then forced to
	/// false rather than keeping its old value.
	/// </summary>
	internal static GuncraftDataService.ExtendedUserInfo UserInfo = null;
	internal static GuncraftDataService.FounderInfo[] FounderLevels = null;
	/// <summary>
	/// Remains null until the first LoadFriends succeeds. After that the whole array is swapped
	/// under FriendsLock instead of being edited in place.
	/// </summary>
	internal static GuncraftDataService.FriendInfo[] Friends = null;
	internal static GuncraftDataService.FriendRequest[] FriendRequests = null;
	internal static float DefaultFieldOfView = 0.7853982f;
	internal static float FieldOfView = DefaultFieldOfView;
	internal static object FriendsLock = new object();
	/// <summary>
	/// ConnectChat fills this and sets it to null if the fetch fails. When it is null,
	/// OnPrivateMessage accepts messages from every sender.
	/// </summary>
	internal static string[] BlockedUsers = null;
	internal static bool IsClanLoading = false;
	internal static bool IsFriendsLoading = false;
	internal static bool IsFounderLoading = false;
	internal static bool IsUserLoading = false;
	/// <summary>
	/// Holds one conversation per nickname, matched by exact string equality. OnPrivateMessage and
	/// SendPrivateMessage append to it, and LoadProfileData clears it.
	/// </summary>
	internal static List<PrivateChat> PrivateChats = new List<PrivateChat>();
	internal static TextLogPanel GameChat = null;
	/// <summary>
	/// Lists the enum values 0 to 6, with 1 and 2 swapped relative to numeric order.
	/// </summary>
	internal static List<AcquisitionMethod> CategoryOrder = new List<AcquisitionMethod>
	{
		(AcquisitionMethod)0, (AcquisitionMethod)2, (AcquisitionMethod)1, (AcquisitionMethod)3,
		(AcquisitionMethod)4, (AcquisitionMethod)5, (AcquisitionMethod)6
	};
	/// <summary>
	/// The byte keys are not contiguous and are not listed in numeric order. Lookups by key do not
	/// depend on that order, but enumerating Values (as ShutdownEntities does) gives insertion
	/// order.
	/// </summary>
	internal static Dictionary<byte, Entity> Equipments = new Dictionary<byte, Entity>
	{
		{ 0, new EmptyItem(VehicleKind.None, ResourceStrings.ResolveString(474079006), int.MinValue, ResourceStrings.ResolveString(474079006), false) },
		{ 1, new PredatorModeItem(VehicleKind.PredatorMode, ResourceStrings.ResolveString(474079009), 2, ResourceStrings.ResolveString(474079036), true) },
		{ 2, new RadarJammer(VehicleKind.RadarJammer, ResourceStrings.ResolveString(474078930), 3, ResourceStrings.ResolveString(474078956), true) },
		{ 9, new MannedStationaryTurretItem(VehicleKind.MannedStationaryTurret, ResourceStrings.ResolveString(474078849), 3, ResourceStrings.ResolveString(474078876), false) },
		{ 3, new EntityRenderer(VehicleKind.ArmorPack, ResourceStrings.ResolveString(474078898), 4, ResourceStrings.ResolveString(474078786), true) },
		{ 4, new PandorasBoxEffect(VehicleKind.PandorasBox, ResourceStrings.ResolveString(474078821), 5, ResourceStrings.ResolveString(474078839), true) },
		{ 10, new PlayerSeatBehavior(VehicleKind.AiSamSite, ResourceStrings.ResolveString(474078740), 5, ResourceStrings.ResolveString(474078744), false) },
		{ 5, new PistolSpawnMode(VehicleKind.BunkerBuster, ResourceStrings.ResolveString(474078775), 3, ResourceStrings.ResolveString(474077634), false) },
		{ 12, new LateActionState(VehicleKind.AiStationaryTurret, ResourceStrings.ResolveString(474077664), 7, ResourceStrings.ResolveString(474077687), false) },
		{ 13, new EarlyActionState(VehicleKind.Helicopter, ResourceStrings.ResolveString(474077577), 5, ResourceStrings.ResolveString(474077594), false) },
		{ 6, new HoverDrone(VehicleKind.HoverDrone, ResourceStrings.ResolveString(474077630), 9, ResourceStrings.ResolveString(474077630), false) },
		{ 7, new ShotgunSpawnMode(VehicleKind.MegaBloxSuit, ResourceStrings.ResolveString(474077519), 10, ResourceStrings.ResolveString(474077534), true) },
		{ 8, new TurretSlot(VehicleKind.AC1337, ResourceStrings.ResolveString(474077552), 12, ResourceStrings.ResolveString(474077445), false) },
		{ 16, new JetpackItem(VehicleKind.Jetpack, ResourceStrings.ResolveString(474077469), 4, ResourceStrings.ResolveString(474077475), true) },
		{ 17, new HomingMissileAbility(VehicleKind.JavelinMissileLauncher, ResourceStrings.ResolveString(474077380), 4, ResourceStrings.ResolveString(474077393), false) },
		{ 22, new WeaponStripper(VehicleKind.AttackBike, ResourceStrings.ResolveString(474077425), 6, ResourceStrings.ResolveString(474077314), false) },
		{ 21, new RootNodeSync(VehicleKind.PassengerBike, ResourceStrings.ResolveString(474077350), 4, ResourceStrings.ResolveString(474077362), false) },
		{ 14, new VehicleSeatHandler(VehicleKind.Tank, ResourceStrings.ResolveString(474077265), 9, ResourceStrings.ResolveString(474077284), false) },
	};
	internal static Dictionary<string, WeaponModel2>
		ItemDefinitions = new Dictionary<string, WeaponModel2>();
	/// <summary>
	/// Stored as parsed uint values without duplicates. MarkApprovedGuns checks loadouts against
	/// these lists, and LoadProfileData downloads a package for each entry.
	/// </summary>
	internal static List<uint> ApprovedGunHashes = new List<uint>();
	internal static List<uint> ApprovedSkinHashes = new List<uint>();
	internal static bool IsClanSyncing = false;
	internal static bool IsFriendSyncing = false;
	internal static GuncraftDataService.ClanMember[] ClanMembers = null;
	internal static object ClanLock = new object();
	private static readonly object clanTagLock = new object();
	/// <summary>
	/// Maps a username to a ready-made prefix that FormatPlayerName joins to the name. The prefix
	/// is one of three things: a bracketed tag, an empty string when the user has no tag, or a
	/// placeholder string for names the server did not return.
	/// </summary>
	private static readonly Dictionary<string, string> clanTags = new Dictionary<string, string>();
	/// <summary>
	/// The constructor takes a placeholder string. GetPreferredName treats any profile name field
	/// that still equals that same string as unset.
	/// </summary>
	internal static ClassDescriptor Profile = new ClassDescriptor(ResourceStrings.ResolveString(474077298));
	/// <summary>
	/// This buffer is shared by every WrapText call and cleared at the start of each call. A list
	/// returned earlier is therefore overwritten, and callers that keep the lines must copy them.
	/// </summary>
	private static List<string> wrappedLines = new List<string>();
	private static readonly string imageBaseUrl = ResourceStrings.ResolveString(474077191);
	/// <summary>
	/// Created lazily on the first SubscribeToServer call, so every save reuses one delegate
	/// instance.
	/// </summary>
	private static LoadCallback saveCallback;

	internal static float GetUiScale()
	{
	    return uiScale;
	}
	
	internal static void SetUiScale(float value)
	{
	    // Assigns the value first, so the settings refresh that follows sees the new scale.
	    uiScale = value;
	    ApplyDisplaySettings();
	}

	internal static bool GetIsFullscreen()
    {
        return isFullscreen;
    }

	internal static void SetIsFullscreen(bool value)
	{
		isFullscreen = value;
	    ApplyDisplaySettings();
	}
	
	/// <summary>
	/// Both the UI scale setter and the fullscreen setter go through here. It refreshes graphics
	/// settings first and the music volume second.
	/// </summary>
	private static void ApplyDisplaySettings()
	{
	    GraphicsSettings.UpdateVolumes();
	    MusicPlayer.ApplyVolume();
	}
	
	internal static CultureInfo GetCulture()
    {
		return ResourceStrings2.GetResourceCulture();
    }
    
    internal static void SetCulture(CultureInfo value)
    {
		ResourceStrings2.SetResourceCulture(value);
    }
    
    /// <summary>
    /// Does nothing when there is no client id. With no completion handler attached, callers only
    /// see the result through ClanMembers and IsClanMember.
    /// </summary>
    internal static void LoadClanMembersInBackground()
    {
		if (String.IsNullOrEmpty(GameState2.ClientId))
			return;
		BackgroundWorker bw = new BackgroundWorker();
		bw.DoWork 
			+= new DoWorkEventHandler(LoadClanMembers);
		bw.WorkerSupportsCancellation = false;
		bw.WorkerReportsProgress = false;
		bw.RunWorkerAsync();
    }
    
    /// <summary>
    /// Runs on the worker thread. Only the reference assignment is done under ClanLock, so readers
    /// see either the old array or the new one. Any failure is logged and leaves the previous list
    /// in place.
    /// </summary>
    private static void LoadClanMembers(object sender, DoWorkEventArgs e)
    {
		try {
			using (var csc = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
			{
				var rs = csc.ListClanMembers(GameState2.ClientId);
				lock (ClanLock)
					ClanMembers = rs;
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
		}
    }
    
    /// <summary>
    /// Does a linear scan with case-sensitive string equality. It returns false until the first
    /// background load has completed.
    /// </summary>
    internal static bool IsClanMember(string value)
    {
    	lock (ClanLock)
    	{
	    	if (ClanMembers == null)
	    		return false;
	    	foreach (var mem in ClanMembers)
	    		if (mem.user_name == value)
	    			return true;
	    	return false;
    	}
    }
    
    /// <summary>
    /// Follows the same pattern as IsClanMember, but reads Friends under FriendsLock.
    /// </summary>
    internal static bool IsFriend(string value)
    {
    	lock (FriendsLock)
    	{
	    	if (Friends == null)
	    		return false;
	    	foreach (var mem in Friends)
	    		if (value == mem.friend_name)
	    			return true;
	    	return false;
    	}
    }
    
    internal static void LoadFriendsInBackground()
    {
		if (String.IsNullOrEmpty(GameState2.ClientId))
			return;
		BackgroundWorker bw = new BackgroundWorker();
		bw.DoWork 
			+= new DoWorkEventHandler(LoadFriends);
		bw.WorkerSupportsCancellation = false;
		bw.WorkerReportsProgress = false;
		bw.RunWorkerAsync();
    }
    
    private static void LoadFriends(object sender, DoWorkEventArgs e)
    {
		try {
			using (var csc = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
			{
				var fs = csc.GetFriendList(GameState2.ClientId);
				lock (FriendsLock)
					Friends = fs;
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
		}
    }
    
    /// <summary>
    /// The username array goes to the worker as its argument. LoadClanTags then receives it back
    /// through e.Argument.
    /// </summary>
    internal static void LoadPlayerClanTags(string[] args)
    {
		if (String.IsNullOrEmpty(GameState2.ClientId))
			return;
		BackgroundWorker bw = new BackgroundWorker();
		bw.DoWork 
			+= new DoWorkEventHandler(LoadClanTags);
		bw.WorkerSupportsCancellation = false;
		bw.WorkerReportsProgress = false;
		bw.RunWorkerAsync(args);
    }
    
    /// <summary>
    /// The keys are copied and the cache is cleared inside the lock. The reload is started outside
    /// the lock, so the worker's CachePlayerClanTag calls can take the same lock. Because the cache
    /// is empty by then, every name goes through the new-entry branches, which never add an entry
    /// for the local Profile.Name when the server omits it.
    /// </summary>
    internal static void ResetPlayerClanTags()
    {
    	var arr = new List<string>();
    	lock (clanTagLock)
    	{
    		foreach (var un in clanTags.Keys)
   				arr.Add(un);
   			clanTags.Clear();
    	}
   		LoadPlayerClanTags(arr.ToArray());
    }
    
    /// <summary>
    /// Sends one request for all names, then caches each requested name on its own. Names that are
    /// missing from the reply still get an entry.
    /// </summary>
    private static void LoadClanTags(object sender, DoWorkEventArgs e)
    {
    	string[] args = (string[])e.Argument;
		try {
			using (var csc = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
			{
				var ret = csc.GetPlayerClanTags(GameState2.ClientId, args);
				foreach (var username in args)
					CachePlayerClanTag(username, ret);
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
		}
    }

	/// <summary>
	/// The reply dictionary must not be null. An existing entry is always overwritten: the
	/// placeholder if the name is missing, the prefix plus tag plus suffix if the tag is non-empty,
	/// and an empty string otherwise. A new entry follows the same rules, except that a missing
	/// name equal to Profile.Name gets no entry at all. For example, a reply mapping alice to ABC
	/// stores the prefix, then ABC, then the suffix, under alice.
	/// </summary>
	internal static void CachePlayerClanTag(string username, Dictionary<string, string> pr)
	{
		lock (clanTagLock)
		{
    		if (clanTags.ContainsKey(username))
	    	{
		    	if (!pr.ContainsKey(username))
		    		clanTags[username] = ResourceStrings.ResolveString(474077228);
		    	else if (!String.IsNullOrEmpty(pr[username]))
		    		clanTags[username] = ResourceStrings.ResolveString(474077232) + pr[username] + ResourceStrings.ResolveString(474079204);
		    	else
		    		clanTags[username] = String.Empty;
			}
	    	else if (pr.ContainsKey(username))
	    	{
		    	if (!String.IsNullOrEmpty(pr[username]))
		    		clanTags.Add(username, ResourceStrings.ResolveString(474077232) + pr[username] + ResourceStrings.ResolveString(474079204));
		    	else
		    		clanTags.Add(username, String.Empty);
			}
			else if (username != Profile.Name)
				clanTags.Add(username, ResourceStrings.ResolveString(474077228));
		}
    }
    
    /// <summary>
    /// Returns an empty string for names not yet cached. Use HasCachedClanTag to tell that case
    /// apart from a user who has no tag.
    /// </summary>
    internal static string GetCachedClanTag(string username)
    {
    	string str;
    	lock (clanTagLock)
    	{
	    	if (clanTags.ContainsKey(username))
	    		str = clanTags[username];
	    	else
	    		str = String.Empty;
    	}
    	return str;
    }
    
    internal static bool HasCachedClanTag(string username)
	{
		lock (clanTagLock)
			return clanTags.ContainsKey(username);
	}
	
	/// <summary>
	/// Prepends any cached entry to the name. When overridden is true, a cached placeholder is left
	/// out. For example, a name whose entry is the placeholder returns the bare name when
	/// overridden is true, and the placeholder followed by the name when it is false.
	/// </summary>
	internal static string FormatPlayerName(string uname, bool overridden)
    {
		string str;    
		lock (clanTagLock)
		{
    		if (clanTags.ContainsKey(uname) && (!overridden 
    			|| clanTags[uname] != ResourceStrings.ResolveString(474077228)))
	    		str = clanTags[uname] + uname;
	    	else
	    		str = uname;
	    }
    	return str;
    }
    
    /// <summary>
    /// Does nothing while there is no server or it is not ready. The save then has to be requested
    /// again later, because nothing here retries it.
    /// </summary>
    internal static void SubscribeToServer()
    {
    	if (Server != null && Server.IsReady())
    	{
    		if (saveCallback == null)
    			saveCallback = new LoadCallback(WriteProfile);
    		Server.Save(SaveChannel, SaveHandlerName, saveCallback);
    	}
    }
    
    /// <summary>
    /// Tries DisplayName first, then Profile.Name, AccountName and PlayerName in that order. A
    /// field is skipped when it is blank or still equals the placeholder the profile was
    /// constructed with. If none qualifies, the result is empty.
    /// </summary>
    internal static string GetPreferredName()
    {
    	if (!TextUtility.IsBlank(DisplayName))
    		return DisplayName;
    	if (!TextUtility.IsBlank(Profile.Name) && Profile.Name != ResourceStrings.ResolveString(474077298))
    		return Profile.Name;
    	if (!TextUtility.IsBlank(Profile.AccountName) && Profile.AccountName != ResourceStrings.ResolveString(474077298))
    		return Profile.AccountName;
    	if (!TextUtility.IsBlank(Profile.PlayerName) && Profile.PlayerName != ResourceStrings.ResolveString(474077298))
    		return Profile.PlayerName;
    	return String.Empty;
    }
    
    /// <summary>
    /// Checks run in a fixed order: blank, then banned words, then the pattern. The filter's out
    /// parameter overwrites username, so the pattern runs on the filtered text and the caller gets
    /// the filtered text back even when validation succeeds.
    /// </summary>
    internal static bool ValidateUsername(ref string username, ref string err)
    {
    	if (TextUtility.IsBlank(username))
    	{
    		err = ResourceStrings2.byv();
    		return false;
    	}
    	if (!GameState2.FilterBannedWords(username, (GameState2.FilterMode)2, out username))
    	{
    		err = ResourceStrings2.ResourceText060();
    		return false;
    	}
    	if (Regex.IsMatch(username, ResourceStrings.ResolveString(474077240)))
    	{
    		err = ResourceStrings2.dbv();
    		return false;
    	}
	    return true;
    }
    
    /// <summary>
    /// Maps a UI scale in the range 0.1 to 4.0 onto 0 to 1 for a slider. For example, the default
    /// 0.5 gives 0.4 / 3.9, which is about 0.103. FromScaleSlider is the exact inverse.
    /// </summary>
    internal static float ToScaleSlider(float v)
    {
		return (v - 0.1f) / 3.9f;
    }
    
    internal static float FromScaleSlider(float v)
    {
		return 0.1f + v * 3.9f;
    }
    
    /// <summary>
    /// Converts radians to degrees and maps 35 to 55 degrees onto 0 to 1. For example, the default
    /// 0.7853982 rad is 45 degrees, giving (45 - 35) / 20 = 0.5.
    /// </summary>
    internal static float RadiansToFovSlider(float rad)
    {
		return (float)((rad * 180f / Math.PI - 35d) / 20d);
    }
    
    /// <summary>
    /// This is the inverse of RadiansToFovSlider. A slider value of 0.5 gives 45 degrees, which is
    /// about 0.785 rad.
    /// </summary>
    internal static float FovSliderToRadians(float norm)
    {
		return (float)((35f + norm * 20f) * Math.PI / 180d);
	}
    
    /// <summary>
    /// The point is transformed into view space and two flattened copies are made: one with Y
    /// zeroed and one with X zeroed. Their dot products with Vector3.Forward are the cosines of the
    /// horizontal and vertical angles off the view axis. Points behind the camera give negative
    /// cosines and are rejected. The method assumes a 1280×720 target throughout.
    /// </summary>
    internal static Vector2? WorldToScreen(Vector3 pos)
	{
		var projectionSource = (float)Math.Atan2(720.0 *
			Math.Tan(GameContext.Session.Camera.GetFieldOfView()), 1280d);
		var posview = Vector3.Transform(pos, GameContext.Session.Camera.GetView());
		var xdir = posview;
		xdir.Y = 0;
		var ydir = posview;
		ydir.X = 0;
		var xdot = Vector3.Dot(Vector3.Forward, Vector3.Normalize(xdir));
		var ydot = Vector3.Dot(Vector3.Forward, Vector3.Normalize(ydir));
		if (xdot > Math.Cos(GameContext.Session.Camera.GetFieldOfView())
			&& ydot > Math.Cos(projectionSource))
		{
			var s = 1f / (float)Math.Tan(GameContext.Session.Camera.GetFieldOfView()
				/ 2f);
			// Row-vector projection with aspect 1280/720. M34 is -1, so only W would carry depth.
			// Vector3.Transform discards W, which is why the next line divides by -posview.Z
			// explicitly.
			var proj = new Matrix(s / 1.7777778f, 0, 0, 0, 0, s, 0, 0, 0,
				0, -1.0000228f, -0.020000227f, 0, 0, -1, 0);
			var projected = Vector3.Transform(posview, proj) / -posview.Z;
			// Maps normalized coordinates in the range -1 to 1 to pixels, flipping Y because
			// screen Y grows downward. A point straight ahead projects to 0,0 and lands at
			// 640,360.
			var x = (int)(1280 * projected.X / 2f);
			x += 640;
			var y = -(int)(720 * projected.Y / 2f);
			y += 360;
			return new Vector2(x, y);
		}
		return null;
	}
    
    internal static void DrawPlayerMarker(SpriteBatch spriteBatch, Vector3 position, Texture2D tex,
		Rectangle uvCoords, Color color, string messageString, SpriteFont sfont)
    {
    	// The marker is lifted 2.7 world units above the given position before projecting. The
    	// sprite rectangle is then centred on the projected point.
    	var pos2d = position + new Vector3(0, 2.7f, 0);
		var pos2d_opt = WorldToScreen(pos2d);
		if (pos2d_opt.HasValue)
		{
			var pos2d_format = pos2d_opt.Value;
			var rect = new Rectangle((int)(pos2d_format.X - uvCoords.Width / 2),
				(int)(pos2d_format.Y - uvCoords.Height / 2), uvCoords.Width, uvCoords.Height);
			
			// This batch disables depth testing. Once the batch ends, the device is left with that
			// depth state until a later line resets it.
			spriteBatch.Begin(SpriteSortMode.Deferred, 
				null, SamplerState.PointClamp,
				DepthStencilState.None, RasterizerState.CullNone);
			spriteBatch.Draw(tex, rect, uvCoords, color);
			
			if (messageString != null)
			{
				var center = sfont.MeasureString(messageString) / 2;
				// The text is drawn one sprite height above the marker's centre, using its own
				// measured centre as the origin, so it sits horizontally centred.
				SpriteHelper.DrawOutlinedStringTransformed(spriteBatch, sfont, messageString,
					pos2d_format - new Vector2(0, uvCoords.Height), color,
					Color.Black, 0f, center, 1, SpriteEffects.None, 0);
			}
			
			spriteBatch.End();
			
			// Restores the default depth state so that 3D drawing after the marker is depth-tested
			// again.
			GameContext.GetDevice().DepthStencilState = DepthStencilState.Default;
		}
    }
    
    /// <summary>
    /// Projects the world position and draws outlined text centred on it. It does not reset the
    /// device's depth-stencil state after the batch, so callers that need depth testing afterwards
    /// must restore it themselves.
    /// </summary>
    internal static void DrawLabel(Vector3 worldPosition, SpriteFont font,
	    string text, Color color, BasicEffect worldEffect,
	    SpriteBatch spriteBatch, bool useDepth)
    {
    	var pos2d = WorldToScreen(worldPosition);
    	if (pos2d.HasValue)
		{
			var center = font.MeasureString(text) / 2;
			spriteBatch.Begin(
				SpriteSortMode.Deferred, 
				null, SamplerState.PointClamp,
				DepthStencilState.None, RasterizerState.CullNone);
			SpriteHelper.DrawOutlinedStringTransformed(spriteBatch, font, text,
				pos2d.Value, color, Color.Black, 0f, center, 1, SpriteEffects.None, 0);
			spriteBatch.End();
		}
    }
    
    /// <summary>
    /// Drops messages that were not addressed to our own nickname, as well as messages from any
    /// sender in BlockedUsers. Otherwise the message is echoed to the game chat and added to the
    /// sender's conversation, which is created at the end of the list if missing. The hash code of
    /// the event args is used as the message id.
    /// </summary>
    internal static void OnPrivateMessage(object sender, IrcMessageEventArgs e)
    {
    	if (e.To.Name != ChatSession.Nickname)
    		return;
    	if (BlockedUsers != null)
    	{
    		foreach (var un in BlockedUsers)
    		{
    			if (un == e.From.Nickname)
    				return;
    		}
    	}
    	var msg = new ChatMessage(e.GetHashCode(), e.From.Nickname,
    		e.Text, (ChatKind)1);
    	if (GameChat != null)
			GameChat.AddLogMessage(msg, ChatLayout.LogBounds.Width,
				ChatLayout.GetNameColor(msg.GetSender()), Color.Orange);
    	foreach (var conv in PrivateChats)
    	{
    		if (conv.Nickname == e.From.Nickname)
    		{
    			conv.AddMessage(msg, ChatLayout.LogBounds.Width,
    				ChatLayout.GetNameColor(msg.GetSender()), Color.Orange);
    			if (GameContext.SoundPlayer != null)
    			{
    				GameContext.SoundPlayer.AddMessage(GameContext.WithSuffix(e.From.Nickname) + e.Text, 255, new GameTime());
					// AddMessage has just set NeedsNotify to true. The flag is cleared again here
					// only because a sound notification was actually posted.
					conv.NeedsNotify = false;
    			}
    			return;
    		}
    	}
    	PrivateChats.Add(new PrivateChat(e.From.Nickname));
    	PrivateChats[PrivateChats.Count - 1].AddMessage(msg, ChatLayout.LogBounds.Width,
    		ChatLayout.GetNameColor(msg.GetSender()), Color.Orange);
    	if (GameContext.SoundPlayer != null)
    	{
    		GameContext.SoundPlayer.AddMessage(GameContext.WithSuffix(e.From.Nickname) + e.Text, 255, new GameTime());
	    	PrivateChats[PrivateChats.Count - 1].NeedsNotify = false;
    	}
    }
    
    /// <summary>
    /// Ignores non-numeric commands and every numeric reply except ErrNoSuchNick. In that reply,
    /// parameter 1 is the nickname that could not be reached, so a system notice is added to the
    /// conversation with that nickname.
    /// </summary>
    internal static void OnRawMessage(object sender, IrcEventArgs e)
    {
    	int result;
    	if (int.TryParse(e.Message.Command, out result))
    	{
    		var code = (IrcCode)result;
    		if (code != IrcCode.ErrNoSuchNick)
    			return;
    		foreach (var conv in PrivateChats)
    		{
    			if (conv.Nickname == e.Message.Parameters[1])
    			{
    				conv.AddMessage(new ChatMessage(0, ResourceStrings2.byx(),
    					ResourceStrings2.dca(), 0),
    					ChatLayout.LogBounds.Width, Color.Orange, Color.Orange);
    			}
    		}
    	}
    }

    /// <summary>
    /// Sends the message first and then echoes it into the recipient's conversation, creating one
    /// if needed. The echo goes through AddMessage, so it also sets NeedsNotify.
    /// </summary>
    internal static void SendPrivateMessage(IrcTarget recipient, string message)
    {
    	ChatSession.PrivateMessage(recipient, message);
    	foreach (var conv in PrivateChats)
    	{
    		if (conv.Nickname == recipient.Name)
    		{
    			conv.AddMessage(new ChatMessage(0, null, String.Format(ResourceStrings.ResolveString(474071334),
    				recipient, message), 0), ChatLayout.LogBounds.Width, ChatLayout.GetNameColor(recipient.Name),
    					ChatLayout.GetTextColor(recipient.Name));
    			return;
    		}
    	}
    	PrivateChats.Add(new PrivateChat(recipient.Name));
    	PrivateChats[PrivateChats.Count - 1].AddMessage(new ChatMessage(0, null, String.Format(ResourceStrings.ResolveString(474071334),
    		recipient, message), 0), ChatLayout.LogBounds.Width, ChatLayout.GetNameColor(recipient.Name),
    			ChatLayout.GetTextColor(recipient.Name));
    }
    
    /// <summary>
    /// Builds a new IrcSession on every call and connects on port 6667, using the account name as
    /// both nickname and user name. The blocked list is fetched synchronously afterwards, and a
    /// failure leaves it null.
    /// </summary>
    internal static void ConnectChat()
    {
		ChatSession = new IrcSession();
		string nickname = Profile.AccountName;
		ChatSession.Open(ResourceStrings.ResolveString(474078167), 6667, false,
			nickname, Profile.AccountName, ResourceStrings.ResolveString(474078191), true, null, false, true, null);
			
		ChatSession.PrivateMessaged +=
			new EventHandler<IrcMessageEventArgs>(OnPrivateMessage);
		ChatSession.RawMessageReceived +=
			new EventHandler<IrcEventArgs>(OnRawMessage);
			
		try {
			using (var csc = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266), GameState2.GetClientDataPath()))
			{
				BlockedUsers = csc.GetBlockedList(GameState2.ClientId);
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
			BlockedUsers = null;
		}
    }
    
	/// <summary>
	/// Runs synchronously on the caller's thread and makes several network calls. The approved
	/// lists and PrivateChats are cleared first, so a failed fetch leaves them empty rather than
	/// stale. A user info failure is logged as an error, and the other failures are logged as info.
	/// </summary>
	internal static void LoadProfileData()
	{
    	ApprovedGunHashes.Clear();
    	ApprovedSkinHashes.Clear();
		PrivateChats.Clear();

		using (var usc = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204),
			GameState2.GetClientDataPath()))
		{
			try
			{
				UserInfo = usc.GetUserInfo(GameState2.ClientId);
				if (UserInfo != null)
					IsPreorderOwner = UserInfo.preorder;
			} catch (Exception ex) {
				GameState2.Log.BufferError(ex);
				UserInfo = null;
				IsPreorderOwner = false;
			}
		}

		try
		{
			using (var csc = new CommunityFeaturesClient(ResourceStrings.ResolveString(474071266),
				GameState2.GetClientDataPath()))
			{
				FounderLevels = csc.GetFounderLevelList(GameState2.ClientId);
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
		}
		
		try
		{
			using (var csc = new ContentSubmissionClient(ResourceStrings.ResolveString(474078101),
				GameState2.GetClientDataPath()))
			{
				foreach (var app_gun in csc.GetApprovedGuns(GameState2.ClientId))
				{
					// A hash that does not parse as a decimal uint throws. The outer catch then
					// ends both loops at that point, keeping only the hashes added before it.
					var gun_check = UInt32.Parse(app_gun.Hash);
					if (!ApprovedGunHashes.Contains(gun_check))
						ApprovedGunHashes.Add(gun_check);
				}
				foreach (var btn in csc.GetApprovedSkins(GameState2.ClientId))
				{
					var skn_check = UInt32.Parse(btn.Hash);
					if (!ApprovedSkinHashes.Contains(skn_check))
						ApprovedSkinHashes.Add(skn_check);
				}
			}
		} catch (Exception ex) {
			GameState2.Log.BufferInfo(ex);
		}

		// Each gun hash that is missing from SkinPackages is downloaded. Its model is loaded only
		// when the download reports success. A model that fails to load is logged, and the loop
		// moves on to the next hash.
		foreach (var ID in ApprovedGunHashes)
			if (GameState2.SkinPackages.Find(ID) == null && GameState2.DownloadSkinPackage(ID))
			{
				try
				{
					GameState2.SkinPackages.Find(ID).LoadModel();
				}
				catch (Exception ex)
				{
					GameState2.Log.BufferInfo(ex);
				}
			}

		// Follows the same pattern for skin hashes, using CosmeticPackages and DownloadAndLoadMap.
		foreach (var ID in ApprovedSkinHashes)
			if (GameState2.CosmeticPackages.Find(ID) == null && GameSession2.DownloadAndLoadMap(ID))
			{
				try
				{
					GameState2.CosmeticPackages.Find(ID).LoadModel();
				}
				catch (Exception ex)
				{
					GameState2.Log.BufferInfo(ex);
				}
			}
		
    	// This must run after the approved lists are rebuilt. If the content fetch failed, the
    	// lists are empty and every custom weapon and skin in the profile is reverted.
    	MarkApprovedGuns();
    	ConnectChat();
	}

	/// <summary>
	/// Reverts any loadout whose custom weapon hash is not approved to the assault rifle. Any
	/// loadout whose custom skin hash is not approved goes back to the Crafty skin.
	/// </summary>
	internal static void MarkApprovedGuns()
	{
		foreach (ClassLoadout ig in Profile.Loadouts)
		{
			if (ig.HasCustomWeapon && !ApprovedGunHashes.Contains(ig.CustomWeaponId))
			{
				ig.HasCustomWeapon = false;
				ig.PrimaryWeapon = WeaponKind.AssaultRifle;
			}
			if (ig.HasCustomSkin && !ApprovedSkinHashes.Contains(ig.CustomSkinId))
			{
				ig.HasCustomSkin = false;
				ig.Skin = AcquisitionMethod.Crafty;
			}
		}
	}
	
    internal static List<string> WrapText(SpriteFont font,
		string inputText, float maximumWidth)
	{
		wrappedLines.Clear();
		WrapTextInto(font, inputText, maximumWidth, wrappedLines);
		return wrappedLines;
	}
	
	/// <summary>
	/// Splits text into lines no wider than maximumWidth, also breaking at every newline. Each pass
	/// scans forward and remembers the last space or newline. It stops at the first character that
	/// makes the line too wide, or at a newline. An empty input yields one empty line.
	/// </summary>
	internal static void WrapTextInto(SpriteFont font,
		string inputText, float maximumWidth, List<string> output)
	{
		output.Clear();
		var int_start = 0;
		// A pass is needed only while the remaining text is too wide or still contains a newline.
		// Otherwise the tail is added as-is after the loop.
		while (int_start < inputText.Length - 1 && ( (font.MeasureString(
			inputText.Substring(int_start, inputText.Length - int_start)).X
			> maximumWidth) ||
			inputText.Substring(int_start).IndexOf('\n') != -1))
		{
			var int_spaceIndex = -1;
			var bool_foundSpace = false;
			var int_start2 = int_start;
			while (int_start2 < inputText.Length)
			{
				if (inputText[int_start2] == ' ' ||
					inputText[int_start2] == '\n')
				{
					int_spaceIndex = int_start2;
					bool_foundSpace = true;
				}
				// A newline ends the scan immediately, so it always becomes the break point.
				if (font.MeasureString(inputText.Substring(int_start,
					int_start2 - int_start + 1)).X > maximumWidth ||
					inputText[int_start2] == '\n')
					break;
				int_start2++;
			}

			// When there is no space to break at, the line is cut before the character that
			// overflowed. For example, with room for four characters, "aa bbb" stops at the second
			// b, breaks at the space and yields "aa". The remainder "bbb" fits and becomes the
			// next line.
			if (bool_foundSpace == false)
				int_spaceIndex = int_start2 - 1;
			output.Add(inputText.Substring(int_start, int_spaceIndex -
				int_start));
			// After a space or newline break, the break character itself is skipped. After a hard
			// break, the next line starts at the overflowing character.
			if (bool_foundSpace)
				int_start = int_spaceIndex + 1;
			else
				int_start = int_spaceIndex;
		}
		if (int_start < inputText.Length - 1)
			output.Add(inputText.Substring(int_start, inputText.Length - int_start));
		if (output.Count == 0)
			output.Add(String.Empty);
	}

	/// <summary>
	/// Re-resolves the display text on equipment, grenade, weapon, class and trade definitions,
	/// including their modifiers and parts. Menus, tips and category labels are rebuilt only after
	/// that, so they pick up the new text.
	/// </summary>
	internal static void ShutdownEntities()
	{
	    foreach (var item in Equipments.Values)
			item.LoadStrings();
	    foreach (LocalizedLabel item in GameState2.GrenadeDefinitions.Values)
			item.ResolveText();
		foreach (ItemDefinition item in GameState2.WeaponDefinitions.Values)
			item.LoadName();
	    foreach (ModifierSet item in GameState2.ClassDefinitions.Values)
   		{
   			item.LoadDisplayName();
   			foreach (LocalizedEntry wp in item.Modifiers)
   				wp.Localize();
   		}
   		foreach (WeaponPartSet item in GameState2.TradeDefinitions.Values)
   		{
   			item.LoadDisplayName();
   			foreach (ItemDefinition2 mr in item.Parts)
   				mr.LoadDescription();
   		}
   		CategoryLabels.Reload();
   		GameContext.GetGame().GetScreenManager().RebuildMenus();
   		MainGame.InitializeTips();
   		MainGame.InitializeCategoryLabels();
	}
	
    /// <summary>
    /// Sets six shader parameters by name to fixed vectors. ApplyDayLighting writes the same six
    /// names, and two of them get identical values in both presets. Any effect passed in must
    /// define all six names.
    /// </summary>
    internal static void ApplyNightLighting(Effect effect)
	{
		effect.Parameters[ResourceStrings.ResolveString(474078125)].SetValue(
		    new Vector3(-0.5265408f, -0.5735765f, -0.6275069f));
		effect.Parameters[ResourceStrings.ResolveString(474078022)].SetValue(
		    new Vector3(1, 0.9607844f, 0.8078432f));
		effect.Parameters[ResourceStrings.ResolveString(474078042)].SetValue(
		    new Vector3(0.7198464f, 0.3420201f, 0.6040227f));
		effect.Parameters[ResourceStrings.ResolveString(474078067)].SetValue(Color.DimGray.ToVector3());
		effect.Parameters[ResourceStrings.ResolveString(474077975)].SetValue(
		    new Vector3(0.4545195f, -0.7660444f, 0.4545195f));
		effect.Parameters[ResourceStrings.ResolveString(474077992)].SetValue(
		    new Vector3(0.3231373f, 0.3607844f, 0.3937255f));
	}

    /// <summary>
    /// Uses the same six parameters as the night preset, pointing the first one straight down and
    /// zeroing two colour parameters.
    /// </summary>
    internal static void ApplyDayLighting(Effect effect)
	{
		effect.Parameters[ResourceStrings.ResolveString(474078125)].SetValue(
		    Vector3.Down);
		effect.Parameters[ResourceStrings.ResolveString(474078022)].SetValue(Color.Gray.ToVector3());
		effect.Parameters[ResourceStrings.ResolveString(474078042)].SetValue(
		    new Vector3(0.7198464f, 0.3420201f, 0.6040227f));
		effect.Parameters[ResourceStrings.ResolveString(474078067)].SetValue(
		    Vector3.Zero);
		effect.Parameters[ResourceStrings.ResolveString(474077975)].SetValue(
		    new Vector3(0.4545195f, -0.7660444f, 0.4545195f));
		effect.Parameters[ResourceStrings.ResolveString(474077992)].SetValue(
		    Vector3.Zero);
	}
	
	/// <summary>
	/// Zeros three of the six lighting parameters, and the other three keep whatever was set last.
	/// </summary>
	internal static void ClearLightingParams(Effect effect)
	{
		effect.Parameters[ResourceStrings.ResolveString(474078022)].SetValue(
		    Vector3.Zero);
		effect.Parameters[ResourceStrings.ResolveString(474078067)].SetValue(
		    Vector3.Zero);
		effect.Parameters[ResourceStrings.ResolveString(474077992)].SetValue(
		    Vector3.Zero);
	}
	
	/// <summary>
	/// Reads the feed, then makes sure the cache directory exists. Each image is served from the
	/// cache, or downloaded into it first, and decoded into a texture. Any exception returns null
	/// instead of a partial list.
	/// </summary>
	internal static List<ImageEntry> LoadImageEntries(string channel)
	{
		var list = new List<ImageEntry>();
	    try
	    {
	        var xd = ReadImageFeed(imageBaseUrl + channel);
	        var dir = Path.Combine(GameState2.GetTempDirectory(), ResourceStrings.ResolveString(474077900));
	        if (!Directory.Exists(dir))
	            Directory.CreateDirectory(dir);
	        // The trailing separator makes the prefix check accept only paths inside the
	        // directory. For example, with the root ending in cache, a file under cache2 does not
	        // match.
	        var root = Path.GetFullPath(dir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
	            + Path.DirectorySeparatorChar;
	        foreach (var t in xd)
	        {
		        // Resolves the feed's image name against the cache directory. Entries that resolve
		        // outside the root, for example through ".." segments, are skipped.
		        var path = Path.GetFullPath(Path.Combine(dir, t.Item3));
		        if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
		            continue;
	            if (!File.Exists(path))
	                DownloadImage(imageBaseUrl + t.Item3,
	                	path);
	            // The texture is decoded while the file is open, and the file is closed right
	            // after. Title receives the feed id and Caption the name.
	            using (var fs = File.Open(path,
		                FileMode.Open,
		                FileAccess.Read,
		                FileShare.Read))
	            list.Add(new ImageEntry
	            {
	                Texture = Texture2D.FromStream(GameContext.GetDevice(), fs),
	                Title = t.Item1,
	                Caption = t.Item2
	            });
	        }
	    } catch (Exception)
	    {
	        return null;
	    }
	    return list;
	}
	
	/// <summary>
	/// Streams the XML and looks for a specific item element. For each one, it reads child elements
	/// up to the matching end element, collecting three values by element name. An item is kept
	/// only when both its id and its image are present, while the name may be null.
	/// </summary>
	internal static List<Tuple<string,string,string>> ReadImageFeed(string url)
	{
	    var wrequest = WebRequest.Create(url);
	    var list = new List<Tuple<string,string,string>>();

	    using (WebResponse wresponse = wrequest.GetResponse())
	    using (XmlReader reader = XmlReader.Create(wresponse.GetResponseStream()))
	    {
	        while(reader.Read())
	        {
	            if(reader.NodeType == XmlNodeType.Element && reader.Name == ResourceStrings.ResolveString(474077910))
	            {
                    string r_id = null;
                    string r_name = null;
                    string r_img = null;
                    do
                    {
                        reader.Read();
		                if(reader.NodeType == XmlNodeType.Element)
                        {
                            if(reader.Name == ResourceStrings.ResolveString(474077922))
                            {
                                r_id = reader.ReadElementString();
                            } else if(reader.Name == ResourceStrings.ResolveString(474077939))
                            {
                                r_name = reader.ReadElementString();
                            } else if(reader.Name == ResourceStrings.ResolveString(474077838))
                            {
                                r_img = reader.ReadElementString();
                            }
                        }
	                } while(!(reader.NodeType == XmlNodeType.EndElement && reader.Name == ResourceStrings.ResolveString(474077910)));

	                if (r_img != null &&
						r_id != null)
                    {
                        list.Add(Tuple.Create<string, string, string>(
						r_id, r_name, r_img));
                    }
	            }
	        }
	    }
        return list;
	}

	/// <summary>
	/// The response is decoded with System.Drawing before being saved. A response that is not a
	/// readable image throws and writes nothing.
	/// </summary>
	internal static void DownloadImage(string strURL, string strPath)
	{
		var request = WebRequest.Create(strURL);
		using (var response = request.GetResponse())
		using (var imageImage = System.Drawing.Image.FromStream(response.GetResponseStream()))
			imageImage.Save(strPath);
	}
	
	/// <summary>
	/// Chooses the map id to use for a game mode, and may change the session's selection while
	/// doing so. It assumes ModPackages has at least one key when the dead-player reset runs. It
	/// returns 0 when the selected id is not found.
	/// </summary>
	internal static uint ResolveSpawnHash(GameMode slr)
	{
		if (slr != GameMode.FreeBuild
			&& GameContext.Session.IsDead)
		{
			GameContext.Session.IsDead = false;
			GameContext.Session.ServerIndex = GameState2.ModPackages.Keys[0];
		}
		
		// In Race and Spleef, a non-zero loadout is reset to 0, and the selection moves to the
		// first package when one exists.
		if (GameContext.Session.Loadout != 0)
		{
			if (slr == GameMode.Race
				|| slr == GameMode.Spleef)
			{
				if (GameState2.ModPackages.GetCount() > 0)
				{
					GameContext.Session.ServerIndex = GameState2.ModPackages.GetKeys()[0];
					GameContext.Session.LocalPlayerName = GameState2.ModPackages.Find(GameContext.Session.ServerIndex).Name;
					GameContext.Session.Loadout = 0;
				}
			}
		}
		
		MapInfo gun = GameState2.ModPackages.Find(GameContext.Session.ServerIndex);
		
		if (gun == null)
			return 0;
		
	    // If the selected map cannot be played in this mode, the first playable map in enumeration
	    // order is returned. If none is playable, the method still falls back to the selected
	    // map's id.
	    if (!gun.IsPlayableIn(slr))
	    {
		    foreach (MapInfo og in GameState2.ModPackages.GetValues())
		    {
		        if (og.IsPlayableIn(slr))
					return og.Id;
		    }
	    }
	    return gun.Id;
	}

	/// <summary>
	/// Writes the profile as gzip-compressed text with one value per line. A reader must consume
	/// the lines in exactly this order. The gzip stream is opened with leaveOpen set, so the
	/// caller's stream stays usable. The writer is disposed before the gzip stream, which flushes
	/// the text before the compressed data is finished.
	/// </summary>
	private static void WriteProfile(Stream stream)
	{
		using (var gzip = new GZipStream(stream, CompressionMode.Compress, CompressionLevel.Default, true))
		using (var writer = new StreamWriter(gzip))
		{
			// The constant 21 is the first line, ahead of all data.
			writer.WriteLine(21.ToString(CultureInfo.InvariantCulture));
			writer.WriteLine(Profile.PlayerName);
			writer.WriteLine(Profile.Loadouts.Count.ToString(CultureInfo.InvariantCulture));
			foreach (ClassLoadout loadout in Profile.Loadouts)
			{
				writer.WriteLine(loadout.Name);
				// Booleans are written as True or False. When the flag is true, the next line
				// holds the custom id instead of the weapon byte, so the flag decides how that
				// line is read.
				writer.WriteLine(loadout.HasCustomWeapon);
				if (loadout.HasCustomWeapon)
					writer.WriteLine(loadout.CustomWeaponId.ToString(CultureInfo.InvariantCulture));
				else
					writer.WriteLine(((byte)loadout.PrimaryWeapon).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((byte)loadout.SecondaryWeapon).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((byte)loadout.MeleeWeapon).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((byte)loadout.Grenades[0]).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((byte)loadout.Grenades[1]).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((int)loadout.Gear).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(((int)loadout.PlayerClass).ToString(CultureInfo.InvariantCulture));
				writer.WriteLine(loadout.HasCustomSkin);
				if (loadout.HasCustomSkin)
					writer.WriteLine(loadout.CustomSkinId.ToString(CultureInfo.InvariantCulture));
				else
					writer.WriteLine(((byte)loadout.Skin).ToString(CultureInfo.InvariantCulture));
				// Writes one byte per equipment item. The log lines below index Equipment 0 to 2,
				// so each loadout must have at least three items.
				foreach (Entity item in loadout.Equipment)
					writer.WriteLine(((byte)item.ItemType).ToString(CultureInfo.InvariantCulture));
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474077842) + loadout.Name);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074870) + loadout.PrimaryWeapon);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074765) + loadout.SecondaryWeapon);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074790) + loadout.MeleeWeapon);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074803) + loadout.Grenades[0]);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074696) + loadout.Grenades[1]);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074725) + loadout.Gear);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074738) + loadout.PlayerClass);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074645) + loadout.Skin);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074650) + loadout.Equipment[0]);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474074678) + loadout.Equipment[1]);
				GameState2.Log.BufferInfo(ResourceStrings.ResolveString(474073538) + loadout.Equipment[2]);
			}
			// Effects volume comes before master volume, which is the reverse of how the fields
			// are declared.
			writer.WriteLine(EffectsVolume.ToString(CultureInfo.InvariantCulture));
			writer.WriteLine(MasterVolume.ToString(CultureInfo.InvariantCulture));
			writer.WriteLine(ShowHints);
			writer.WriteLine(ShowNames);
			writer.WriteLine(GetUiScale().ToString(CultureInfo.InvariantCulture));
			writer.WriteLine(DisplayName);
			writer.WriteLine(GetIsFullscreen());
			writer.WriteLine(ShowCrosshair);
			// Writes both the stored fullscreen setting and the game's current fullscreen state,
			// each on its own line.
			writer.WriteLine(GameContext.GetGame().IsFullscreen());
			writer.WriteLine(ShowMinimap);
			writer.WriteLine(FieldOfView.ToString(CultureInfo.InvariantCulture));
			// Written through CultureInfo.ToString, which produces the culture name, for example
			// en-US.
			writer.WriteLine((object)GetCulture());
			writer.WriteLine(PlayMusic);
			writer.WriteLine(PlaySoundEffects);
			for (int i = 0; i < ChecksumTable.Length; i++)
				writer.WriteLine(ChecksumTable[i]);
			// Input bindings are appended last, after the ChecksumTable lines.
			InputBindings.SaveBindings(writer);
		}
	}

	/// <summary>
	/// A conversation with one peer. AddMessage sets NeedsNotify on every message, and
	/// OnPrivateMessage clears it once a sound notification has been posted.
	/// </summary>
	internal sealed class PrivateChat
	{
		internal bool NeedsNotify;
		internal string Nickname;
		internal TextLogPanel Log = new TextLogPanel();

		internal PrivateChat(string nickname)
		{
			Nickname = nickname;
		}

		internal void AddMessage(ChatMessage message, int width, Color nameColor, Color textColor)
		{
			Log.AddLogMessage(message, width, nameColor, textColor);
			NeedsNotify = true;
		}
	}

	internal struct ImageEntry
	{
		internal Texture2D Texture;
		internal string Title;
		internal string Caption;
	}
}
