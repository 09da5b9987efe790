/*
 * Holds process-wide game state in one static class: paths, version strings, logging, content
 * caches, word lists, static item tables and scoring math. The static constructor builds the class
 * and trade tables, opens a session log under the temp folder, and fixes the executable, documents
 * and temp directories. It then builds the grenade and weapon tables. InitializeContent later
 * watches those three directories and fills the mod, content, skin and cosmetic caches from them,
 * resetting profile loadouts whose custom items are gone. The crash handler flushes play time,
 * runs the logout path, writes diagnostics to the buffered logs and keeps an error window open
 * until it is closed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.Win32;
using System.Diagnostics;
using Ionic.Zip;
using Microsoft.Xna.Framework;
using System.Net;
using System.Globalization;
using System.Reflection;
using System.Text;

internal static partial class GameState2
{
    /// <summary>
    /// LoadWordLists stores entries upper-cased. After that call, every change rewrites the whole
    /// list to a file in the documents directory through OnBannedWordsChanged.
    /// </summary>
    internal static ObservableCollection<string> BannedWords = new ObservableCollection<string>();
    /// <summary>
    /// Upper-cased like BannedWords. After LoadWordLists, each added item is also sent as a remote
    /// log line before the whole file is rewritten.
    /// </summary>
    internal static ObservableCollection<string> ReportedWords = new ObservableCollection<string>();
    /// <summary>
    /// The static constructor creates this from SessionLogPath. Because it is readonly, the same
    /// buffer serves the whole process; the crash handler writes it out with FlushToFile.
    /// </summary>
    internal static readonly BufferedLogger Log;
    internal static BufferedLogger SecondaryLog;
    internal static readonly string SessionLogPath;
    internal static string PendingText;
    private static string installPath;
    /// <summary>
    /// Null means the registry has not been read yet. LoadInstallInfo sets this and installPath
    /// together, so calling either getter fills both.
    /// </summary>
    private static bool? isInstalled;
    /// <summary>
    /// Built once on first access and never refreshed, so GetBaseInstallPath and GetClientDataPath
    /// do not see a later registry change.
    /// </summary>
    private static string baseInstallPath;
    private static string clientDataPath;
    /// <summary>
    /// Sent with every remote log request and with logout. LogoutUser resets it to string.Empty.
    /// SendLogRequest reads it when its worker runs, not when the request was queued.
    /// </summary>
    internal static string ClientId;
    /// <summary>
    /// Null or empty means not built yet; GetFullVersion and GetShortVersion fill these from the
    /// executing assembly's version on first use.
    /// </summary>
    private static string fullVersion;
    private static string shortVersion;
    internal static byte SmallBufferSize = 16;
    internal static byte LargeBufferSize = 32;
    /// <summary>
    /// InitializeContent rebuilds this in the order exe, temp, documents. Every Extract method
    /// scans it, and the skin and cosmetic ones skip the entry equal to GetExeDirectory.
    /// </summary>
    private static readonly List<string> contentDirectories = new List<string>();
    /// <summary>
    /// Caches keyed by uint id. InitializeContent clears the mod and content caches itself, while
    /// ExtractSkinPackages and ExtractCosmeticPackages clear their own. DownloadSkinPackage adds to
    /// SkinPackages on demand.
    /// </summary>
    internal static FileIndexCache<MapInfo> ModPackages = new FileIndexCache<MapInfo>();
    internal static FileIndexCache<Structure> ContentPackages = new FileIndexCache<Structure>();
    internal static FileIndexCache<WeaponModel2> SkinPackages = new FileIndexCache<WeaponModel2>();
    internal static FileIndexCache<TextureAsset> CosmeticPackages = new FileIndexCache<TextureAsset>();
    
    /// <summary>
    /// InitializeContent creates all three watchers together. A null ExeDirWatcher is what makes it
    /// try again, and a creation failure resets all three to null.
    /// </summary>
    internal static FileSystemWatcher ExeDirWatcher = null;
    internal static FileSystemWatcher DocumentsWatcher = null;
    internal static FileSystemWatcher TempDirWatcher = null;
    /// <summary>
    /// OnContentFileChanged sets this to true on any watched change, delete or rename; nothing in
    /// this class sets it back to false.
    /// </summary>
    internal static bool ContentChanged = false;
    internal static bool ShutdownRequested = false;
    internal static uint NextId = 0;

    /// <summary>
    /// Static field initializers run before the static constructor body, so these names are
    /// resolved once, when the type is first touched. The field is readonly, but the list itself
    /// can still be changed.
    /// </summary>
    internal static readonly List<string> ExecutableNames = new List<string>
	{
		ResourceStrings.ResolveString(474086930),
		ResourceStrings.ResolveString(474086945),
		ResourceStrings.ResolveString(474086964),
		ResourceStrings.ResolveString(474086968),
		ResourceStrings.ResolveString(474085838),
		ResourceStrings.ResolveString(474085853),
		ResourceStrings.ResolveString(474085869),
		ResourceStrings.ResolveString(474085875)
	};

    internal static readonly List<string> DataFileNames = new List<string>
	{
		ResourceStrings.ResolveString(474085760),
		ResourceStrings.ResolveString(474085783),
		ResourceStrings.ResolveString(474085796),
		ResourceStrings.ResolveString(474085802),
		ResourceStrings.ResolveString(474085820)
	};

    internal static readonly string[] ConfigFileNames = new string[]
	{
		ResourceStrings.ResolveString(474085708),
		ResourceStrings.ResolveString(474085733),
		ResourceStrings.ResolveString(474085758),
		ResourceStrings.ResolveString(474085655)
	};

    internal static readonly uint[] ChecksumKeys = new uint[4]
	{
        0u,
		0u,
		0u,
		0u
	};

    internal static Random RandomSource = new Random();
    /// <summary>
    /// FilterBannedWords compares each lowercased, stripped token against this list with an exact
    /// List.Contains, a linear scan per token. An entry therefore only matches if it is stored in
    /// that same normalized form.
    /// </summary>
    private static readonly List<string> ProfanityWords = new List<string>
	{
		ResourceStrings.ResolveString(474085672),
		ResourceStrings.ResolveString(474085683),
		ResourceStrings.ResolveString(474085574),
		ResourceStrings.ResolveString(474085577),
		ResourceStrings.ResolveString(474085587),
		ResourceStrings.ResolveString(474085606),
		ResourceStrings.ResolveString(474085609),
		ResourceStrings.ResolveString(474085628),
		ResourceStrings.ResolveString(474085504),
		ResourceStrings.ResolveString(474085515),
		ResourceStrings.ResolveString(474085533),
		ResourceStrings.ResolveString(474085537),
		ResourceStrings.ResolveString(474085553),
		ResourceStrings.ResolveString(474085440),
		ResourceStrings.ResolveString(474085462),
		ResourceStrings.ResolveString(474085477),
		ResourceStrings.ResolveString(474085492),
		ResourceStrings.ResolveString(474085496),
		ResourceStrings.ResolveString(474085388),
		ResourceStrings.ResolveString(474085392),
		ResourceStrings.ResolveString(474085414),
		ResourceStrings.ResolveString(474085418),
		ResourceStrings.ResolveString(474085433),
		ResourceStrings.ResolveString(474086351),
		ResourceStrings.ResolveString(474086366),
		ResourceStrings.ResolveString(474086376),
		ResourceStrings.ResolveString(474086398),
		ResourceStrings.ResolveString(474086284),
		ResourceStrings.ResolveString(474086301),
		ResourceStrings.ResolveString(474086306),
		ResourceStrings.ResolveString(474086326),
		ResourceStrings.ResolveString(474086212),
		ResourceStrings.ResolveString(474086219),
		ResourceStrings.ResolveString(474086233),
		ResourceStrings.ResolveString(474086255),
		ResourceStrings.ResolveString(474086270),
		ResourceStrings.ResolveString(474086156),
		ResourceStrings.ResolveString(474086163),
		ResourceStrings.ResolveString(474086177),
		ResourceStrings.ResolveString(474086199),
		ResourceStrings.ResolveString(474086084),
		ResourceStrings.ResolveString(474086088),
		ResourceStrings.ResolveString(474086099),
		ResourceStrings.ResolveString(474086119),
		ResourceStrings.ResolveString(474086132),
		ResourceStrings.ResolveString(474086138),
		ResourceStrings.ResolveString(474086025),
		ResourceStrings.ResolveString(474086042),
		ResourceStrings.ResolveString(474086056),
		ResourceStrings.ResolveString(474086076),
		ResourceStrings.ResolveString(474085953),
		ResourceStrings.ResolveString(474085974),
		ResourceStrings.ResolveString(474085976),
		ResourceStrings.ResolveString(474085999),
		ResourceStrings.ResolveString(474086014),
		ResourceStrings.ResolveString(474085901),
		ResourceStrings.ResolveString(474085904),
		ResourceStrings.ResolveString(474085921),
		ResourceStrings.ResolveString(474085940),
		ResourceStrings.ResolveString(474085944),
		ResourceStrings.ResolveString(474056131),
		ResourceStrings.ResolveString(474056150),
		ResourceStrings.ResolveString(474056153),
		ResourceStrings.ResolveString(474056168),
		ResourceStrings.ResolveString(474056188),
		ResourceStrings.ResolveString(474056071),
		ResourceStrings.ResolveString(474056074),
		ResourceStrings.ResolveString(474056089),
		ResourceStrings.ResolveString(474056104),
		ResourceStrings.ResolveString(474056120),
		ResourceStrings.ResolveString(474056010),
		ResourceStrings.ResolveString(474056030),
		ResourceStrings.ResolveString(474056045),
		ResourceStrings.ResolveString(474056062),
		ResourceStrings.ResolveString(474055951),
		ResourceStrings.ResolveString(474055961),
		ResourceStrings.ResolveString(474055977),
		ResourceStrings.ResolveString(474055992),
		ResourceStrings.ResolveString(474055880),
		ResourceStrings.ResolveString(474055890),
		ResourceStrings.ResolveString(474055907),
		ResourceStrings.ResolveString(474055922),
		ResourceStrings.ResolveString(474055813),
		ResourceStrings.ResolveString(474055823),
		ResourceStrings.ResolveString(474055825),
		ResourceStrings.ResolveString(474055846),
		ResourceStrings.ResolveString(474055860),
		ResourceStrings.ResolveString(474055871),
		ResourceStrings.ResolveString(474055757),
		ResourceStrings.ResolveString(474055774),
		ResourceStrings.ResolveString(474055784),
		ResourceStrings.ResolveString(474055802),
		ResourceStrings.ResolveString(474055693),
		ResourceStrings.ResolveString(474055708),
		ResourceStrings.ResolveString(474055725),
		ResourceStrings.ResolveString(474055743),
		ResourceStrings.ResolveString(474056643),
		ResourceStrings.ResolveString(474056658),
		ResourceStrings.ResolveString(474056674),
		ResourceStrings.ResolveString(474056700),
		ResourceStrings.ResolveString(474056590),
		ResourceStrings.ResolveString(474056601),
		ResourceStrings.ResolveString(474056628),
		ResourceStrings.ResolveString(474056639),
		ResourceStrings.ResolveString(474056514),
		ResourceStrings.ResolveString(474056533),
		ResourceStrings.ResolveString(474056548),
		ResourceStrings.ResolveString(474056552),
		ResourceStrings.ResolveString(474056573),
		ResourceStrings.ResolveString(474056448),
		ResourceStrings.ResolveString(474056468),
		ResourceStrings.ResolveString(474056472),
		ResourceStrings.ResolveString(474056483),
		ResourceStrings.ResolveString(474056499),
		ResourceStrings.ResolveString(474056384),
		ResourceStrings.ResolveString(474056406),
		ResourceStrings.ResolveString(474056417),
		ResourceStrings.ResolveString(474056437),
		ResourceStrings.ResolveString(474056441),
		ResourceStrings.ResolveString(474056332),
		ResourceStrings.ResolveString(474056348),
		ResourceStrings.ResolveString(474056365),
		ResourceStrings.ResolveString(474056382),
		ResourceStrings.ResolveString(474056264),
		ResourceStrings.ResolveString(474056283),
		ResourceStrings.ResolveString(474056309),
		ResourceStrings.ResolveString(474056197),
		ResourceStrings.ResolveString(474056201),
		ResourceStrings.ResolveString(474056211),
		ResourceStrings.ResolveString(474056225),
		ResourceStrings.ResolveString(474056247),
		ResourceStrings.ResolveString(474055110),
		ResourceStrings.ResolveString(474055115),
		ResourceStrings.ResolveString(474055129),
		ResourceStrings.ResolveString(474055149),
		ResourceStrings.ResolveString(474055153),
		ResourceStrings.ResolveString(474055046),
		ResourceStrings.ResolveString(474055049),
		ResourceStrings.ResolveString(474055069),
		ResourceStrings.ResolveString(474055086),
		ResourceStrings.ResolveString(474055096),
		ResourceStrings.ResolveString(474054988),
		ResourceStrings.ResolveString(474054993),
		ResourceStrings.ResolveString(474055012),
		ResourceStrings.ResolveString(474055017),
		ResourceStrings.ResolveString(474055039),
		ResourceStrings.ResolveString(474054914),
		ResourceStrings.ResolveString(474054935),
		ResourceStrings.ResolveString(474054950),
		ResourceStrings.ResolveString(474054964),
		ResourceStrings.ResolveString(474054971),
		ResourceStrings.ResolveString(474054868),
		ResourceStrings.ResolveString(474054887),
		ResourceStrings.ResolveString(474054898),
		ResourceStrings.ResolveString(474054798),
		ResourceStrings.ResolveString(474054810),
		ResourceStrings.ResolveString(474054836),
		ResourceStrings.ResolveString(474054843),
		ResourceStrings.ResolveString(474054740),
		ResourceStrings.ResolveString(474054757),
		ResourceStrings.ResolveString(474054775),
		ResourceStrings.ResolveString(474054657),
		ResourceStrings.ResolveString(474054684),
		ResourceStrings.ResolveString(474054700),
		ResourceStrings.ResolveString(474054705),
		ResourceStrings.ResolveString(474055620),
		ResourceStrings.ResolveString(474055625),
		ResourceStrings.ResolveString(474055644),
		ResourceStrings.ResolveString(474055648),
		ResourceStrings.ResolveString(474055669),
		ResourceStrings.ResolveString(474055674),
		ResourceStrings.ResolveString(474055560),
		ResourceStrings.ResolveString(474055583),
		ResourceStrings.ResolveString(474055599),
		ResourceStrings.ResolveString(474055612),
		ResourceStrings.ResolveString(474055490),
		ResourceStrings.ResolveString(474055505),
		ResourceStrings.ResolveString(474055543),
		ResourceStrings.ResolveString(474055428),
		ResourceStrings.ResolveString(474055432),
		ResourceStrings.ResolveString(474055455),
		ResourceStrings.ResolveString(474055469),
		ResourceStrings.ResolveString(474055487),
		ResourceStrings.ResolveString(474055361),
		ResourceStrings.ResolveString(474055381),
		ResourceStrings.ResolveString(474055386),
		ResourceStrings.ResolveString(474055407),
		ResourceStrings.ResolveString(474055410),
		ResourceStrings.ResolveString(474055296),
		ResourceStrings.ResolveString(474055317),
		ResourceStrings.ResolveString(474055327),
		ResourceStrings.ResolveString(474055331),
		ResourceStrings.ResolveString(474055346),
		ResourceStrings.ResolveString(474055235),
		ResourceStrings.ResolveString(474055251),
		ResourceStrings.ResolveString(474055265),
		ResourceStrings.ResolveString(474055286),
		ResourceStrings.ResolveString(474055291),
		ResourceStrings.ResolveString(474055177),
		ResourceStrings.ResolveString(474055193),
		ResourceStrings.ResolveString(474055211),
		ResourceStrings.ResolveString(474055231),
		ResourceStrings.ResolveString(474058178),
		ResourceStrings.ResolveString(474058198),
		ResourceStrings.ResolveString(474058201),
		ResourceStrings.ResolveString(474058220),
		ResourceStrings.ResolveString(474058231),
		ResourceStrings.ResolveString(474058118),
		ResourceStrings.ResolveString(474058122),
		ResourceStrings.ResolveString(474058143),
		ResourceStrings.ResolveString(474058157),
		ResourceStrings.ResolveString(474058167),
		ResourceStrings.ResolveString(474058053),
		ResourceStrings.ResolveString(474058056),
		ResourceStrings.ResolveString(474058066),
		ResourceStrings.ResolveString(474058085),
		ResourceStrings.ResolveString(474058088),
		ResourceStrings.ResolveString(474058099),
		ResourceStrings.ResolveString(474057990),
		ResourceStrings.ResolveString(474058004),
		ResourceStrings.ResolveString(474058009),
		ResourceStrings.ResolveString(474058031),
		ResourceStrings.ResolveString(474058046),
		ResourceStrings.ResolveString(474057934),
		ResourceStrings.ResolveString(474057950),
		ResourceStrings.ResolveString(474057953),
		ResourceStrings.ResolveString(474057974),
		ResourceStrings.ResolveString(474057860),
		ResourceStrings.ResolveString(474057870),
		ResourceStrings.ResolveString(474057875),
		ResourceStrings.ResolveString(474057889),
		ResourceStrings.ResolveString(474057908),
		ResourceStrings.ResolveString(474057797),
		ResourceStrings.ResolveString(474057802),
		ResourceStrings.ResolveString(474057822),
		ResourceStrings.ResolveString(474057825),
		ResourceStrings.ResolveString(474057844),
		ResourceStrings.ResolveString(474057733),
		ResourceStrings.ResolveString(474057748),
		ResourceStrings.ResolveString(474057765),
		ResourceStrings.ResolveString(474057780),
		ResourceStrings.ResolveString(474058693),
		ResourceStrings.ResolveString(474058710),
		ResourceStrings.ResolveString(474058721),
		ResourceStrings.ResolveString(474058749),
		ResourceStrings.ResolveString(474058638),
		ResourceStrings.ResolveString(474058641),
		ResourceStrings.ResolveString(474058660),
		ResourceStrings.ResolveString(474058676),
		ResourceStrings.ResolveString(474058565),
		ResourceStrings.ResolveString(474058583),
		ResourceStrings.ResolveString(474058593),
		ResourceStrings.ResolveString(474058611),
		ResourceStrings.ResolveString(474058509),
		ResourceStrings.ResolveString(474058520),
		ResourceStrings.ResolveString(474058538),
		ResourceStrings.ResolveString(474058437),
		ResourceStrings.ResolveString(474058449),
		ResourceStrings.ResolveString(474058466),
		ResourceStrings.ResolveString(474058483),
		ResourceStrings.ResolveString(474058382),
		ResourceStrings.ResolveString(474058393),
		ResourceStrings.ResolveString(474058421),
		ResourceStrings.ResolveString(474058304),
		ResourceStrings.ResolveString(474058332),
		ResourceStrings.ResolveString(474058345),
		ResourceStrings.ResolveString(474058244),
		ResourceStrings.ResolveString(474058262),
		ResourceStrings.ResolveString(474058265),
		ResourceStrings.ResolveString(474058285),
		ResourceStrings.ResolveString(474058303),
		ResourceStrings.ResolveString(474057162),
		ResourceStrings.ResolveString(474057183),
		ResourceStrings.ResolveString(474057194),
		ResourceStrings.ResolveString(474057214),
		ResourceStrings.ResolveString(474057091),
		ResourceStrings.ResolveString(474057110),
		ResourceStrings.ResolveString(474057115),
		ResourceStrings.ResolveString(474057128),
		ResourceStrings.ResolveString(474057148),
		ResourceStrings.ResolveString(474057025),
		ResourceStrings.ResolveString(474057046),
		ResourceStrings.ResolveString(474057051),
		ResourceStrings.ResolveString(474057064),
		ResourceStrings.ResolveString(474057086),
		ResourceStrings.ResolveString(474056960),
		ResourceStrings.ResolveString(474056982),
		ResourceStrings.ResolveString(474056997),
		ResourceStrings.ResolveString(474057012),
		ResourceStrings.ResolveString(474057019),
		ResourceStrings.ResolveString(474056905),
		ResourceStrings.ResolveString(474056920),
		ResourceStrings.ResolveString(474056943),
		ResourceStrings.ResolveString(474056956),
		ResourceStrings.ResolveString(474056834),
		ResourceStrings.ResolveString(474056853),
		ResourceStrings.ResolveString(474056858),
		ResourceStrings.ResolveString(474056878),
		ResourceStrings.ResolveString(474056888),
		ResourceStrings.ResolveString(474056783),
		ResourceStrings.ResolveString(474056787),
		ResourceStrings.ResolveString(474056806),
		ResourceStrings.ResolveString(474056811),
		ResourceStrings.ResolveString(474056825),
		ResourceStrings.ResolveString(474056719),
		ResourceStrings.ResolveString(474056734),
		ResourceStrings.ResolveString(474056738),
		ResourceStrings.ResolveString(474056757),
		ResourceStrings.ResolveString(474057669),
		ResourceStrings.ResolveString(474057674),
		ResourceStrings.ResolveString(474057693),
		ResourceStrings.ResolveString(474057697),
		ResourceStrings.ResolveString(474057715),
		ResourceStrings.ResolveString(474057600),
		ResourceStrings.ResolveString(474057620),
		ResourceStrings.ResolveString(474057625),
		ResourceStrings.ResolveString(474057644),
		ResourceStrings.ResolveString(474057655),
		ResourceStrings.ResolveString(474057659),
		ResourceStrings.ResolveString(474057551),
		ResourceStrings.ResolveString(474057565),
		ResourceStrings.ResolveString(474057569),
		ResourceStrings.ResolveString(474057590),
		ResourceStrings.ResolveString(474057595),
		ResourceStrings.ResolveString(474057480),
		ResourceStrings.ResolveString(474057501),
		ResourceStrings.ResolveString(474057507),
		ResourceStrings.ResolveString(474057521),
		ResourceStrings.ResolveString(474057414),
		ResourceStrings.ResolveString(474057419),
		ResourceStrings.ResolveString(474057433),
		ResourceStrings.ResolveString(474057453),
		ResourceStrings.ResolveString(474057463),
		ResourceStrings.ResolveString(474057466),
		ResourceStrings.ResolveString(474057357),
		ResourceStrings.ResolveString(474057363),
		ResourceStrings.ResolveString(474057377),
		ResourceStrings.ResolveString(474057392),
		ResourceStrings.ResolveString(474057286),
		ResourceStrings.ResolveString(474057289),
		ResourceStrings.ResolveString(474057304),
		ResourceStrings.ResolveString(474057324),
		ResourceStrings.ResolveString(474057329),
		ResourceStrings.ResolveString(474057222),
		ResourceStrings.ResolveString(474057237),
		ResourceStrings.ResolveString(474057252),
		ResourceStrings.ResolveString(474057259),
		ResourceStrings.ResolveString(474057273),
		ResourceStrings.ResolveString(474060232),
		ResourceStrings.ResolveString(474060252),
		ResourceStrings.ResolveString(474060258),
		ResourceStrings.ResolveString(474060272),
		ResourceStrings.ResolveString(474060160),
		ResourceStrings.ResolveString(474060183),
		ResourceStrings.ResolveString(474060199),
		ResourceStrings.ResolveString(474060212),
		ResourceStrings.ResolveString(474060216),
		ResourceStrings.ResolveString(474060099),
		ResourceStrings.ResolveString(474060119),
		ResourceStrings.ResolveString(474060132),
		ResourceStrings.ResolveString(474060143),
		ResourceStrings.ResolveString(474060156),
		ResourceStrings.ResolveString(474060039),
		ResourceStrings.ResolveString(474060043),
		ResourceStrings.ResolveString(474060057),
		ResourceStrings.ResolveString(474060079),
		ResourceStrings.ResolveString(474060083),
		ResourceStrings.ResolveString(474059974),
		ResourceStrings.ResolveString(474059989),
		ResourceStrings.ResolveString(474060004),
		ResourceStrings.ResolveString(474060014),
		ResourceStrings.ResolveString(474060028),
		ResourceStrings.ResolveString(474059911),
		ResourceStrings.ResolveString(474059914),
		ResourceStrings.ResolveString(474059928),
		ResourceStrings.ResolveString(474059947),
		ResourceStrings.ResolveString(474059961),
		ResourceStrings.ResolveString(474059849),
		ResourceStrings.ResolveString(474059865),
		ResourceStrings.ResolveString(474059887),
		ResourceStrings.ResolveString(474059900),
		ResourceStrings.ResolveString(474059783),
		ResourceStrings.ResolveString(474059786),
		ResourceStrings.ResolveString(474059805),
		ResourceStrings.ResolveString(474059820),
		ResourceStrings.ResolveString(474059825),
		ResourceStrings.ResolveString(474060741),
		ResourceStrings.ResolveString(474060747),
		ResourceStrings.ResolveString(474060760),
		ResourceStrings.ResolveString(474060781),
		ResourceStrings.ResolveString(474060785),
		ResourceStrings.ResolveString(474060677),
		ResourceStrings.ResolveString(474060680),
		ResourceStrings.ResolveString(474060691),
		ResourceStrings.ResolveString(474060704),
		ResourceStrings.ResolveString(474060724),
		ResourceStrings.ResolveString(474060728),
		ResourceStrings.ResolveString(474060620),
		ResourceStrings.ResolveString(474060626)
	};

    /// <summary>
    /// Keyed by player count from 2 to 16, and each list has exactly that many values. Checked list
    /// by list, the values never increase, the positives sum to 1 and the negatives to -1, so every
    /// curve sums to zero. ComputeRankWeights reads a curve by rank position and returns all zeros
    /// for counts that have no key here.
    /// </summary>
    internal static readonly Dictionary<int, List<float>> WeightCurves = new Dictionary<int, List<float>>
	{
		{
			2,
			new List<float>
			{
				1f,
				-1f
			}
		},

		{
			3,
			new List<float>
			{
				1f,
				-0.3f,
				-0.7f
			}
		},

		{
			4,
			new List<float>
			{
				0.7f,
				0.3f,
				-0.3f,
				-0.7f
			}
		},

		{
			5,
			new List<float>
			{
				0.7f,
				0.3f,
				-0.2f,
				-0.3f,
				-0.5f
			}
		},

		{
			6,
			new List<float>
			{
				0.5f,
				0.3f,
				0.2f,
				-0.2f,
				-0.3f,
				-0.5f
			}
		},

		{
			7,
			new List<float>
			{
				0.5f,
				0.3f,
				0.2f,
				-0.15f,
				-0.2f,
				-0.25f,
				-0.4f
			}
		},

		{
			8,
			new List<float>
			{
				0.4f,
				0.25f,
				0.2f,
				0.15f,
				-0.15f,
				-0.2f,
				-0.25f,
				-0.4f
			}
		},

		{
			9,
			new List<float>
			{
				0.4f,
				0.25f,
				0.2f,
				0.15f,
				-0.1f,
				-0.15f,
				-0.2f,
				-0.25f,
				-0.3f
			}
		},

		{
			10,
			new List<float>
			{
				0.3f,
				0.25f,
				0.2f,
				0.15f,
				0.1f,
				-0.1f,
				-0.15f,
				-0.2f,
				-0.25f,
				-0.3f
			}
		},

		{
			11,
			new List<float>
			{
				0.3f,
				0.25f,
				0.2f,
				0.15f,
				0.1f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.23f,
				-0.28f
			}
		},

		{
			12,
			new List<float>
			{
				0.28f,
				0.23f,
				0.18f,
				0.14f,
				0.1f,
				0.07f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.23f,
				-0.28f
			}
		},

		{
			13,
			new List<float>
			{
				0.28f,
				0.23f,
				0.18f,
				0.14f,
				0.1f,
				0.07f,
				-0.05f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.21f,
				-0.25f
			}
		},

		{
			14,
			new List<float>
			{
				0.25f,
				0.21f,
				0.18f,
				0.14f,
				0.1f,
				0.07f,
				0.05f,
				-0.05f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.21f,
				-0.25f
			}
		},

		{
			15,
			new List<float>
			{
				0.25f,
				0.21f,
				0.18f,
				0.14f,
				0.1f,
				0.07f,
				0.05f,
				0f,
				-0.04f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.22f,
				-0.25f
			}
		},

		{
			16,
			new List<float>
			{
				0.25f,
				0.22f,
				0.18f,
				0.14f,
				0.1f,
				0.07f,
				0.04f,
				0f,
				0f,
				-0.04f,
				-0.07f,
				-0.1f,
				-0.14f,
				-0.18f,
				-0.22f,
				-0.25f
			}
		}
	};

    /// <summary>
    /// Built in the static constructor. Keys 0 to 4 pair with ClassKind None, Soldier,
    /// Demolitionist, Scout and Ninja, each with a resolved name and three LocalizedEntry rows.
    /// </summary>
    internal static Dictionary<int, ModifierSet> ClassDefinitions;
    /// <summary>
    /// Keys 0 to 3 pair with ItemDataSource None, Carpenter, Architect and Miner, each with three
    /// ItemDefinition2 rows.
    /// </summary>
    internal static Dictionary<int, WeaponPartSet> TradeDefinitions;
    /// <summary>
    /// InitializeGrenadeAndWeaponDefinitions fills these two and replaces both dictionaries each
    /// time it runs.
    /// </summary>
    internal static Dictionary<GrenadeKind, LocalizedLabel> GrenadeDefinitions;
    internal static Dictionary<WeaponKind, ItemDefinition> WeaponDefinitions;
    private static string exeDirectory, tempDirectory, documentsDirectory;

    /// <summary>
    /// Sorts by Item2 from high to low by negating int.CompareTo, which only returns -1, 0 or 1, so
    /// the negation cannot overflow. Equal Item2 values compare as 0, and List.Sort is unstable, so
    /// tied tuples may come out in any order.
    /// </summary>
    internal struct DescendingSecondItemComparer : IComparer<Tuple<int, int>>
    {
        public int Compare(Tuple<int, int> x, Tuple<int, int> y)
        {
            return -x.Item2.CompareTo(y.Item2);
        }
    }

    /// <summary>
    /// Same descending order on the int in Item2, for the tuple shape ComputeRankWeights takes.
    /// That method needs equal Item2 values to sit next to each other, which this ordering gives.
    /// </summary>
    internal struct DescendingScoreComparer : IComparer<Tuple<ScoredEntry, int>>
    {
        public int Compare(Tuple<ScoredEntry, int> x, Tuple<ScoredEntry, int> y)
        {
            return -x.Item2.CompareTo(y.Item2);
        }
    }

    /// <summary>
    /// One player's score. Id keys the ComputeTeamPayouts result, Color picks the team, and Value
    /// is summed into team totals and used for shares.
    /// </summary>
    internal struct ScoredEntry
    {
        internal byte Id;
        internal Team Color;
        internal int Value;
    }

    /// <summary>
    /// Carries the source and message strings to SendLogRequest through the BackgroundWorker
    /// argument.
    /// </summary>
    private sealed class LogRequest
    {
        public string Source;
        public string Message;
    }

    #region Odins
    /// <summary>
    /// Runs once, after all field initializers, and the order of its steps matters. SessionLogPath
    /// needs GetShortVersion, Log needs SessionLogPath, and the directory setters must run before
    /// anything reads the paths. An exception that escapes here surfaces as a
    /// TypeInitializationException on the first use of the class.
    /// </summary>
    static GameState2()
    {
        // Dictionary initializers call Add, so a repeated key would throw while the type
        // initializes. Entry 0 holds only neutral values: multipliers of 1f and integers of 0.
        ClassDefinitions = new Dictionary<int, ModifierSet>
		{
			{
				0,
				new ModifierSet(ClassKind.XYZ_None, ResourceStrings.ResolveString(474079006), new LocalizedEntry(ResourceStrings.ResolveString(474079006), 1f, 1f, 0, 1f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474079006), 1f, 1f, 0, 1f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474079006), 1f, 1f, 0, 1f, 1f, 0))
			},

			{
				1,
				new ModifierSet(ClassKind.XYZ_Soldier, ResourceStrings.ResolveString(474060646), new LocalizedEntry(ResourceStrings.ResolveString(474060660), 1.35f, 1f, 0, 1f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474060564), 1f, 1f, 25, 1f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474060589), 1f, 1f, 0, 1f, 1f, 1))
			},

			{
				2,
				new ModifierSet(ClassKind.XYZ_Demolitionist, ResourceStrings.ResolveString(474060481), new LocalizedEntry(ResourceStrings.ResolveString(474060510), 1f, 1.35f, 0, 1f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474060423), 1f, 1f, 0, 1f, 1f, 64), new LocalizedEntry(ResourceStrings.ResolveString(474060450), 1f, 1f, 0, 1f, 1f, 16))
			},

			{
				3,
				new ModifierSet(ClassKind.XYZ_Scout, ResourceStrings.ResolveString(474060356), new LocalizedEntry(ResourceStrings.ResolveString(474060360), 1f, 1f, 0, 1.3f, 1f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474060389), 1f, 1f, 0, 1f, 1f, 32), new LocalizedEntry(ResourceStrings.ResolveString(474060400), 1f, 1f, 0, 1f, 1f, 128))
			},

			{
				4,
				new ModifierSet(ClassKind.XYZ_Ninja, ResourceStrings.ResolveString(474060293), new LocalizedEntry(ResourceStrings.ResolveString(474060297), 1f, 1f, 0, 1f, 1.25f, 0), new LocalizedEntry(ResourceStrings.ResolveString(474060332), 1f, 1f, 0, 1f, 1f, 256), new LocalizedEntry(ResourceStrings.ResolveString(474060345), 1f, 1f, 0, 1f, 1f, 512))
			}
		};

        // Same layout as ClassDefinitions but with ItemDefinition2 rows; entry 0 again carries
        // only 1f and 0 values.
        TradeDefinitions = new Dictionary<int, WeaponPartSet>
		{
			{
				0,
				new WeaponPartSet(ItemDataSource.None, ResourceStrings.ResolveString(474079006), new ItemDefinition2(ResourceStrings.ResolveString(474079006), 0, 1f, 1f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474079006), 0, 1f, 1f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474079006), 0, 1f, 1f, 0, 1f, 0))
			},

			{
				1,
				new WeaponPartSet(ItemDataSource.Carpenter, ResourceStrings.ResolveString(474059210), new ItemDefinition2(ResourceStrings.ResolveString(474059226), -3, 1f, 1f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059255), 0, 0.25f, 1f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059151), 0, 1f, 1f, 0, 1f, 1))
			},

			{
				2,
				new WeaponPartSet(ItemDataSource.Architect, ResourceStrings.ResolveString(474059168), new ItemDefinition2(ResourceStrings.ResolveString(474059184), 0, 1f, 1f, 1000, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059081), 0, 1f, 1f, 0, 0.75f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059106), 0, 1f, 1f, 0, 1f, 2))
			},

			{
				3,
				new WeaponPartSet(ItemDataSource.Miner, ResourceStrings.ResolveString(474059134), new ItemDefinition2(ResourceStrings.ResolveString(474059010), 0, 1f, 0.5f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059044), 0, 1f, 1f, 0, 1f, 0), new ItemDefinition2(ResourceStrings.ResolveString(474059057), 0, 1f, 1f, 0, 1f, 4))
			}
		};

        // Builds temp, then a resolved folder, then major.minor, then a file name formatted from
        // DateTime.Now. Logs from different versions land in separate folders, and each start gets
        // its own time-stamped file.
        SessionLogPath = Path.Combine(Path.Combine(Path.GetTempPath(), ResourceStrings.ResolveString(474058967)), Path.Combine(GetShortVersion(), string.Format(ResourceStrings.ResolveString(474058978), DateTime.Now)));
        Log = new BufferedLogger(SessionLogPath);
        // The executable's folder plus a resolved subfolder. Unlike the documents and temp
        // folders, it is not created here.
        SetExeDirectory(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), ResourceStrings.ResolveString(474084145)));
        try
        {
            // SpecialFolderOption.Create asks the system to create the base Personal folder if it
            // is missing. Directory.CreateDirectory does nothing when the target already exists.
            SetDocumentsDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ResourceStrings.ResolveString(474058880)));
            Directory.CreateDirectory(GetDocumentsDirectory());
        }
        catch (IOException)
        {
            // Falls back to a second resolved folder name under the same base. Only IOException is
            // caught, so UnauthorizedAccessException from the first try propagates, and so does
            // any exception from this second try.
            SetDocumentsDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create), ResourceStrings.ResolveString(474058903)));
            Directory.CreateDirectory(GetDocumentsDirectory());
        }
        try
        {
            // The temp folder uses the same resolved name and the same IOException fallback as the
            // documents folder.
            SetTempDirectory(Path.Combine(Path.GetTempPath(), ResourceStrings.ResolveString(474058880)));
            Directory.CreateDirectory(GetTempDirectory());
        }
        catch (IOException)
        {
            SetTempDirectory(Path.Combine(Path.GetTempPath(), ResourceStrings.ResolveString(474058903)));
            Directory.CreateDirectory(GetTempDirectory());
        }
        // Runs last, after the paths and the log exist, and builds GrenadeDefinitions and
        // WeaponDefinitions.
        InitializeGrenadeAndWeaponDefinitions();
    }
    #endregion // Odins

    #region Canono
    /// <summary>
    /// Writes one info line per module of the current process: name, file path, memory size, file
    /// version and product version, joined by resolved separators. One try covers the whole loop,
    /// so an exception on any module ends the listing. Only the lines already buffered and a single
    /// error line remain.
    /// </summary>
    private static void LogLoadedModules()
    {
        try
        {
            foreach (ProcessModule module in Process.GetCurrentProcess().Modules)
            {
                BufferedLogger logger = Log;
                object[] array = new object[10];
                array[0] = module.ModuleName;
                array[1] = ResourceStrings.ResolveString(474071252);
                array[2] = module.FileName;
                array[3] = ResourceStrings.ResolveString(474058819);
                array[4] = module.ModuleMemorySize;
                array[5] = ResourceStrings.ResolveString(474058847);
                array[6] = module.FileVersionInfo.FileVersion;
                array[7] = ResourceStrings.ResolveString(474058868);
                array[8] = module.FileVersionInfo.ProductVersion;
                array[9] = ResourceStrings.ResolveString(474071202);
                logger.BufferInfo(string.Concat(array));
            }
        }
        catch (Exception)
        {
            Log.BufferError(ResourceStrings.ResolveString(474058764));
        }
    }

    /// <summary>
    /// NewItems is null for removals and resets, so those only rewrite the file. Each new item
    /// starts its own background log request, and then the full list, not just the change, is
    /// written over the file.
    /// </summary>
    private static void OnReportedWordsChanged(object obj, NotifyCollectionChangedEventArgs dev)
    {
        if (dev.NewItems != null)
        {
            foreach (object item in dev.NewItems)
            {
                LogInBackground(ResourceStrings.ResolveString(474058796), item.ToString());
            }
        }
        try
        {
            // DirectoryNotFoundException is ignored, so a missing documents folder drops the save
            // without notice. Other I/O exceptions reach whichever code changed the collection.
            File.WriteAllLines(Path.Combine(GetDocumentsDirectory(), ResourceStrings.ResolveString(474058803)), ReportedWords);
        }
        catch (DirectoryNotFoundException)
        {
        }
    }

    /// <summary>
    /// Ignores the event details and rewrites the whole list after any add, remove or reset.
    /// </summary>
    private static void OnBannedWordsChanged(object obj, NotifyCollectionChangedEventArgs dev)
    {
        try
        {
            File.WriteAllLines(Path.Combine(GetDocumentsDirectory(), ResourceStrings.ResolveString(474059721)), BannedWords);
        }
        catch (DirectoryNotFoundException)
        {
        }
    }

    /// <summary>
    /// Starts a new BackgroundWorker per call and returns at once. No completion handler is
    /// attached, so the caller never learns whether the send worked. Several calls in a row can run
    /// in parallel on the thread pool, with no ordering between them.
    /// </summary>
    internal static void LogInBackground(string contTyp, string cntnt)
    {
        LogRequest request = new LogRequest();
        request.Source = contTyp;
        request.Message = cntnt;
        BackgroundWorker backgroundWorker = new BackgroundWorker();
        backgroundWorker.DoWork += new DoWorkEventHandler(SendLogRequest);
        backgroundWorker.WorkerSupportsCancellation = false;
        backgroundWorker.WorkerReportsProgress = false;
        backgroundWorker.RunWorkerAsync(request);
    }

    /// <summary>
    /// Runs on a thread-pool thread. It opens a UserAuthenticationClient for a resolved endpoint
    /// and GetClientDataPath, sends ClientId with the source and message, and disposes the client
    /// in finally. Every exception, including one from building the client path, is swallowed.
    /// </summary>
    private static void SendLogRequest(object sender, DoWorkEventArgs e)
    {
        LogRequest request = (LogRequest)e.Argument;
        try
        {
            UserAuthenticationClient userAuthenticationClient = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GetClientDataPath());
            try
            {
                userAuthenticationClient.LogThis(ClientId, request.Source, request.Message);
            }
            finally
            {
                if (userAuthenticationClient != null)
                {
                    ((IDisposable)userAuthenticationClient).Dispose();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Reads the registry on the first call and returns the cached value after that. When the
    /// product is not marked as installed, the value is the resolved default string.
    /// </summary>
    internal static string GetInstallPath()
    {
        if (installPath == null)
        {
            LoadInstallInfo();
        }
        return installPath;
    }

    /// <summary>
    /// Same lazy read as GetInstallPath; isInstalled is non-null after LoadInstallInfo, so .Value
    /// cannot throw here.
    /// </summary>
    internal static bool IsInstalled()
    {
        if (!isInstalled.HasValue)
        {
            LoadInstallInfo();
        }
        return isInstalled.Value;
    }

    /// <summary>
    /// Starts from the resolved default path and false, then opens a resolved subkey under
    /// HKEY_LOCAL_MACHINE read-only. Only when the flag value exists and Convert.ToBoolean gives
    /// true, and the path value also exists, does it store that path (cast to string) and set true.
    /// A missing key, a false flag or a missing path keeps the defaults.
    /// </summary>
    private static void LoadInstallInfo()
    {
        installPath = ResourceStrings.ResolveString(474059738);
        isInstalled = new bool?(false);
        RegistryKey registryKey = Registry.LocalMachine;
        registryKey = registryKey.OpenSubKey(ResourceStrings.ResolveString(474059763));
        if (registryKey != null)
        {
            object value = registryKey.GetValue(ResourceStrings.ResolveString(474059678));
            if (value != null && Convert.ToBoolean(value))
            {
                value = registryKey.GetValue(ResourceStrings.ResolveString(474059689));
                if (value != null)
                {
                    installPath = (string)value;
                    isInstalled = new bool?(true);
                }
            }
            registryKey.Close();
        }
    }

    /// <summary>
    /// A resolved prefix plus GetInstallPath, built once. GetClientDataPath appends a resolved
    /// suffix to this and is cached the same way, so both keep whatever LoadInstallInfo found on
    /// first use.
    /// </summary>
    internal static string GetBaseInstallPath()
    {
        if (baseInstallPath == null)
        {
            baseInstallPath = ResourceStrings.ResolveString(474059589) + GetInstallPath();
        }
        return baseInstallPath;
    }

    internal static string GetClientDataPath()
    {
        if (clientDataPath == null)
        {
            clientDataPath = GetBaseInstallPath() + ResourceStrings.ResolveString(474059595);
        }
        return clientDataPath;
    }

    /// <summary>
    /// Uses the default assembly auto-version layout: Build counts days after the base date, and
    /// Revision counts seconds since midnight divided by two. For example, Build 5000 and Revision
    /// 21600 give 5000 days after the base at 12:00, since 21600 * 2 = 43200 seconds.
    /// </summary>
    internal static DateTime GetBuildDate()
    {
        Version version = Assembly.GetExecutingAssembly().GetName().Version;
        return new DateTime(2000, 1, 1).AddDays((double)version.Build).AddSeconds((double)(version.Revision * 2));
    }

    /// <summary>
    /// Joins Major, Minor, Build and Revision with one resolved separator between each pair and
    /// caches the result. string.IsNullOrEmpty means an empty cached value also triggers a rebuild.
    /// </summary>
    internal static string GetFullVersion()
    {
        if (string.IsNullOrEmpty(fullVersion))
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            fullVersion = string.Concat(new object[]
			{
				version.Major,
				ResourceStrings.ResolveString(474087400),
				version.Minor,
				ResourceStrings.ResolveString(474087400),
				version.Build,
				ResourceStrings.ResolveString(474087400),
				version.Revision
			});
        }
        return fullVersion;
    }

    /// <summary>
    /// Major and Minor only, with the same separator. The static constructor calls this for
    /// SessionLogPath, which works because the field starts as null and is filled here.
    /// </summary>
    internal static string GetShortVersion()
    {
        if (string.IsNullOrEmpty(shortVersion))
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            shortVersion = string.Concat(new object[]
			{
				version.Major,
				ResourceStrings.ResolveString(474087400),
				version.Minor
			});
        }
        return shortVersion;
    }

    /// <summary>
    /// These getters return null until the static constructor sets them. The setters are private,
    /// so only the static constructor changes these three paths.
    /// </summary>
    internal static string GetExeDirectory()
    {
        return exeDirectory;
    }

    private static void SetExeDirectory(string value)
    {
        exeDirectory = value;
    }

    internal static string GetTempDirectory()
    {
        return tempDirectory;
    }

    private static void SetTempDirectory(string value)
    {
        tempDirectory = value;
    }

    internal static string GetDocumentsDirectory()
    {
        return documentsDirectory;
    }

    private static void SetDocumentsDirectory(string value)
    {
        documentsDirectory = value;
    }

    /// <summary>
    /// Can be called again to rescan content. Watchers are created only while ExeDirWatcher is
    /// null. Each watches its folder and all subfolders with one resolved filter and sends Changed,
    /// Deleted and Renamed events to OnContentFileChanged; Created events are not subscribed.
    /// </summary>
    internal static void InitializeContent()
    {
        if (ExeDirWatcher == null)
        {
            try
            {
                ExeDirWatcher = new FileSystemWatcher(GetExeDirectory(), ResourceStrings.ResolveString(474059646));
                DocumentsWatcher = new FileSystemWatcher(GetDocumentsDirectory(), ResourceStrings.ResolveString(474059646));
                TempDirWatcher = new FileSystemWatcher(GetTempDirectory(), ResourceStrings.ResolveString(474059646));
                TempDirWatcher.IncludeSubdirectories = true;
                DocumentsWatcher.IncludeSubdirectories = true;
                ExeDirWatcher.IncludeSubdirectories = true;
                TempDirWatcher.EnableRaisingEvents = true;
                DocumentsWatcher.EnableRaisingEvents = true;
                ExeDirWatcher.EnableRaisingEvents = true;
                FileSystemEventHandler value = new FileSystemEventHandler(OnContentFileChanged);
                // Renamed needs a RenamedEventHandler, but RenamedEventArgs derives from
                // FileSystemEventArgs, so the one handler method serves all three events.
                RenamedEventHandler value2 = new RenamedEventHandler(OnContentFileChanged);
                ExeDirWatcher.Changed += value;
                ExeDirWatcher.Deleted += value;
                ExeDirWatcher.Renamed += value2;
                DocumentsWatcher.Changed += value;
                DocumentsWatcher.Deleted += value;
                DocumentsWatcher.Renamed += value2;
                TempDirWatcher.Changed += value;
                TempDirWatcher.Deleted += value;
                TempDirWatcher.Renamed += value2;
            }
            catch (Exception ex)
            {
                // ArgumentException (for example, a folder that does not exist) and
                // FileNotFoundException are logged, and all three watchers are set to null so
                // content still loads without change tracking. Any other exception is rethrown.
                if (!(ex is ArgumentException) && !(ex is FileNotFoundException))
                {
                    throw;
                }
                TempDirWatcher = null;
                DocumentsWatcher = null;
                ExeDirWatcher = null;
                Log.BufferInfo(ex);
            }
        }
        // The directory order here sets the scan order in every Extract method: exe, then temp,
        // then documents. Only the mod and content caches are cleared here; the skin and cosmetic
        // extract methods clear their own.
        contentDirectories.Clear();
        contentDirectories.Add(GetExeDirectory());
        contentDirectories.Add(GetTempDirectory());
        contentDirectories.Add(GetDocumentsDirectory());
        ModPackages.Clear();
        ContentPackages.Clear();

        // Runs mods, content, skins, then cosmetics. The skin and cosmetic steps read and may
        // rewrite GameSession.Profile.Loadouts, so the profile must already be loaded before this
        // call.
        ExtractModPackages();
        ExtractContentPackages();
        ExtractSkinPackages();
        ExtractCosmeticPackages();

        // Logs each cached mod package, with failed ones already removed, and each content
        // package, by id, name and file path.
        foreach (uint num in ModPackages.GetKeys())
        {
            MapInfo mapInfo = ModPackages.Find(num);
            BufferedLogger logger = Log;
            object[] array = new object[6];
            array[0] = ResourceStrings.ResolveString(474059484);
            array[1] = num;
            array[2] = ResourceStrings.ResolveString(474059494);
            array[3] = mapInfo.Name;
            array[4] = ResourceStrings.ResolveString(474059499);
            array[5] = mapInfo.FilePath;
            logger.BufferInfo(string.Concat(array));
        }
        foreach (uint num in ContentPackages.GetKeys())
        {
            Structure structure = ContentPackages.Find(num);
            BufferedLogger logger = Log;
            object[] array = new object[6];
            array[0] = ResourceStrings.ResolveString(474059484);
            array[1] = num;
            array[2] = ResourceStrings.ResolveString(474059494);
            array[3] = structure.Name;
            array[4] = ResourceStrings.ResolveString(474059499);
            array[5] = structure.FilePath;
            logger.BufferInfo(string.Concat(array));
        }
    }

    /// <summary>
    /// Runs on the watcher's event thread. It only raises the flag and does not reload anything
    /// itself.
    /// </summary>
    private static void OnContentFileChanged(object sender, FileSystemEventArgs ee)
    {
        ContentChanged = true;
    }

    /// <summary>
    /// Works in two phases: index each directory's resolved content subfolder by a resolved
    /// pattern, then load each indexed Structure. An InvalidDataException or IOException in either
    /// phase shows the content error and asks the game window to close; any other exception is
    /// caught and ignored. An error in the first phase stops indexing but still moves on to
    /// loading, while the second phase returns.
    /// </summary>
    internal static void ExtractContentPackages()
    {
        try
        {
            foreach (string directory in contentDirectories)
            {
                ContentPackages.LoadFromDirectory(Path.Combine(directory, ResourceStrings.ResolveString(474059512)), ResourceStrings.ResolveString(474059406), true);
            }
        }
        catch (Exception ex)
        {
            if (ex is InvalidDataException || ex is IOException)
            {
                ShowMessage(ResourceStrings2.ContentErrorText(), ResourceStrings.ResolveString(474073142), MessageBoxButtons.OK, MessageBoxIcon.None);
                GameContext.GetGame().CloseWindow(true);
            }
        }
        foreach (Structure structure in ContentPackages.GetValues())
        {
            try
            {
                structure.LoadFromFile();
            }
            catch (Exception ex)
            {
                if (ex is InvalidDataException || ex is IOException)
                {
                    ShowMessage(ResourceStrings2.ContentErrorText(), ResourceStrings.ResolveString(474073142), MessageBoxButtons.OK, MessageBoxIcon.None);
                    GameContext.GetGame().CloseWindow(true);
                    return;
                }
            }
        }
        // Reached only if no Structure load failed with a data or I/O error.
        WeaponSelector.LoadWeapons();
    }

    /// <summary>
    /// Indexes each directory's resolved mod subfolder, then loads each MapInfo. Ids whose load
    /// fails with InvalidDataException, IOException or ZlibException are collected and removed
    /// after the loop, so the cache is not changed inside the foreach. Any other load exception,
    /// and any indexing exception, escapes to the caller.
    /// </summary>
    internal static void ExtractModPackages()
    {
        foreach (string directory in contentDirectories)
        {
            ModPackages.LoadFromDirectory(Path.Combine(directory, ResourceStrings.ResolveString(474085249)), ResourceStrings.ResolveString(474059646), true);
        }
        List<uint> list = new List<uint>();
        foreach (MapInfo mapInfo in ModPackages.GetValues())
        {
            try
            {
                mapInfo.LoadFromFile();
            }
            catch (Exception ex)
            {
                if (!(ex is InvalidDataException) && !(ex is IOException) && !(ex is Ionic.Zlib.ZlibException))
                {
                    throw;
                }
                list.Add(mapInfo.Id);
            }
        }
        foreach (uint num in list)
        {
            ModPackages.Remove(num);
        }
    }

    /// <summary>
    /// Rebuilds SkinPackages from the temp and documents folders only; the executable folder is
    /// skipped by string comparison with GetExeDirectory. Models that fail with data, I/O or zlib
    /// errors are dropped, as in ExtractModPackages.
    /// </summary>
    internal static void ExtractSkinPackages()
    {
        SkinPackages.Clear();
        foreach (string directory in contentDirectories)
        {
            if (directory != GetExeDirectory())
            {
                SkinPackages.LoadFromDirectory(Path.Combine(directory, ResourceStrings.ResolveString(474059421)), ResourceStrings.ResolveString(474059424), true);
            }
        }
        List<uint> list = new List<uint>();
        foreach (WeaponModel2 model in SkinPackages.GetValues())
        {
            try
            {
                model.LoadModel();
            }
            catch (Exception ex)
            {
                if (!(ex is InvalidDataException) && !(ex is IOException) && !(ex is Ionic.Zlib.ZlibException))
                {
                    throw;
                }
                list.Add(model.Id);
            }
        }
        foreach (uint num in list)
        {
            SkinPackages.Remove(num);
        }
        // A loadout pointing at a custom weapon that is no longer cached falls back to
        // AssaultRifle. SubscribeToServer then runs once, however many loadouts changed, and not
        // at all if none did.
        bool flag = false;
        foreach (ClassLoadout loadout in GameSession.Profile.Loadouts)
        {
            if (loadout.HasCustomWeapon && SkinPackages.Find(loadout.CustomWeaponId) == null)
            {
                loadout.HasCustomWeapon = false;
                loadout.PrimaryWeapon = WeaponKind.AssaultRifle;
                flag = true;
            }
        }
        if (flag)
        {
            GameSession.SubscribeToServer();
        }
    }

    /// <summary>
    /// Follows the same pattern as ExtractSkinPackages for cosmetic textures: temp and documents
    /// only, with failed loads removed. Loadouts with a missing custom skin reset to
    /// AcquisitionMethod.Crafty, followed by one SubscribeToServer call if any changed.
    /// </summary>
    internal static void ExtractCosmeticPackages()
    {
        CosmeticPackages.Clear();
        foreach (string directory in contentDirectories)
        {
            if (directory != GetExeDirectory())
            {
                CosmeticPackages.LoadFromDirectory(Path.Combine(directory, ResourceStrings.ResolveString(474084169)), ResourceStrings.ResolveString(474059446), true);
            }
        }
        List<uint> list = new List<uint>();
        foreach (TextureAsset texture in CosmeticPackages.GetValues())
        {
            try
            {
                texture.LoadFromFile();
            }
            catch (Exception ex)
            {
                if (!(ex is InvalidDataException) && !(ex is IOException) && !(ex is Ionic.Zlib.ZlibException))
                {
                    throw;
                }
                list.Add(texture.Id);
            }
        }
        foreach (uint num in list)
        {
            CosmeticPackages.Remove(num);
        }
        bool flag = false;
        foreach (ClassLoadout loadout in GameSession.Profile.Loadouts)
        {
            if (loadout.HasCustomSkin && CosmeticPackages.Find(loadout.CustomSkinId) == null)
            {
                loadout.HasCustomSkin = false;
                loadout.Skin = AcquisitionMethod.Crafty;
                flag = true;
            }
        }
        if (flag)
        {
            GameSession.SubscribeToServer();
        }
    }

    /// <summary>
    /// PassengerBike and Tank map to seat index 1; any other value maps to 0.
    /// </summary>
    internal static int GetVehicleSeatIndex(CreatureKind ytpe)
    {
        switch (ytpe)
        {
            default:
                return 0;
            case CreatureKind.PassengerBike:
            case CreatureKind.Tank:
                return 1;
        }
    }

    /// <summary>
    /// Sends the session's play time as a remote log under the given source, at most once per
    /// session: PlayTime is set to -1 afterwards, and a negative value blocks further sends. Local
    /// sessions, tutorial sessions and the no-session case send nothing. InvariantCulture keeps the
    /// number free of locale formatting.
    /// </summary>
    internal static void FlushPlayTime(string str)
    {
        if (GameContext.Session != null && !GameContext.Session.Config.IsLocal && !GameContext.Session.IsTutorial && GameContext.Session.PlayTime >= 0L)
        {
            LogInBackground(str, GameContext.Session.PlayTime.ToString(CultureInfo.InvariantCulture));
            GameContext.Session.PlayTime = -1L;
        }
    }

    /// <summary>
    /// Reads the reported and banned word files from the documents folder, one entry per line,
    /// upper-cased. The handlers are attached only after loading, so these first Adds neither
    /// rewrite the files nor send logs. A second call would append the file contents again and
    /// attach each handler a second time.
    /// </summary>
    internal static void LoadWordLists()
    {
        string text = Path.Combine(GetDocumentsDirectory(), ResourceStrings.ResolveString(474058803));
        if (File.Exists(text))
        {
            string[] array = File.ReadAllLines(text);
            foreach (string item in array)
            {
                ReportedWords.Add(item.ToUpperInvariant());
            }
        }
        text = Path.Combine(GetDocumentsDirectory(), ResourceStrings.ResolveString(474059721));
        if (File.Exists(text))
        {
            string[] array = File.ReadAllLines(text);
            foreach (string item in array)
            {
                BannedWords.Add(item.ToUpperInvariant());
            }
        }
        BannedWords.CollectionChanged += new NotifyCollectionChangedEventHandler(OnBannedWordsChanged);
        ReportedWords.CollectionChanged += new NotifyCollectionChangedEventHandler(OnReportedWordsChanged);
    }

    /// <summary>
    /// Skipped under a debugger, so exceptions break there instead. ThrowException lets Windows
    /// Forms UI-thread exceptions go unhandled, so they reach OnUnhandledException rather than the
    /// default thread-exception dialog. SetUnhandledExceptionMode must be called before the
    /// application creates any window.
    /// </summary>
    internal static void InstallCrashHandler()
    {
        if (!Debugger.IsAttached)
        {
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.ThrowException);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
        }
    }

    // Signs the account out of the user service, as the server's LogoutUser does at the same
    // places (crash, shutdown).
    internal static void LogoutUser()
    {
        // AuthenticationService.Stop runs even when no ClientId is set. A failed logout is only
        // logged, and the finally clears ClientId either way, so a repeat call skips the logout
        // request.
        AuthenticationService.Stop();
        if (!string.IsNullOrEmpty(ClientId))
        {
            using (UserAuthenticationClient client = new UserAuthenticationClient(ResourceStrings.ResolveString(474078204), GetClientDataPath()))
            {
                try
                {
                    client.Logout(ClientId);
                }
                catch (Exception ex)
                {
                    Log.BufferError(ex);
                }
                finally
                {
                    ClientId = string.Empty;
                }
            }
        }
    }

    /// <summary>
    /// Play time is queued first, then the logout runs, then diagnostics go into the buffered log:
    /// the module list and the exception object. The UI work comes only after both logs are written
    /// to file, so the record exists even if the dialog never closes.
    /// </summary>
    internal static void OnUnhandledException(object sender, UnhandledExceptionEventArgs ee)
    {
        FlushPlayTime(ResourceStrings.ResolveString(474059333));
        LogoutUser();
        LogLoadedModules();
        Log.BufferFatal(ee.ExceptionObject);
        // Extra fields are logged for just these two exception types: the inner exception and
        // ErrorCode for SEHException, and FileName and FusionLog for BadImageFormatException.
        SEHException ex = ee.ExceptionObject as SEHException;
        if (ex != null)
        {
            Log.BufferFatal(ex.InnerException);
            Log.BufferFatal(ResourceStrings.ResolveString(474059358) + ex.ErrorCode);
        }
        BadImageFormatException ex2 = ee.ExceptionObject as BadImageFormatException;
        if (ex2 != null)
        {
            Log.BufferFatal(ResourceStrings.ResolveString(474059369) + ex2.FileName);
            Log.BufferFatal(ResourceStrings.ResolveString(474059267) + ex2.FusionLog);
        }
        object exceptionObject = ee.ExceptionObject;
        // Looks up a non-public instance property by a resolved name on the exception's runtime
        // type. If it exists, its value is cast to int and logged using a resolved format string.
        PropertyInfo property = exceptionObject.GetType().GetProperty(ResourceStrings.ResolveString(474059302), BindingFlags.NonPublic | BindingFlags.Instance);
        if (property != null)
        {
            Log.BufferFatal(ResourceStrings.ResolveString(474059316) + ((int)property.GetValue(exceptionObject, null)).ToString(ResourceStrings.ResolveString(474071536)));
        }
        Log.BufferFatal(ResourceStrings.ResolveString(474062277));
        Log.FlushToFile();
        if (GameHost2.Log != null)
        {
            GameHost2.Log.FlushToFile();
        }
        // Restores the cursor and removes the key message filter before any window is shown. Then
        // it shows either a specific message box for a known failure or the generic ErrorDialog.
        GameContext.ShowMouse();
        KeyInput.UnregisterMessageFilter();
        if (!TryShowKnownError((Exception)ee.ExceptionObject))
        {
            ErrorDialog dialog = new ErrorDialog((Exception)ee.ExceptionObject);
            dialog.Show();
            // Pumps messages itself until the dialog is disposed, because the runtime ends the
            // process once this handler returns for an unhandled exception. Thread.Yield gives up
            // the rest of the time slice between pumps.
            while (!dialog.IsDisposed)
            {
                Application.DoEvents();
                System.Threading.Thread.Yield();
            }
        }
    }

    /// <summary>
    /// Returns true after showing one of four fixed messages, all captioned with the same resolved
    /// title. The cases are an InvalidOperationException whose stack trace contains a resolved
    /// marker, a ContentLoadException whose message contains a resolved marker, any other
    /// ContentLoadException, and a MissingMethodException or DllNotFoundException. The two
    /// ContentLoadException checks together cover every ContentLoadException.
    /// </summary>
    private static bool TryShowKnownError(Exception exception)
    {
        if (exception is InvalidOperationException && exception.StackTrace.Contains(ResourceStrings.ResolveString(474062304)))
        {
            MessageBox.Show(ResourceStrings2.GraphicsErrorText(), ResourceStrings.ResolveString(474058880));
            return true;
        }
        if (exception is ContentLoadException && exception.Message.Contains(ResourceStrings.ResolveString(474062244)))
        {
            MessageBox.Show(ResourceStrings2.ContentMissingText(), ResourceStrings.ResolveString(474058880));
            return true;
        }
        if (exception is ContentLoadException && !exception.Message.Contains(ResourceStrings.ResolveString(474062244)))
        {
            MessageBox.Show(ResourceStrings2.ResourceText049(), ResourceStrings.ResolveString(474058880));
            return true;
        }
        if (exception is MissingMethodException || exception is DllNotFoundException)
        {
            MessageBox.Show(ResourceStrings2.RuntimeMissingText(), ResourceStrings.ResolveString(474058880));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies s one character at a time and drops each character found in a resolved set, which is
    /// resolved again for every character. The remaining characters keep their order, so only the
    /// listed ones disappear.
    /// </summary>
    private static string StripIgnoredCharacters(string s)
    {
        using (StringReader stringReader = new StringReader(s))
        {
            StringBuilder stringBuilder = new StringBuilder();
            int num = stringReader.Read();
            while (num != -1)
            {
                char c = (char)num;
                if (ResourceStrings.ResolveString(474062256).IndexOf(c) == -1)
                {
                    stringBuilder.Append(c);
                }
                num = stringReader.Read();
            }
            return stringBuilder.ToString();
        }
    }

    // How FilterBannedWords treats a banned word: not at all, starred out, or the whole text refused.
    internal enum FilterMode
    {
        XYZ_None = 0,
        Censor = 1,
        XYZ_Kick = 2,
        Replace = Censor,
        Strict = XYZ_Kick,
        ClanTag = XYZ_Kick
    }

    /// <summary>
    /// Splits on single spaces, so runs of spaces yield empty tokens that are joined back
    /// unchanged. Each token is lowercased and stripped before the ProfanityWords lookup, but a
    /// non-matching token is copied in its original form. In Kick mode the first match returns
    /// false with an empty result; in Censor mode each match becomes one resolved replacement
    /// string, and the method returns true.
    /// </summary>
    internal static bool FilterBannedWords(string text, FilterMode bannedWord, out string filtered)
    {
        // XYZ_None passes the text through untouched and still returns true.
        if (bannedWord != FilterMode.XYZ_None)
        {
            StringBuilder stringBuilder = new StringBuilder();
            string[] array = text.Split(' ');
            for (int i = 0; i < array.Length; i++)
            {
                string item = StripIgnoredCharacters(array[i].ToLowerInvariant());
                if (ProfanityWords.Contains(item))
                {
                    if (bannedWord == FilterMode.XYZ_Kick)
                    {
                        filtered = string.Empty;
                        return false;
                    }
                    stringBuilder.Append(ResourceStrings.ResolveString(474062164));
                }
                else
                {
                    stringBuilder.Append(array[i]);
                }
                // A space goes between tokens but not after the last one, so the output has as
                // many tokens as the input.
                if (i != array.Length - 1)
                {
                    stringBuilder.Append(' ');
                }
            }
            filtered = stringBuilder.ToString();
        }
        else
        {
            filtered = text;
        }
        return true;
    }

    /// <summary>
    /// Thin wrapper over MessageBox.Show; ExtractContentPackages uses it for the content error.
    /// </summary>
    internal static DialogResult ShowMessage(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        return MessageBox.Show(text, caption, buttons, icon);
    }

    /// <summary>
    /// Returns two ints per player Id, computed from team totals and rank shares. Only Blue and Red
    /// entries are scored, but values.Count, which multiplies every payout, counts all entries. An
    /// Id that appears twice makes Dictionary.Add throw. An empty list returns an empty dictionary.
    /// </summary>
    internal static Dictionary<byte, Tuple<int, int>> ComputeTeamPayouts(List<ScoredEntry> values)
    {
        int num = 0;
        int num2 = 0;
        List<int> list = new List<int>();
        List<int> list2 = new List<int>();
        Dictionary<int, float> dictionary = new Dictionary<int, float>();
        Dictionary<int, float> dictionary2 = new Dictionary<int, float>();
        Dictionary<byte, Tuple<int, int>> dictionary3 = new Dictionary<byte, Tuple<int, int>>();
        if (values.Count == 0)
        {
            return dictionary3;
        }
        foreach (ScoredEntry entry in values)
        {
            if (entry.Color == Team.XYZ_Blue)
            {
                num += entry.Value;
                list2.Add(entry.Value);
                continue;
            }
            if (entry.Color == Team.XYZ_Red)
            {
                num2 += entry.Value;
                list.Add(entry.Value);
            }
        }
        // Each team's scores are sorted ascending. For index i, the key is the i-th lowest score
        // and the value is the i-th highest score's share of the team total, so the lowest scorer
        // is paired with the top scorer's share. Sorting makes duplicate scores adjacent, so the
        // running mean folds every duplicate's share into one key: the mean is multiplied back by
        // the count, the new share is added, and the sum is divided by the new count.
        list.Sort();
        list2.Sort();
        int num4 = 1;
        for (int i = 0; i < list.Count; i++)
        {
            float value = (float)list[list.Count - 1 - i];
            // A zero team total leaves the raw score as the value instead of dividing by zero.
            if (num2 != 0)
            {
                value /= (float)num2;
            }
            if (!dictionary.ContainsKey(list[i]))
            {
                num4 = 1;
                dictionary.Add(list[i], value);
            }
            else
            {
                dictionary[list[i]] *= (float)num4;
                num4++;
                dictionary[list[i]] += value;
                dictionary[list[i]] /= (float)num4;
            }
        }
        num4 = 1;
        // The blue pass repeats the red one using the blue total num; num4 is reset so the count
        // from the red pass does not carry over.
        for (int i = 0; i < list2.Count; i++)
        {
            float value2 = (float)list2[list2.Count - 1 - i];
            if (num != 0)
            {
                value2 /= (float)num;
            }
            if (!dictionary2.ContainsKey(list2[i]))
            {
                num4 = 1;
                dictionary2.Add(list2[i], value2);
            }
            else
            {
                dictionary2[list2[i]] *= (float)num4;
                num4++;
                dictionary2[list2[i]] += value2;
                dictionary2[list2[i]] /= (float)num4;
            }
        }
        // Example with three entries, red scores 10 and 30 (total 40) and blue 20 (total 20). The
        // red keys are 10 -> 30/40 = 0.75 and 30 -> 10/40 = 0.25. Red 10 gets Item1 =
        // 3*25*(20/60)*0.75 = 18.75 -> 18 and Item2 = 75*(40/60)*(10/40) = 12.5 -> 12. Red 30 gets
        // 6 and 37, and blue 20 gets 50 and 25. The int casts truncate toward zero.
        foreach (ScoredEntry entry in values)
        {
            if (entry.Color == Team.XYZ_Red)
            {
                // For red, Item1 scales the blue share of all points by the red rank value, and
                // Item2 scales the red share by the player's own fraction of red points. A zero
                // grand total or zero team total makes the matching factor 0 instead of dividing
                // by zero.
                dictionary3.Add(entry.Id, Tuple.Create<int, int>((int)((float)values.Count * 25f * ((num2 + num == 0) ? 0f : (float)num / (float)(num2 + num)) * dictionary[entry.Value]), (int)((float)values.Count * 25f * ((num2 + num == 0) ? 0f : (float)num2 / (float)(num2 + num)) * ((num2 == 0) ? 0f : (float)entry.Value / (float)num2))));
            }
            else if (entry.Color == Team.XYZ_Blue)
            {
                // Blue mirrors red with the two team totals swapped.
                dictionary3.Add(entry.Id, Tuple.Create<int, int>((int)((float)values.Count * 25f * ((num2 + num == 0) ? 0f : (float)num2 / (float)(num2 + num)) * dictionary2[entry.Value]), (int)((float)values.Count * 25f * ((num2 + num == 0) ? 0f : (float)num / (float)(num2 + num)) * ((num == 0) ? 0f : (float)entry.Value / (float)num))));
            }
        }
        return dictionary3;
    }

    /// <summary>
    /// Compares two orderings of the same players: the rank order in Item2, where equal values must
    /// be adjacent as DescendingScoreComparer leaves them, and the order by Item1.Value. Counts
    /// with no WeightCurves entry, below 2 or above 16, get all zeros. Each result is 25 * count *
    /// (the curve weight at the player's rank - 3 * (the share at their score position from the top
    /// - the share at that position from the bottom)).
    /// </summary>
    internal static List<int> ComputeRankWeights(List<Tuple<ScoredEntry, int>> playerTuples)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < playerTuples.Count; i++)
        {
            list.Add(0);
        }
        if (!WeightCurves.ContainsKey(playerTuples.Count))
        {
            return list;
        }
        int num = 0;
        List<float> list2 = new List<float>();
        List<float> list3 = new List<float>();
        List<Tuple<int, int>> list4 = new List<Tuple<int, int>>();
        for (int i = 0; i < playerTuples.Count; i++)
        {
            num += playerTuples[i].Item1.Value;
            list4.Add(Tuple.Create<int, int>(i, playerTuples[i].Item1.Value));
        }
        // list4 pairs each original index with its score, sorted from high to low. list2[i] is the
        // i-th highest share of the total and list3[i] the i-th lowest, so list3 is list2
        // reversed. A zero total makes both lists all zeros.
        list4.Sort(default(DescendingSecondItemComparer));
        for (int i = 0; i < playerTuples.Count; i++)
        {
            list2.Add((num == 0) ? 0f : (float)list4[i].Item2 / (float)num);
            list3.Add((num == 0) ? 0f : (float)list4[playerTuples.Count - i - 1].Item2 / (float)num);
        }
        // Scores that tie in list4 get the mean of their list2 values and the mean of their list3
        // values, so tied players end up with the same score term whatever order the unstable sort
        // left them in. A run closes when the score changes, and the final run is closed after the
        // loop.
        int num2 = -1;
        int num3 = 0;
        float value = 0f;
        float value2 = 0f;
        for (int j = 0; j < list4.Count; j++)
        {
            if (list4[j].Item2 == num2)
            {
                num3++;
            }
            else
            {
                if (num3 > 1)
                {
                    value = 0f;
                    value2 = 0f;
                    for (int i = j - num3; i < j; i++)
                    {
                        value += list2[i];
                        value2 += list3[i];
                    }
                    value /= (float)num3;
                    value2 /= (float)num3;
                    for (int i = j - num3; i < j; i++)
                    {
                        list2[i] = value;
                        list3[i] = value2;
                    }
                }
                num2 = list4[j].Item2;
                num3 = 1;
            }
        }
        if (num3 > 1)
        {
            value = 0f;
            value2 = 0f;
            for (int i = list4.Count - num3; i < list4.Count; i++)
            {
                value += list2[i];
                value2 += list3[i];
            }
            value /= (float)num3;
            value2 /= (float)num3;
            for (int i = list4.Count - num3; i < list4.Count; i++)
            {
                list2[i] = value;
                list3[i] = value2;
            }
        }
        // list5 follows playerTuples order. Each run of equal Item2 gets the mean of the curve
        // values at its positions, so tied ranks share one weight. The first pass through the else
        // branch adds nothing because num4 is still 0, and the last run is appended after the
        // loop.
        List<float> list5 = new List<float>();
        num2 = -1;
        int num4 = 0;
        for (int i = 0; i < playerTuples.Count; i++)
        {
            if (playerTuples[i].Item2 == num2)
            {
                num4++;
            }
            else
            {
                float num5 = 0f;
                for (int k = i - num4; k < i; k++)
                {
                    num5 += WeightCurves[playerTuples.Count][k];
                }
                num5 /= (float)num4;
                for (int k = i - num4; k < i; k++)
                {
                    list5.Add(num5);
                }
                num2 = playerTuples[i].Item2;
                num4 = 1;
            }
        }
        float num6 = 0f;
        for (int i = playerTuples.Count - num4; i < playerTuples.Count; i++)
        {
            num6 += WeightCurves[playerTuples.Count][i];
        }
        num6 /= (float)num4;
        for (int k = playerTuples.Count - num4; k < playerTuples.Count; k++)
        {
            list5.Add(num6);
        }
        // Example with two players, scores 30 and 10, ranked in that order: list2 = [0.75, 0.25],
        // list3 = [0.25, 0.75] and list5 = [1, -1]. Player 0 gets 50 * (1 - 3 * 0.5) = -25, and
        // player 1 gets 50 * (-1 + 1.5) = 25. Each curve and the score term both sum to zero, so
        // the results add to about zero before int truncation.
        for (int i = 0; i < list4.Count; i++)
        {
            float num7 = 3f * (list2[i] - list3[i]);
            list[list4[i].Item1] = (int)((float)(25 * playerTuples.Count) * (list5[list4[i].Item1] - num7));
        }
        return list;
    }

    /// <summary>
    /// Wraps the angle into the range around -pi to pi, shifts it to 0 to 2pi, and scales it to 256
    /// steps of about 0.0245 radians, truncating. For example, 0 gives 128 and pi/2 gives 192.
    /// </summary>
    internal static byte AngleToByte(float rotation)
    {
        return (byte)((MathHelper.WrapAngle(rotation) + Math.PI) * 256.0 / (double)MathHelper.TwoPi);
    }

    /// <summary>
    /// Inverse mapping: byte b becomes b * 2pi / 256 - pi, so 128 gives 0, 192 gives pi/2 and 0
    /// gives -pi. A round trip can lose up to one step because AngleToByte truncates.
    /// </summary>
    internal static float ByteToAngle(byte net2int)
    {
        return (float)(net2int * MathHelper.TwoPi / 256f - Math.PI);
    }

    /// <summary>
    /// Scales value by 600, capped at 600, then maps it through a cubic chosen by chunk height so
    /// that 600 lands on that height. For 128 the three terms give about 68 + 0 + 60 = 128; for 255
    /// they give -150 + 345 + 60 = 255. At value 0.5 (num 300) the results are about 38.5 and 97.5.
    /// Any other height uses plain value * height with no cap, and negative inputs are not clamped.
    /// </summary>
    internal static float ComputeFalloff(float value)
    {
        float num = Math.Min(value * 600f, 600f);
        if (Chunk.ChunkSize.Y == 128)
        {
            return (float)(3.1481458333237E-07 * num * num * num + 1.38889467595E-10 * num * num + 0.1 * num);
        }
        if (Chunk.ChunkSize.Y == 255)
        {
            return (float)(-6.9444444444E-07 * num * num * num + 0.00095833333333 * num * num + 0.1 * num);
        }
        return value * (float)Chunk.ChunkSize.Y;
    }

    /// <summary>
    /// True for exactly ten kinds: AerialEnemy, EnemyRifle, EnemyBazooka, EnemySniper,
    /// GroundAIExplode, BossAIExplode, BossGroundSpawner, ArrowTrap, Meteor and SuperMeteor.
    /// </summary>
    internal static bool IsHostileThreat(WeaponKind weapon)
    {
        if (weapon != WeaponKind.AerialEnemy)
        {
            if (weapon != WeaponKind.EnemyRifle)
            {
                if (weapon != WeaponKind.EnemyBazooka)
                {
                    if (weapon != WeaponKind.EnemySniper)
                    {
                        if (weapon != WeaponKind.GroundAIExplode)
                        {
                            if (weapon != WeaponKind.BossAIExplode)
                            {
                                if (weapon != WeaponKind.BossGroundSpawner)
                                {
                                    if (weapon != WeaponKind.ArrowTrap)
                                    {
                                        if (weapon != WeaponKind.Meteor)
                                        {
                                            return weapon == WeaponKind.SuperMeteor;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// False for the ten kinds IsHostileThreat accepts plus ItemExplode, and true for everything
    /// else. It is therefore the negation of IsHostileThreat, except that ItemExplode gives false
    /// in both.
    /// </summary>
    internal static bool IsNeutralHazard(WeaponKind weapon)
    {
        if (weapon != WeaponKind.AerialEnemy)
        {
            if (weapon != WeaponKind.ArrowTrap)
            {
                if (weapon != WeaponKind.BossAIExplode)
                {
                    if (weapon != WeaponKind.BossGroundSpawner)
                    {
                        if (weapon != WeaponKind.EnemyBazooka)
                        {
                            if (weapon != WeaponKind.EnemyRifle)
                            {
                                if (weapon != WeaponKind.EnemySniper)
                                {
                                    if (weapon != WeaponKind.GroundAIExplode)
                                    {
                                        if (weapon != WeaponKind.ItemExplode)
                                        {
                                            if (weapon != WeaponKind.Meteor)
                                            {
                                                return weapon != WeaponKind.SuperMeteor;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True only for PickAxe, Drill, Sword, Hammer, BeamSaber and Hatchet.
    /// </summary>
    internal static bool IsMeleeTool(WeaponKind weapon)
    {
        if (weapon != WeaponKind.PickAxe)
        {
            if (weapon != WeaponKind.Drill)
            {
                if (weapon != WeaponKind.Sword)
                {
                    if (weapon != WeaponKind.Hammer)
                    {
                        if (weapon != WeaponKind.BeamSaber)
                        {
                            return weapon == WeaponKind.Hatchet;
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Replaces both dictionaries with new instances on each call and resolves every name again;
    /// the static constructor calls it once. The initializer syntax uses Add, so a repeated key
    /// throws.
    /// </summary>
    internal static void InitializeGrenadeAndWeaponDefinitions()
    {
        // Five kinds use the Lethal slot, and Gunk, Smoke and Glue use Tactical. Each names a
        // WeaponKind that has its own entry in WeaponDefinitions below. All but the frag grenade
        // take their name from the same resource id as that entry.
        GrenadeDefinitions = new Dictionary<GrenadeKind, LocalizedLabel>
		{
			{
				GrenadeKind.MedKit,
				new LocalizedLabel(GrenadeKind.MedKit, ResourceStrings.ResolveString(474062175), GrenadeSlot.Lethal, WeaponKind.Medkit, false)
			},

			{
				GrenadeKind.FragGrenade,
				new LocalizedLabel(GrenadeKind.FragGrenade, ResourceStrings.ResolveString(474062188), GrenadeSlot.Lethal, WeaponKind.FragGrenade, true)
			},

			{
				GrenadeKind.C4,
				new LocalizedLabel(GrenadeKind.C4, ResourceStrings.ResolveString(474062206), GrenadeSlot.Lethal, WeaponKind.C4, false)
			},

			{
				GrenadeKind.BouncingBetty,
				new LocalizedLabel(GrenadeKind.BouncingBetty, ResourceStrings.ResolveString(474062087), GrenadeSlot.Lethal, WeaponKind.BouncingBetty, false)
			},

			{
				GrenadeKind.StickyGrenade,
				new LocalizedLabel(GrenadeKind.StickyGrenade, ResourceStrings.ResolveString(474062099), GrenadeSlot.Lethal, WeaponKind.StickyGrenade, true)
			},

			{
				GrenadeKind.GunkGrenade,
				new LocalizedLabel(GrenadeKind.GunkGrenade, ResourceStrings.ResolveString(474062127), GrenadeSlot.Tactical, WeaponKind.GunkGrenade, false)
			},

			{
				GrenadeKind.SmokeBomb,
				new LocalizedLabel(GrenadeKind.SmokeBomb, ResourceStrings.ResolveString(474062137), GrenadeSlot.Tactical, WeaponKind.SmokeBomb, true)
			},

			{
				GrenadeKind.GlueGrenade,
				new LocalizedLabel(GrenadeKind.GlueGrenade, ResourceStrings.ResolveString(474062025), GrenadeSlot.Tactical, WeaponKind.GlueGrenade, false)
			}
		};

        // Player items carry resolved names, while the enemy, environment and fall entries, and
        // PickAxe, use string.Empty. The last constructor argument is true only for
        // XYZ_EnemySniperHeadshotImmune, XYZ_EnemyEliteSniper and XYZ_EnemyEliteRifle. XYZ_Shovel
        // is the only entry whose ItemEffects gets a non-null string.
        WeaponDefinitions = new Dictionary<WeaponKind, ItemDefinition>
		{
			{
				WeaponKind.AssaultRifle,
				new ItemDefinition(WeaponKind.AssaultRifle, ResourceStrings.ResolveString(474062043), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 5, 5, 80, 25, 20, 12, 10f, 2f), new ProjectileSettings(900, 0.01f, 80f, 25, 1f, 15, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(32, 7, true, true), new ArenaLayout(false, 100, 1, 0, false, false), false)
			},

			{
				WeaponKind.SubmachineGun,
				new ItemDefinition(WeaponKind.SubmachineGun, ResourceStrings.ResolveString(474062070), Faction.XYZ_Primary, FireMode.Pistol, new DisplayOptions(true, 5, 5, 120, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 20, 1f, 10, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(54, 7, true, true), new ArenaLayout(false, 66, 1, 0, false, false), false)
			},

			{
				WeaponKind.Shotgun,
				new ItemDefinition(WeaponKind.Shotgun, ResourceStrings.ResolveString(474061954), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 5, 5, 200, 80, 160, 40, 500f, 1f), new ProjectileSettings(100, 0.5f, 50f, 250, 1f, 100, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(6, 7, false, true), new ArenaLayout(false, 1000, 8, 0, false, true), false)
			},

			{
				WeaponKind.LightMachineGun,
				new ItemDefinition(WeaponKind.LightMachineGun, ResourceStrings.ResolveString(474061968), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 7, 5, 160, 40, 40, 25, 20f, 1.5f), new ProjectileSettings(900, 0.05f, 60f, 27, 1.5f, 23, true, false, 0f, 0, false, 1), new ItemEffects(Color.OrangeRed, false, false, null), new SlotInfo(42, 6, true, true), new ArenaLayout(false, 71, 1, 0, false, false), false)
			},

			{
				WeaponKind.SniperRifle,
				new ItemDefinition(WeaponKind.SniperRifle, ResourceStrings.ResolveString(474061998), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 8, 6, 450, 200, 60, 1, 100f, 10f), new ProjectileSettings(900, 0.01f, 200f, 75, 5f, 75, true, false, 0f, 0, false, 1), new ItemEffects(Color.WhiteSmoke, false, false, null), new SlotInfo(1, 12, false, true), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.BlockBuster,
				new ItemDefinition(WeaponKind.BlockBuster, ResourceStrings.ResolveString(474062008), Faction.XYZ_Secondary, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 160, 40, 160, 40, 0f, 1f), new ProjectileSettings(1000, 0.2f, 60f, 150, 15f, 300, true, true, 0f, 2, false, 1), new ItemEffects(Color.Gray, false, true, null), new SlotInfo(4, 7, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.Pistol,
				new ItemDefinition(WeaponKind.Pistol, ResourceStrings.ResolveString(474061898), Faction.XYZ_Secondary, FireMode.Pistol, new DisplayOptions(true, 8, 8, 250, 30, 60, 15, 100f, 1.1f), new ProjectileSettings(1000, 0.03f, 60f, 20, 1f, 20, true, false, 0f, 0, false, 1), new ItemEffects(Color.OrangeRed, false, false, null), new SlotInfo(9, 5, false, true), new ArenaLayout(false, 0, 1, 0, false, false), false)
			},

			{
				WeaponKind.HookShot,
				new ItemDefinition(WeaponKind.HookShot, ResourceStrings.ResolveString(474061919), Faction.XYZ_Secondary, FireMode.Pistol, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(80, 0.5f, 40f, 0, 0f, 0, false, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, false), new ArenaLayout(true, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.Drill,
				new ItemDefinition(WeaponKind.Drill, ResourceStrings.ResolveString(474061934), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 50, 10f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.BeamSaber,
				new ItemDefinition(WeaponKind.BeamSaber, ResourceStrings.ResolveString(474061948), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 25, 10f, 25, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 200, 1, 0, false, false), false)
			},

			{
				WeaponKind.Sword,
				new ItemDefinition(WeaponKind.Sword, ResourceStrings.ResolveString(474061824), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 200, 10f, 25, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.Hammer,
				new ItemDefinition(WeaponKind.Hammer, ResourceStrings.ResolveString(474061844), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 50, 10f, 25, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.Medkit,
				new ItemDefinition(WeaponKind.Medkit, ResourceStrings.ResolveString(474062175), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 0f), new ProjectileSettings(1000, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new ItemEffects(Color.Fuchsia, false, false, null), new SlotInfo(1, 0, false, false), new ArenaLayout(false, 1000, 0, 0, false, false), false)
			},

			{
				WeaponKind.FragGrenade,
				new ItemDefinition(WeaponKind.FragGrenade, ResourceStrings.ResolveString(474061849), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 800, 10f, 150, false, true, 2.5f, 3, true, 1), new ItemEffects(Color.Gray, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 300, 1, 0, false, false), false)
			},

			{
				WeaponKind.StickyGrenade,
				new ItemDefinition(WeaponKind.StickyGrenade, ResourceStrings.ResolveString(474062099), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 400, 10f, 150, false, true, 2.5f, 2, true, 1), new ItemEffects(Color.Gray, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 300, 1, 0, false, false), false)
			},

			{
				WeaponKind.BouncingBetty,
				new ItemDefinition(WeaponKind.BouncingBetty, ResourceStrings.ResolveString(474062087), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 400, 10f, 150, true, true, float.MaxValue, 2, true, 1), new ItemEffects(Color.SaddleBrown, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 300, 1, 0, false, false), false)
			},

			{
				WeaponKind.C4,
				new ItemDefinition(WeaponKind.C4, ResourceStrings.ResolveString(474062206), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 1f, 10f, 700, 30f, 400, false, true, float.MaxValue, 4, true, 1), new ItemEffects(Color.HotPink, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.GunkGrenade,
				new ItemDefinition(WeaponKind.GunkGrenade, ResourceStrings.ResolveString(474062127), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 0, 0f, 0, true, true, float.MaxValue, 5, true, 1), new ItemEffects(Color.FloralWhite, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.SmokeBomb,
				new ItemDefinition(WeaponKind.SmokeBomb, ResourceStrings.ResolveString(474062137), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 0, 0f, 0, false, true, 2.5f, 5, true, 1), new ItemEffects(Color.Honeydew, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.GlueGrenade,
				new ItemDefinition(WeaponKind.GlueGrenade, ResourceStrings.ResolveString(474062025), Faction.XYZ_Throwable, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(1000, 0.4f, 20f, 0, 0f, 0, true, true, float.MaxValue, 5, true, 1), new ItemEffects(Color.Peru, false, false, null), new SlotInfo(5, 0, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.EnemySniper,
				new ItemDefinition(WeaponKind.EnemySniper, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 40, 2f, 30, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 80, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemySniperHeadshotImmune,
				new ItemDefinition(WeaponKind.XYZ_EnemySniperHeadshotImmune, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 50, 3f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 80, 1, 0, false, false), true)
			},

			{
				WeaponKind.EnemyBazooka,
				new ItemDefinition(WeaponKind.EnemyBazooka, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 160, 40, 80, 20, 0f, 1f), new ProjectileSettings(1000, 0.2f, 60f, 150, 15f, 300, true, true, 0f, 2, false, 1), new ItemEffects(Color.Gray, true, true, null), new SlotInfo(4, 7, false, false), new ArenaLayout(false, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.PickAxe,
				new ItemDefinition(WeaponKind.PickAxe, string.Empty, Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 100, 10f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyShotgun,
				new ItemDefinition(WeaponKind.XYZ_EnemyShotgun, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 1000f, 1f), new ProjectileSettings(900, 1.5f, 70f, 250, 100000f, 1000, true, true, float.MaxValue, 4, true, 1), new ItemEffects(Color.DimGray, true, false, null), new SlotInfo(40, 5, false, false), new ArenaLayout(true, int.MaxValue, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyFlameThrower,
				new ItemDefinition(WeaponKind.XYZ_EnemyFlameThrower, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.75f, 70f, 1000, 1000f, 1000, true, false, float.MaxValue, 1, false, 50), new ItemEffects(Color.Black, true, false, null), new SlotInfo(40, 0, false, false), new ArenaLayout(true, int.MaxValue, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyHomingRocket,
				new ItemDefinition(WeaponKind.XYZ_EnemyHomingRocket, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.4f, 50f, 250, 1000f, 100000, true, true, 10f, 2, false, 1), new ItemEffects(Color.HotPink, false, false, null), new SlotInfo(1, 1, false, false), new ArenaLayout(false, 2500, 1, 0, false, false), false)
			},

			{
				WeaponKind.BossAIExplode,
				new ItemDefinition(WeaponKind.BossAIExplode, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 50, 10f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 80, 1, 0, false, false), false)
			},

			{
				WeaponKind.BossGroundSpawner,
				new ItemDefinition(WeaponKind.BossGroundSpawner, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.2f, 70f, 150, 15f, 300, true, true, float.MaxValue, 2, false, 1), new ItemEffects(Color.PapayaWhip, false, true, null), new SlotInfo(1000, 0, true, false), new ArenaLayout(true, 150, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyBossBazooka,
				new ItemDefinition(WeaponKind.XYZ_EnemyBossBazooka, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 2.5f, 100f, 100000, 100000f, 100000, true, true, float.MaxValue, 5, false, 1), new ItemEffects(Color.NavajoWhite, false, false, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 3000, 1, 0, false, false), false)
			},

			{
				WeaponKind.AerialEnemy,
				new ItemDefinition(WeaponKind.AerialEnemy, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 7, 2, 200, 200, 200, 200, 80f, 1f), new ProjectileSettings(1000, 0.2f, 50f, 10, 1f, 30, true, false, float.MaxValue, 1, false, 1), new ItemEffects(Color.NavajoWhite, false, false, null), new SlotInfo(1000, 0, true, true), new ArenaLayout(true, 400, 1, 0, false, false), false)
			},

			{
				WeaponKind.EnemyRifle,
				new ItemDefinition(WeaponKind.EnemyRifle, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(true, 5, 2, 120, 120, 50, 12, 50f, 2f), new ProjectileSettings(900, 0.01f, 80f, 10, 1f, 25, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(32, 6, true, true), new ArenaLayout(true, 400, 1, 0, false, false), false)
			},

			{
				WeaponKind.GroundAIExplode,
				new ItemDefinition(WeaponKind.GroundAIExplode, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 160, 160, 160, 40, 0f, 1f), new ProjectileSettings(1000, 0.2f, 40f, 150, 15f, 200, true, true, 0f, 2, false, 1), new ItemEffects(Color.Gray, false, true, null), new SlotInfo(4, 6, false, false), new ArenaLayout(true, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyMarksman,
				new ItemDefinition(WeaponKind.XYZ_EnemyMarksman, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(true, 8, 4, 50, 50, 50, 50, 100f, 10f), new ProjectileSettings(1000, 0.01f, 200f, 40, 5f, 75, true, false, 0f, 0, false, 1), new ItemEffects(Color.WhiteSmoke, false, false, null), new SlotInfo(1, 11, false, true), new ArenaLayout(true, 2000, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyGrenadier,
				new ItemDefinition(WeaponKind.XYZ_EnemyGrenadier, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 160, 160, 160, 40, 0f, 1f), new ProjectileSettings(1000, 0.2f, 40f, 150, 15f, 150, true, true, 0f, 2, false, 1), new ItemEffects(Color.Gray, false, false, null), new SlotInfo(4, 5, false, false), new ArenaLayout(true, 1000, 1, 0, false, false), false)
			},

			{
				WeaponKind.SuperMeteor,
				new ItemDefinition(WeaponKind.SuperMeteor, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 2.5f, 100f, 100000, 100000f, 1000000, true, true, float.MaxValue, 5, false, 1), new ItemEffects(Color.NavajoWhite, true, true, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 3000, 1, 0, false, false), false)
			},

			{
				WeaponKind.Meteor,
				new ItemDefinition(WeaponKind.Meteor, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.2f, 70f, 150, 15f, 0, true, true, float.MaxValue, 2, false, 1), new ItemEffects(Color.PapayaWhip, true, true, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 150, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyMortar,
				new ItemDefinition(WeaponKind.XYZ_EnemyMortar, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.2f, 70f, 150, 15f, 0, true, true, 0f, 2, false, 1), new ItemEffects(Color.PapayaWhip, true, true, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 150, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyEliteSniper,
				new ItemDefinition(WeaponKind.XYZ_EnemyEliteSniper, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 35, 3f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 100, 1, 0, false, false), true)
			},

			{
				WeaponKind.XYZ_EnemyEliteRifle,
				new ItemDefinition(WeaponKind.XYZ_EnemyEliteRifle, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 20, 3f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 150, 1, 0, false, false), true)
			},

			{
				WeaponKind.XYZ_EnemyCannon,
				new ItemDefinition(WeaponKind.XYZ_EnemyCannon, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1.25f), new ProjectileSettings(900, 0.3f, 240f, 300, 40f, 750, true, true, 0f, 3, false, 1), new ItemEffects(Color.Lavender, true, true, null), new SlotInfo(1, 5, false, false), new ArenaLayout(true, 2000, 1, 0, false, false), false)
			},

			{
				WeaponKind.ArrowTrap,
				new ItemDefinition(WeaponKind.ArrowTrap, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 20, 1f, 20, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 80, 1, 0, false, false), false)
			},

			{
				WeaponKind.Revolver,
				new ItemDefinition(WeaponKind.Revolver, ResourceStrings.ResolveString(474061871), Faction.XYZ_Secondary, FireMode.Pistol, new DisplayOptions(true, 4, 4, 250, 30, 60, 15, 100f, 1f), new ProjectileSettings(1000, 0.03f, 60f, 40, 1f, 20, true, false, 0f, 0, false, 1), new ItemEffects(Color.NavajoWhite, false, false, null), new SlotInfo(6, 6, false, true), new ArenaLayout(false, 0, 1, 0, false, false), false)
			},

			{
				WeaponKind.AK1337,
				new ItemDefinition(WeaponKind.AK1337, ResourceStrings.ResolveString(474061886), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 7, 4, 80, 45, 50, 30, 10f, 2f), new ProjectileSettings(900, 0.01f, 80f, 37, 1f, 25, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(25, 7, true, true), new ArenaLayout(false, 150, 1, 0, false, false), false)
			},

			{
				WeaponKind.RCP9000,
				new ItemDefinition(WeaponKind.RCP9000, ResourceStrings.ResolveString(474062787), Faction.XYZ_Primary, FireMode.Rifle, new DisplayOptions(true, 2, 5, 120, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 9, 1f, 5, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(90, 5, true, true), new ArenaLayout(false, 20, 1, 0, false, false), false)
			},

			{
				WeaponKind.Hatchet,
				new ItemDefinition(WeaponKind.Hatchet, ResourceStrings.ResolveString(474062801), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 200, 10f, 200, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_Environment,
				new ItemDefinition(WeaponKind.XYZ_Environment, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(0, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, false), new ArenaLayout(false, 0, 0, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_Fall,
				new ItemDefinition(WeaponKind.XYZ_Fall, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(0, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, false), new ArenaLayout(false, 0, 0, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyScout,
				new ItemDefinition(WeaponKind.XYZ_EnemyScout, string.Empty, Faction.XYZ_Enemy, FireMode.Pistol, new DisplayOptions(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new ProjectileSettings(900, 0.03f, 80f, 40, 2f, 30, true, false, 0f, 0, false, 1), new ItemEffects(Color.Orange, false, false, null), new SlotInfo(40, 5, true, true), new ArenaLayout(true, 80, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_Shovel,
				new ItemDefinition(WeaponKind.XYZ_Shovel, ResourceStrings.ResolveString(474062817), Faction.XYZ_Melee, FireMode.PickAxe, new DisplayOptions(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new ProjectileSettings(3, 2f, 40f, 50, 10f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, ResourceStrings.ResolveString(474062839)), new SlotInfo(0, 0, false, true), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyMelee,
				new ItemDefinition(WeaponKind.XYZ_EnemyMelee, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.5f, 40f, 50, 0f, 50, true, false, 0f, 0, false, 1), new ItemEffects(Color.White, false, false, null), new SlotInfo(0, 0, false, false), new ArenaLayout(true, 500, 1, 0, false, false), false)
			},

			{
				WeaponKind.ItemExplode,
				new ItemDefinition(WeaponKind.ItemExplode, string.Empty, Faction.XYZ_Enemy, FireMode.Bazooka, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 2.5f, 100f, 100000, 100000f, 100000, true, true, float.MaxValue, 5, false, 1), new ItemEffects(Color.NavajoWhite, false, false, null), new SlotInfo(1000, 0, true, false), new ArenaLayout(true, 200, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_BossMine,
				new ItemDefinition(WeaponKind.XYZ_BossMine, string.Empty, Faction.XYZ_Enemy, FireMode.Grenade, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 0.5f, 40f, 0, 0f, 0, false, true, 20f, 0, false, 1), new ItemEffects(Color.NavajoWhite, true, false, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 20000, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyBossStickyMines,
				new ItemDefinition(WeaponKind.XYZ_EnemyBossStickyMines, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 2f, 40f, 10000, 10000f, 10000, true, true, 0f, 3, true, 1), new ItemEffects(Color.SaddleBrown, true, true, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 0, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyBossBoobyMines,
				new ItemDefinition(WeaponKind.XYZ_EnemyBossBoobyMines, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new ProjectileSettings(900, 4f, 40f, 10000, 10000f, 10000, true, true, 0f, 7, true, 1), new ItemEffects(Color.SaddleBrown, true, true, null), new SlotInfo(1000, 0, false, false), new ArenaLayout(true, 0, 1, 0, false, false), false)
			},

			{
				WeaponKind.XYZ_EnemyBossRifle,
				new ItemDefinition(WeaponKind.XYZ_EnemyBossRifle, string.Empty, Faction.XYZ_Enemy, FireMode.Rifle, new DisplayOptions(true, 8, 6, 75, 75, 60, 1, 100f, 10f), new ProjectileSettings(900, 0.01f, 200f, 30, 0f, 75, true, false, 0f, 0, false, 1), new ItemEffects(Color.WhiteSmoke, false, false, null), new SlotInfo(1, 12, false, true), new ArenaLayout(true, 8000, 1, 0, false, false), false)
			}
		};
    }

    /// <summary>
    /// Only logs when the id is already in SkinPackages. Otherwise it downloads the base install
    /// path plus a resolved path, the id and an extension into the temp skin folder. It then
    /// extracts each entry that stays inside that folder, overwriting existing files, and registers
    /// entries with a resolved extension under this id with only FilePath set; the model is not
    /// loaded here. The archive is deleted afterwards.
    /// </summary>
    internal static bool DownloadSkinPackage(uint itemNumber)
    {
        if (SkinPackages.Find(itemNumber) == null)
        {
            Log.BufferInfo(ResourceStrings.ResolveString(474062723) + itemNumber);
            string text = Path.Combine(GetTempDirectory(), Path.Combine(ResourceStrings.ResolveString(474059421), itemNumber.ToString() + ResourceStrings.ResolveString(474084189)));
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    webClient.DownloadFile(GetBaseInstallPath() + ResourceStrings.ResolveString(474062747) + itemNumber.ToString() + ResourceStrings.ResolveString(474084189), text);
                }
                catch (WebException)
                {
                    // Only a WebException gives false; errors from reading the zip, extracting or
                    // deleting propagate to the caller.
                    return false;
                }
            }
            using (ZipFile zipFile = ZipFile.Read(text))
            {
                foreach (ZipEntry zipEntry in zipFile)
                {
                    // Entries whose resolved path would fall outside the extraction folder are
                    // skipped, not extracted.
                    if (!IsInsideDirectory(Path.GetDirectoryName(text), zipEntry.FileName))
                    {
                        continue;
                    }
                    zipEntry.Extract(Path.GetDirectoryName(text), ExtractExistingFileAction.OverwriteSilently);
                    if (Path.GetExtension(zipEntry.FileName) == ResourceStrings.ResolveString(474062769))
                    {
                        SkinPackages.Put(itemNumber, new WeaponModel2
                        {
                            FilePath = Path.Combine(Path.GetDirectoryName(text), zipEntry.FileName)
                        });
                    }
                }
            }
            File.Delete(text);
        }
        else
        {
            Log.BufferInfo(ResourceStrings.ResolveString(474062662) + itemNumber);
        }
        return true;
    }

    /// <summary>
    /// Normalizes both paths with GetFullPath and makes the base end in a separator before the
    /// prefix test, so a sibling folder such as skins2 does not match a base of skins. An entry
    /// like ..\x.dll resolves above the base and fails. An absolute entry name replaces the base in
    /// Path.Combine and fails unless it points inside. The comparison ignores case.
    /// </summary>
    private static bool IsInsideDirectory(string baseDirectory, string entryName)
    {
        string basePath = Path.GetFullPath(baseDirectory);
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
        {
            basePath += Path.DirectorySeparatorChar;
        }
        string targetPath = Path.GetFullPath(Path.Combine(basePath, entryName));
        return targetPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Boss 0 keeps original unchanged. Bosses 1 to total-1 are spaced evenly at angle (bossNum -
    /// 1) * 2pi / (totalBossNum - 1), with offsets 80 sin and 80 cos passed to OffsetOnSphere. With
    /// 5 bosses, boss 3 gets angle pi and offsets 0 and -80. Only the results for bosses other than
    /// 0 come back at unit length.
    /// </summary>
    internal static Vector3 GetCircularPosition(int bossNum, int totalBossNum, Vector3 original)
    {
        if (bossNum == 0)
        {
            return original;
        }
        float num = (float)(bossNum - 1) * MathHelper.TwoPi / (float)(totalBossNum - 1);
        return OffsetOnSphere(original, 80f * (float)Math.Sin((double)num), 80f * (float)Math.Cos((double)num));
    }

    /// <summary>
    /// Builds two axes perpendicular to original from a helper axis. It uses Forward when original
    /// lies on the Y axis, because the cross product with Up would be zero there. The result is
    /// 1200 * original plus the two offsets along those axes, normalized, so it is a unit direction
    /// near original. For a unit original, an offset of 80 tilts it by about atan(80/1200), near
    /// 3.8 degrees.
    /// </summary>
    internal static Vector3 OffsetOnSphere(Vector3 original, float rotation, float displace)
    {
        Vector3 vector;
        if (original.X == 0f && original.Z == 0f)
        {
            vector = Vector3.Forward;
        }
        else
        {
            vector = Vector3.Up;
        }
        Vector3 vector2 = Vector3.Cross(vector, original);
        vector2.Normalize();
        Vector3 vector3 = Vector3.Cross(vector2, Vector3.Normalize(original));
        Vector3 vector4 = 1200f * original + rotation * vector2 + displace * vector3;
        vector4.Normalize();
        return vector4;
    }

    #endregion // Canono
}
