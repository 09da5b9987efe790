/*
 * Holds the program's shared static state and helpers. The static constructor fixes the session
 * path and its logger, sets the active, data and temp folders, and then fills the item and entity
 * tables through LoadDefinitions. Registry, service and version values are read lazily and cached,
 * and archive caches are reloaded and pruned on request. LoadNameLists reads two name lists from
 * the data folder and only then hooks their change handlers, so later edits are written back to
 * disk and flagged additions are reported through a background logging call. Alongside these sit
 * standalone helpers: a word filter, two reward calculations driven by WeightCurves, byte angle
 * packing, a height curve and vector math for ring directions.
 */
using WeldaVo.Guncraft;

internal static partial class AppState
{
	/// <summary>
	/// Upper-cased names read by LoadNameLists; once that method has attached
	/// OnApprovedNamesChanged, every change rewrites the whole approved-names file in the data
	/// folder.
	/// </summary>
	internal static System.Collections.ObjectModel.ObservableCollection<string> ApprovedNames;

	/// <summary>
	/// Upper-cased names read by LoadNameLists; after its handler is attached, each added name is
	/// sent through LogInBackground, and the full list is rewritten to its file on every change,
	/// removals included.
	/// </summary>
	internal static System.Collections.ObjectModel.ObservableCollection<string> FlaggedNames;

	/// <summary>
	/// Logger bound to SessionPath, created in the static constructor right after that path is
	/// computed, so it keeps the same target for the life of the process.
	/// </summary>
	internal static readonly GameLogger StorageFile;

	internal static GameLogger CurrentStorageFile;

	/// <summary>
	/// Computed once in the static constructor from the system temp folder, a fixed subfolder, the
	/// major.minor version string and the start time formatted with a StringTable pattern.
	/// </summary>
	internal static readonly string SessionPath;

	internal static string SessionLabel;

	/// <summary>
	/// Filled by ReadInstallPath; GetInstallPath treats null as not yet read.
	/// </summary>
	private static string installPath;

	/// <summary>
	/// Null until ReadInstallPath runs; afterwards true only when the registry both enables the
	/// install and supplies a path.
	/// </summary>
	private static bool? installPathFound;

	/// <summary>
	/// Filled lazily by GetServiceHost and GetServiceEndpoint and never rebuilt, so both keep
	/// whatever install path was read on first use.
	/// </summary>
	private static string serviceHost;

	private static string serviceEndpoint;

	/// <summary>
	/// User name sent with every background log entry; OnLogWork reads it when the worker runs, not
	/// when LogInBackground is called, so a value changed in between is the one that gets sent.
	/// </summary>
	internal static string LogUser;

	/// <summary>
	/// Version strings cached on first request; an empty value counts as not yet computed.
	/// </summary>
	private static string fullVersion;

	private static string majorMinorVersion;

	internal static byte InitialRange = 16;

	internal static byte MaxRange = 32;

	/// <summary>
	/// Root folders scanned by the three Clean...Archives methods, each of which combines every
	/// entry with its own subfolder name.
	/// </summary>
	private static readonly System.Collections.Generic.List<string> archiveFolders = new System.Collections.Generic.List<string>();

	/// <summary>
	/// Caches filled from the archive folders; CleanTempArchives and CleanModArchives prune them by
	/// the uint hash each entry exposes.
	/// </summary>
	internal static PersistentCache<MapInfo2> TempArchives = new PersistentCache<MapInfo2>();

	internal static PersistentCache<VoxelMap> DataArchives = new PersistentCache<VoxelMap>();

	internal static PersistentCache<MapFile> ModArchives = new PersistentCache<MapFile>();

	internal static System.IO.FileSystemWatcher ConfigWatcher = null;

	internal static System.IO.FileSystemWatcher LogWatcher = null;

	internal static System.IO.FileSystemWatcher ProfileWatcher = null;

	internal static bool IsInitialized = false;

	/// <summary>
	/// MarkChangesDetected only ever sets this to true; clearing it is left to whoever reads it.
	/// </summary>
	internal static bool ChangesDetected = false;

	internal static uint NextFileId = 0u;

	internal static readonly System.Collections.Generic.List<string> ExcludedNames = new System.Collections.Generic.List<string>
	{
		StringTable.ckg(-916692258),
		StringTable.ckg(-916692247),
		StringTable.ckg(-916692236),
		StringTable.ckg(-916691712),
		StringTable.ckg(-916691694),
		StringTable.ckg(-916691683),
		StringTable.ckg(-916691667),
		StringTable.ckg(-916691649)
	};

	internal static readonly System.Collections.Generic.List<string> SkippedFolders = new System.Collections.Generic.List<string>
	{
		StringTable.ckg(-916691640),
		StringTable.ckg(-916691621),
		StringTable.ckg(-916691612),
		StringTable.ckg(-916691594),
		StringTable.ckg(-916691588)
	};

	internal static readonly string[] SearchRoots = new string[]
	{
		StringTable.ckg(-916691572),
		StringTable.ckg(-916691547),
		StringTable.ckg(-916691518),
		StringTable.ckg(-916691493)
	};

	internal static readonly uint[] SeedWords = new uint[]
	{
		0u,
		0u,
		0u,
		0u
	};

	internal static System.Random RandomSource = new System.Random();

	/// <summary>
	/// Words that FilterProfanity rejects or masks. Each is compared by plain string equality with
	/// a word that has been lower-cased and stripped of punctuation, so only entries with no
	/// upper-case letters and none of the stripped characters can ever match.
	/// </summary>
	private static readonly System.Collections.Generic.List<string> blockedWords = new System.Collections.Generic.List<string>
	{
		StringTable.ckg(-916691472),
		StringTable.ckg(-916691457),
		StringTable.ckg(-916691958),
		StringTable.ckg(-916691951),
		StringTable.ckg(-916691937),
		StringTable.ckg(-916691926),
		StringTable.ckg(-916691919),
		StringTable.ckg(-916691908),
		StringTable.ckg(-916691896),
		StringTable.ckg(-916691881),
		StringTable.ckg(-916691875),
		StringTable.ckg(-916691863),
		StringTable.ckg(-916691847),
		StringTable.ckg(-916691832),
		StringTable.ckg(-916691814),
		StringTable.ckg(-916691803),
		StringTable.ckg(-916691788),
		StringTable.ckg(-916691776),
		StringTable.ckg(-916691764),
		StringTable.ckg(-916691752),
		StringTable.ckg(-916691734),
		StringTable.ckg(-916691722),
		StringTable.ckg(-916691199),
		StringTable.ckg(-916691181),
		StringTable.ckg(-916691166),
		StringTable.ckg(-916691152),
		StringTable.ckg(-916691134),
		StringTable.ckg(-916691124),
		StringTable.ckg(-916691107),
		StringTable.ckg(-916691090),
		StringTable.ckg(-916691078),
		StringTable.ckg(-916691068),
		StringTable.ckg(-916691049),
		StringTable.ckg(-916691039),
		StringTable.ckg(-916691021),
		StringTable.ckg(-916691006),
		StringTable.ckg(-916690996),
		StringTable.ckg(-916690977),
		StringTable.ckg(-916690967),
		StringTable.ckg(-916690949),
		StringTable.ckg(-916691452),
		StringTable.ckg(-916691440),
		StringTable.ckg(-916691425),
		StringTable.ckg(-916691413),
		StringTable.ckg(-916691404),
		StringTable.ckg(-916691386),
		StringTable.ckg(-916691375),
		StringTable.ckg(-916691354),
		StringTable.ckg(-916691344),
		StringTable.ckg(-916691332),
		StringTable.ckg(-916691319),
		StringTable.ckg(-916691302),
		StringTable.ckg(-916691296),
		StringTable.ckg(-916691277),
		StringTable.ckg(-916691262),
		StringTable.ckg(-916691251),
		StringTable.ckg(-916691240),
		StringTable.ckg(-916691223),
		StringTable.ckg(-916691212),
		StringTable.ckg(-916690688),
		StringTable.ckg(-916690673),
		StringTable.ckg(-916690662),
		StringTable.ckg(-916690655),
		StringTable.ckg(-916690640),
		StringTable.ckg(-916690628),
		StringTable.ckg(-916690613),
		StringTable.ckg(-916690602),
		StringTable.ckg(-916690591),
		StringTable.ckg(-916690576),
		StringTable.ckg(-916690560),
		StringTable.ckg(-916690538),
		StringTable.ckg(-916690526),
		StringTable.ckg(-916690515),
		StringTable.ckg(-916690494),
		StringTable.ckg(-916690477),
		StringTable.ckg(-916690463),
		StringTable.ckg(-916690447),
		StringTable.ckg(-916690944),
		StringTable.ckg(-916690928),
		StringTable.ckg(-916690914),
		StringTable.ckg(-916690897),
		StringTable.ckg(-916690882),
		StringTable.ckg(-916690875),
		StringTable.ckg(-916690861),
		StringTable.ckg(-916690855),
		StringTable.ckg(-916690838),
		StringTable.ckg(-916690828),
		StringTable.ckg(-916690813),
		StringTable.ckg(-916690803),
		StringTable.ckg(-916690782),
		StringTable.ckg(-916690768),
		StringTable.ckg(-916690746),
		StringTable.ckg(-916690739),
		StringTable.ckg(-916690724),
		StringTable.ckg(-916690707),
		StringTable.ckg(-916690173),
		StringTable.ckg(-916690161),
		StringTable.ckg(-916690146),
		StringTable.ckg(-916690130),
		StringTable.ckg(-916690116),
		StringTable.ckg(-916690094),
		StringTable.ckg(-916690079),
		StringTable.ckg(-916690060),
		StringTable.ckg(-916690045),
		StringTable.ckg(-916690034),
		StringTable.ckg(-916690027),
		StringTable.ckg(-916690012),
		StringTable.ckg(-916690000),
		StringTable.ckg(-916689987),
		StringTable.ckg(-916689976),
		StringTable.ckg(-916689964),
		StringTable.ckg(-916689952),
		StringTable.ckg(-916689937),
		StringTable.ckg(-916689921),
		StringTable.ckg(-916690424),
		StringTable.ckg(-916690406),
		StringTable.ckg(-916690391),
		StringTable.ckg(-916690379),
		StringTable.ckg(-916690367),
		StringTable.ckg(-916690356),
		StringTable.ckg(-916690340),
		StringTable.ckg(-916690323),
		StringTable.ckg(-916690302),
		StringTable.ckg(-916690288),
		StringTable.ckg(-916690265),
		StringTable.ckg(-916690251),
		StringTable.ckg(-916690235),
		StringTable.ckg(-916690223),
		StringTable.ckg(-916690209),
		StringTable.ckg(-916690199),
		StringTable.ckg(-916690181),
		StringTable.ckg(-916689654),
		StringTable.ckg(-916689641),
		StringTable.ckg(-916689631),
		StringTable.ckg(-916689619),
		StringTable.ckg(-916689607),
		StringTable.ckg(-916689590),
		StringTable.ckg(-916689583),
		StringTable.ckg(-916689571),
		StringTable.ckg(-916689550),
		StringTable.ckg(-916689536),
		StringTable.ckg(-916689524),
		StringTable.ckg(-916689511),
		StringTable.ckg(-916689500),
		StringTable.ckg(-916689487),
		StringTable.ckg(-916689469),
		StringTable.ckg(-916689458),
		StringTable.ckg(-916689445),
		StringTable.ckg(-916689430),
		StringTable.ckg(-916689420),
		StringTable.ckg(-916689913),
		StringTable.ckg(-916689900),
		StringTable.ckg(-916689877),
		StringTable.ckg(-916689858),
		StringTable.ckg(-916689838),
		StringTable.ckg(-916689818),
		StringTable.ckg(-916689804),
		StringTable.ckg(-916689785),
		StringTable.ckg(-916689772),
		StringTable.ckg(-916689755),
		StringTable.ckg(-916689733),
		StringTable.ckg(-916689719),
		StringTable.ckg(-916689700),
		StringTable.ckg(-916689684),
		StringTable.ckg(-916689671),
		StringTable.ckg(-916689148),
		StringTable.ckg(-916689135),
		StringTable.ckg(-916689124),
		StringTable.ckg(-916689112),
		StringTable.ckg(-916689099),
		StringTable.ckg(-916689082),
		StringTable.ckg(-916689072),
		StringTable.ckg(-916689053),
		StringTable.ckg(-916689037),
		StringTable.ckg(-916689028),
		StringTable.ckg(-916689010),
		StringTable.ckg(-916688999),
		StringTable.ckg(-916688965),
		StringTable.ckg(-916688956),
		StringTable.ckg(-916688944),
		StringTable.ckg(-916688925),
		StringTable.ckg(-916688915),
		StringTable.ckg(-916689405),
		StringTable.ckg(-916689399),
		StringTable.ckg(-916689387),
		StringTable.ckg(-916689370),
		StringTable.ckg(-916689357),
		StringTable.ckg(-916689346),
		StringTable.ckg(-916689336),
		StringTable.ckg(-916689323),
		StringTable.ckg(-916689309),
		StringTable.ckg(-916689297),
		StringTable.ckg(-916689282),
		StringTable.ckg(-916689265),
		StringTable.ckg(-916689249),
		StringTable.ckg(-916689239),
		StringTable.ckg(-916689222),
		StringTable.ckg(-916689209),
		StringTable.ckg(-916689199),
		StringTable.ckg(-916689183),
		StringTable.ckg(-916689161),
		StringTable.ckg(-916688637),
		StringTable.ckg(-916688626),
		StringTable.ckg(-916688614),
		StringTable.ckg(-916688607),
		StringTable.ckg(-916688596),
		StringTable.ckg(-916688581),
		StringTable.ckg(-916688566),
		StringTable.ckg(-916688554),
		StringTable.ckg(-916688541),
		StringTable.ckg(-916688531),
		StringTable.ckg(-916688517),
		StringTable.ckg(-916688507),
		StringTable.ckg(-916688496),
		StringTable.ckg(-916688482),
		StringTable.ckg(-916688475),
		StringTable.ckg(-916688464),
		StringTable.ckg(-916688449),
		StringTable.ckg(-916688438),
		StringTable.ckg(-916688428),
		StringTable.ckg(-916688415),
		StringTable.ckg(-916688397),
		StringTable.ckg(-916688894),
		StringTable.ckg(-916688878),
		StringTable.ckg(-916688862),
		StringTable.ckg(-916688855),
		StringTable.ckg(-916688838),
		StringTable.ckg(-916688828),
		StringTable.ckg(-916688814),
		StringTable.ckg(-916688801),
		StringTable.ckg(-916688791),
		StringTable.ckg(-916688780),
		StringTable.ckg(-916688763),
		StringTable.ckg(-916688746),
		StringTable.ckg(-916688734),
		StringTable.ckg(-916688727),
		StringTable.ckg(-916688716),
		StringTable.ckg(-916688699),
		StringTable.ckg(-916688684),
		StringTable.ckg(-916688667),
		StringTable.ckg(-916688652),
		StringTable.ckg(-916688123),
		StringTable.ckg(-916688102),
		StringTable.ckg(-916688087),
		StringTable.ckg(-916688067),
		StringTable.ckg(-916688046),
		StringTable.ckg(-916688039),
		StringTable.ckg(-916688028),
		StringTable.ckg(-916688012),
		StringTable.ckg(-916687995),
		StringTable.ckg(-916687973),
		StringTable.ckg(-916687959),
		StringTable.ckg(-916687937),
		StringTable.ckg(-916687923),
		StringTable.ckg(-916687904),
		StringTable.ckg(-916687882),
		StringTable.ckg(-916688379),
		StringTable.ckg(-916688359),
		StringTable.ckg(-916688338),
		StringTable.ckg(-916688321),
		StringTable.ckg(-916688302),
		StringTable.ckg(-916688287),
		StringTable.ckg(-916688267),
		StringTable.ckg(-916688248),
		StringTable.ckg(-916688228),
		StringTable.ckg(-916688207),
		StringTable.ckg(-916688188),
		StringTable.ckg(-916688166),
		StringTable.ckg(-916688159),
		StringTable.ckg(-916688147),
		StringTable.ckg(-916687613),
		StringTable.ckg(-916687594),
		StringTable.ckg(-916687581),
		StringTable.ckg(-916687562),
		StringTable.ckg(-916687550),
		StringTable.ckg(-916687537),
		StringTable.ckg(-916687526),
		StringTable.ckg(-916687513),
		StringTable.ckg(-916687504),
		StringTable.ckg(-916687492),
		StringTable.ckg(-916687479),
		StringTable.ckg(-916687462),
		StringTable.ckg(-916687449),
		StringTable.ckg(-916687440),
		StringTable.ckg(-916687422),
		StringTable.ckg(-916687416),
		StringTable.ckg(-916687398),
		StringTable.ckg(-916687387),
		StringTable.ckg(-916687372),
		StringTable.ckg(-916687865),
		StringTable.ckg(-916687855),
		StringTable.ckg(-916687840),
		StringTable.ckg(-916687821),
		StringTable.ckg(-916687812),
		StringTable.ckg(-916687794),
		StringTable.ckg(-916687787),
		StringTable.ckg(-916687770),
		StringTable.ckg(-916687758),
		StringTable.ckg(-916687744),
		StringTable.ckg(-916687725),
		StringTable.ckg(-916687713),
		StringTable.ckg(-916687702),
		StringTable.ckg(-916687689),
		StringTable.ckg(-916687679),
		StringTable.ckg(-916687661),
		StringTable.ckg(-916687646),
		StringTable.ckg(-916687634),
		StringTable.ckg(-916687627),
		StringTable.ckg(-916687099),
		StringTable.ckg(-916687082),
		StringTable.ckg(-916687075),
		StringTable.ckg(-916687063),
		StringTable.ckg(-916687041),
		StringTable.ckg(-916687032),
		StringTable.ckg(-916687020),
		StringTable.ckg(-916687007),
		StringTable.ckg(-916686996),
		StringTable.ckg(-916686981),
		StringTable.ckg(-916686969),
		StringTable.ckg(-916686957),
		StringTable.ckg(-916686947),
		StringTable.ckg(-916686935),
		StringTable.ckg(-916686918),
		StringTable.ckg(-916686905),
		StringTable.ckg(-916686896),
		StringTable.ckg(-916686883),
		StringTable.ckg(-916686865),
		StringTable.ckg(-916686855),
		StringTable.ckg(-916687350),
		StringTable.ckg(-916687337),
		StringTable.ckg(-916687327),
		StringTable.ckg(-916687315),
		StringTable.ckg(-916687301),
		StringTable.ckg(-916687290),
		StringTable.ckg(-916687283),
		StringTable.ckg(-916687265),
		StringTable.ckg(-916687255),
		StringTable.ckg(-916687240),
		StringTable.ckg(-916687222),
		StringTable.ckg(-916687215),
		StringTable.ckg(-916687200),
		StringTable.ckg(-916687188),
		StringTable.ckg(-916687175),
		StringTable.ckg(-916687158),
		StringTable.ckg(-916687147),
		StringTable.ckg(-916687132),
		StringTable.ckg(-916687113),
		StringTable.ckg(-916686591),
		StringTable.ckg(-916686576),
		StringTable.ckg(-916686564),
		StringTable.ckg(-916686546),
		StringTable.ckg(-916686536),
		StringTable.ckg(-916686520),
		StringTable.ckg(-916686501),
		StringTable.ckg(-916686485),
		StringTable.ckg(-916686476),
		StringTable.ckg(-916686464),
		StringTable.ckg(-916686449),
		StringTable.ckg(-916686437),
		StringTable.ckg(-916686428),
		StringTable.ckg(-916686413),
		StringTable.ckg(-916686404),
		StringTable.ckg(-916686389),
		StringTable.ckg(-916686377),
		StringTable.ckg(-916686367),
		StringTable.ckg(-916686349),
		StringTable.ckg(-916686337),
		StringTable.ckg(-916686838),
		StringTable.ckg(-916686827),
		StringTable.ckg(-916686812),
		StringTable.ckg(-916686798),
		StringTable.ckg(-916686788),
		StringTable.ckg(-916686773),
		StringTable.ckg(-916686762),
		StringTable.ckg(-916686752),
		StringTable.ckg(-916686729),
		StringTable.ckg(-916686719),
		StringTable.ckg(-916686703),
		StringTable.ckg(-916686687),
		StringTable.ckg(-916686669),
		StringTable.ckg(-916686660),
		StringTable.ckg(-916686645),
		StringTable.ckg(-916686634),
		StringTable.ckg(-916686627),
		StringTable.ckg(-916686612),
		StringTable.ckg(-916686599),
		StringTable.ckg(-916686075),
		StringTable.ckg(-916686057),
		StringTable.ckg(-916686048),
		StringTable.ckg(-916686035),
		StringTable.ckg(-916686023),
		StringTable.ckg(-916686011),
		StringTable.ckg(-916686000),
		StringTable.ckg(-916685985),
		StringTable.ckg(-916685976),
		StringTable.ckg(-916685964),
		StringTable.ckg(-916685952),
		StringTable.ckg(-916685940),
		StringTable.ckg(-916685922)
	};

	/// <summary>
	/// Rank weights keyed by player count from 2 to 16, read by the ranking overload of
	/// ComputeAdjustedScores. Each list has as many entries as its key, runs from highest to
	/// lowest, and sums to zero, with the positive entries summing to 1. For 3 players first place
	/// gets 1 and the others -0.3 and -0.7. A count with no key makes that method return all zeros.
	/// </summary>
	internal static readonly System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<float>> WeightCurves = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<float>>
	{
		{
			2,
			new System.Collections.Generic.List<float>
			{
				1f,
				-1f
			}
		},
		{
			3,
			new System.Collections.Generic.List<float>
			{
				1f,
				-0.3f,
				-0.7f
			}
		},
		{
			4,
			new System.Collections.Generic.List<float>
			{
				0.7f,
				0.3f,
				-0.3f,
				-0.7f
			}
		},
		{
			5,
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
			new System.Collections.Generic.List<float>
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
	/// Entry 0 is neutral, with every multiplier at 1 and every integer at 0. In tiers 1 to 4 each
	/// part moves exactly one argument away from that baseline. The last integer of the parts takes
	/// the distinct single-bit values 1, 16, 32, 64, 128, 256 and 512 across the tiers.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<int, WeaponDefinition> TierDefinitions = new System.Collections.Generic.Dictionary<int, WeaponDefinition>
	{
		{
			0,
			new WeaponDefinition(TierKind.XYZ_None, StringTable.ckg(-916685910), new WeaponPart(StringTable.ckg(-916685910), 1f, 1f, 0, 1f, 1f, 0), new WeaponPart(StringTable.ckg(-916685910), 1f, 1f, 0, 1f, 1f, 0), new WeaponPart(StringTable.ckg(-916685910), 1f, 1f, 0, 1f, 1f, 0))
		},
		{
			1,
			new WeaponDefinition(TierKind.XYZ_Tier1, StringTable.ckg(-916685903), new WeaponPart(StringTable.ckg(-916685885), 1.35f, 1f, 0, 1f, 1f, 0), new WeaponPart(StringTable.ckg(-916685853), 1f, 1f, 25, 1f, 1f, 0), new WeaponPart(StringTable.ckg(-916685832), 1f, 1f, 0, 1f, 1f, 1))
		},
		{
			2,
			new WeaponDefinition(TierKind.XYZ_Tier2, StringTable.ckg(-916686316), new WeaponPart(StringTable.ckg(-916686295), 1f, 1.35f, 0, 1f, 1f, 0), new WeaponPart(StringTable.ckg(-916686250), 1f, 1f, 0, 1f, 1f, 64), new WeaponPart(StringTable.ckg(-916686219), 1f, 1f, 0, 1f, 1f, 16))
		},
		{
			3,
			new WeaponDefinition(TierKind.XYZ_Tier3, StringTable.ckg(-916686189), new WeaponPart(StringTable.ckg(-916686177), 1f, 1f, 0, 1.3f, 1f, 0), new WeaponPart(StringTable.ckg(-916686160), 1f, 1f, 0, 1f, 1f, 32), new WeaponPart(StringTable.ckg(-916686137), 1f, 1f, 0, 1f, 1f, 128))
		},
		{
			4,
			new WeaponDefinition(TierKind.XYZ_Tier4, StringTable.ckg(-916686128), new WeaponPart(StringTable.ckg(-916686116), 1f, 1f, 0, 1f, 1.25f, 0), new WeaponPart(StringTable.ckg(-916686085), 1f, 1f, 0, 1f, 1f, 256), new WeaponPart(StringTable.ckg(-916685556), 1f, 1f, 0, 1f, 1f, 512))
		}
	};

	/// <summary>
	/// Entry 0 is neutral, as in TierDefinitions. In classes 1 to 3 most parts change one argument
	/// from that baseline, and the second part of class 3 stays neutral. The last integer of each
	/// third part is 1, 2 or 4, one bit per class.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<int, WeaponProfile> ClassDefinitions = new System.Collections.Generic.Dictionary<int, WeaponProfile>
	{
		{
			0,
			new WeaponProfile(ClassKind.XYZ_None, StringTable.ckg(-916685910), new ProfilePart(StringTable.ckg(-916685910), 0, 1f, 1f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685910), 0, 1f, 1f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685910), 0, 1f, 1f, 0, 1f, 0))
		},
		{
			1,
			new WeaponProfile(ClassKind.XYZ_Class1, StringTable.ckg(-916685539), new ProfilePart(StringTable.ckg(-916685523), -3, 1f, 1f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685498), 0, 0.25f, 1f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685474), 0, 1f, 1f, 0, 1f, 1))
		},
		{
			2,
			new WeaponProfile(ClassKind.XYZ_Class2, StringTable.ckg(-916685449), new ProfilePart(StringTable.ckg(-916685433), 0, 1f, 1f, 1000, 1f, 0), new ProfilePart(StringTable.ckg(-916685412), 0, 1f, 1f, 0, 0.75f, 0), new ProfilePart(StringTable.ckg(-916685387), 0, 1f, 1f, 0, 1f, 2))
		},
		{
			3,
			new WeaponProfile(ClassKind.XYZ_Class3, StringTable.ckg(-916685367), new ProfilePart(StringTable.ckg(-916685355), 0, 1f, 0.5f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685325), 0, 1f, 1f, 0, 1f, 0), new ProfilePart(StringTable.ckg(-916685820), 0, 1f, 1f, 0, 1f, 4))
		}
	};

	/// <summary>
	/// Assigned only by LoadDefinitions, which the static constructor calls before any outside code
	/// can read the field.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<GameContext, LocalizedText> ItemDefinitions;

	/// <summary>
	/// Keyed by WeaponKind and also assigned only by LoadDefinitions; covers every kind that
	/// ItemDefinitions refers to.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<WeaponKind, MapInfo> EntityDefinitions;

	/// <summary>
	/// Set once in the static constructor through private setters, so the rest of the program can
	/// only read them through the getters.
	/// </summary>
	private static string activeFolder;

	private static string tempFolder;

	private static string dataFolder;

	/// <summary>
	/// Orders (entry, rank) pairs by the int in Item2 from highest to lowest by negating the
	/// ascending comparison; a null tuple makes Compare throw.
	/// </summary>
	internal struct DescendingPairComparer : System.Collections.Generic.IComparer<System.Tuple<AppState.PlayerEntry, int>>
	{
		public int Compare(System.Tuple<AppState.PlayerEntry, int> x, System.Tuple<AppState.PlayerEntry, int> y)
		{
			return -x.Item2.CompareTo(y.Item2);
		}
	}

	/// <summary>
	/// One player's id, side and score as fed to both ComputeAdjustedScores overloads; the team
	/// overload keys its result by PlayerId.
	/// </summary>
	internal struct PlayerEntry
	{
		internal byte PlayerId;

		internal TeamSide Team;

		internal int Score;
	}

	/// <summary>
	/// Sorts (index, score) tuples by score from highest to lowest for the ranking overload.
	/// List.Sort is not stable, so tied scores may come out in any order; the later averaging of
	/// tied runs gives them equal shares regardless.
	/// </summary>
	internal struct DescendingScoreComparer : System.Collections.Generic.IComparer<System.Tuple<int, int>>
	{
		public int Compare(System.Tuple<int, int> x, System.Tuple<int, int> y)
		{
			return -x.Item2.CompareTo(y.Item2);
		}
	}

	/// <summary>
	/// Carries one category and message from LogInBackground to the worker thread as
	/// DoWorkEventArgs.Argument.
	/// </summary>
	private sealed class LogRequest
	{
		public string Category;

		public string Message;
	}

	/// <summary>
	/// Runs once, before any member of AppState is used. The field initializers above have already
	/// run, so the caches, lists and definition tables exist when this body starts.
	/// </summary>
	static AppState()
	{
		AppState.ApprovedNames = new System.Collections.ObjectModel.ObservableCollection<string>();
		AppState.FlaggedNames = new System.Collections.ObjectModel.ObservableCollection<string>();
		System.DateTime dateTime = System.DateTime.Now;
		// GetMajorMinorVersion is lazy and reads none of the folders set below, so it can run this
		// early. StorageFile on the next line needs this path, so these two lines must stay in
		// this order.
		AppState.SessionPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetTempPath(), StringTable.ckg(-916685786)), System.IO.Path.Combine(AppState.GetMajorMinorVersion(), string.Format(StringTable.ckg(-916685771), dateTime)));
		AppState.StorageFile = new GameLogger(AppState.SessionPath);
		// The active folder sits beside the executable; CleanModArchives skips it.
		AppState.SetActiveFolder(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), StringTable.ckg(-916685737)));
		// If the folder under the user's documents cannot be created because of an IOException, a
		// second folder name is tried. A failure there, or any other exception type, escapes the
		// type initializer and shows up as a TypeInitializationException on the first use of
		// AppState.
		try
		{
			AppState.SetDataFolder(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create), StringTable.ckg(-916685727)));
			System.IO.Directory.CreateDirectory(AppState.GetDataFolder());
		}
		catch (System.IO.IOException)
		{
			AppState.SetDataFolder(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create), StringTable.ckg(-916685712)));
			System.IO.Directory.CreateDirectory(AppState.GetDataFolder());
		}
		// Same fallback for the temp folder under the system temp path, using the same two folder
		// names.
		try
		{
			AppState.SetTempFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), StringTable.ckg(-916685727)));
			System.IO.Directory.CreateDirectory(AppState.GetTempFolder());
		}
		catch (System.IO.IOException)
		{
			AppState.SetTempFolder(System.IO.Path.Combine(System.IO.Path.GetTempPath(), StringTable.ckg(-916685712)));
			System.IO.Directory.CreateDirectory(AppState.GetTempFolder());
		}
		// Called last, so ItemDefinitions and EntityDefinitions are set before any outside code
		// can touch AppState.
		AppState.LoadDefinitions();
	}

	/// <summary>
	/// Handler attached by LoadNameLists. Each added name becomes its own background log job, and
	/// then the whole list is rewritten, so removals and moves also reach the file. A missing data
	/// folder is ignored, but other IO errors propagate into whatever code changed the collection.
	/// </summary>
	private static void OnFlaggedNamesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		if (e.NewItems != null)
		{
			foreach (string item in e.NewItems)
			{
				AppState.LogInBackground(StringTable.ckg(-916685035), item);
			}
		}
		// Writing the full list every time keeps the file equal to the collection, at the cost of
		// one full write per change.
		try
		{
			System.IO.File.WriteAllLines(System.IO.Path.Combine(AppState.GetDataFolder(), StringTable.ckg(-916685020)), AppState.FlaggedNames);
		}
		catch (System.IO.DirectoryNotFoundException)
		{
		}
	}

	/// <summary>
	/// Rewrites the approved-names file with the full list on any change; like the flagged handler
	/// it ignores only a missing directory.
	/// </summary>
	private static void OnApprovedNamesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		try
		{
			System.IO.File.WriteAllLines(System.IO.Path.Combine(AppState.GetDataFolder(), StringTable.ckg(-916684994)), AppState.ApprovedNames);
		}
		catch (System.IO.DirectoryNotFoundException)
		{
		}
	}

	/// <summary>
	/// Each call creates its own BackgroundWorker and returns at once. Entries may therefore be
	/// sent out of order, and nothing reports success or failure back to the caller.
	/// </summary>
	internal static void LogInBackground(string category, string message)
	{
		AppState.LogRequest request = new AppState.LogRequest();
		request.Category = category;
		request.Message = message;
		System.ComponentModel.BackgroundWorker backgroundWorker = new System.ComponentModel.BackgroundWorker();
		backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(AppState.OnLogWork);
		backgroundWorker.WorkerSupportsCancellation = false;
		backgroundWorker.WorkerReportsProgress = false;
		backgroundWorker.RunWorkerAsync(request);
	}

	/// <summary>
	/// Runs on the worker thread. Every exception from creating the client or sending is swallowed,
	/// so a failed entry is lost without notice. The using block disposes the client after the
	/// single call.
	/// </summary>
	private static void OnLogWork(object sender, System.ComponentModel.DoWorkEventArgs e)
	{
		AppState.LogRequest request = (AppState.LogRequest)e.Argument;
		try
		{
			// The endpoint is built and cached on first use, which can read the registry from this
			// worker thread if nothing asked for it earlier.
			using (UserAuthenticationClient userAuthenticationClient = new UserAuthenticationClient(StringTable.ckg(-916684977), AppState.GetServiceEndpoint()))
			{
				userAuthenticationClient.LogThis(AppState.LogUser, request.Category, request.Message);
			}
		}
		catch (System.Exception)
		{
		}
	}

	/// <summary>
	/// Reads the registry only on first use and afterwards returns the cached value, which is
	/// either the registry path or the default set by ReadInstallPath.
	/// </summary>
	internal static string GetInstallPath()
	{
		if (AppState.installPath == null)
		{
			AppState.ReadInstallPath();
		}
		return AppState.installPath;
	}

	/// <summary>
	/// Triggers the same lazy read as GetInstallPath, so calling either one first fills both
	/// fields.
	/// </summary>
	internal static bool IsInstallPathFound()
	{
		if (!AppState.installPathFound.HasValue)
		{
			AppState.ReadInstallPath();
		}
		return AppState.installPathFound.Value;
	}

	/// <summary>
	/// Stores the default path and false before touching the registry, so both fields are set even
	/// when the key or a value is missing. The path is taken only when the enabling value exists
	/// and Convert.ToBoolean reads it as true. A value that method cannot parse throws out of here,
	/// and a path value that is not a string fails the cast.
	/// </summary>
	private static void ReadInstallPath()
	{
		AppState.installPath = StringTable.ckg(-916684956);
		AppState.installPathFound = new bool?(false);
		Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine;
		Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(StringTable.ckg(-916684931));
		if (registryKey2 != null)
		{
			object value = registryKey2.GetValue(StringTable.ckg(-916684896));
			if (value != null && System.Convert.ToBoolean(value))
			{
				value = registryKey2.GetValue(StringTable.ckg(-916684873));
				if (value != null)
				{
					AppState.installPath = (string)value;
					AppState.installPathFound = new bool?(true);
				}
			}
			registryKey2.Close();
		}
	}

	/// <summary>
	/// Joins a fixed prefix with the install path on the first call and caches it; the ??= pattern
	/// means later calls never re-read the install path.
	/// </summary>
	internal static string GetServiceHost()
	{
		return AppState.serviceHost ?? (AppState.serviceHost = StringTable.ckg(-916684853) + AppState.GetInstallPath());
	}

	/// <summary>
	/// Appends a fixed suffix to the cached host and caches the result; OnLogWork passes it to the
	/// authentication client.
	/// </summary>
	internal static string GetServiceEndpoint()
	{
		return AppState.serviceEndpoint ?? (AppState.serviceEndpoint = AppState.GetServiceHost() + StringTable.ckg(-916684843));
	}

	/// <summary>
	/// Treats the assembly version's Build number as days after the base date in the code and
	/// Revision as half the seconds since midnight, the scheme used by auto-incremented assembly
	/// versions. For example, Build 100 and Revision 1800 give the day 100 days later, one hour
	/// after midnight.
	/// </summary>
	internal static System.DateTime GetBuildDate()
	{
		System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		System.DateTime result = new System.DateTime(2000, 1, 1).AddDays((double)version.Build).AddSeconds((double)((long)version.Revision * 2L));
		return result;
	}

	/// <summary>
	/// Joins Major, Minor, Build and Revision with the same separator string and caches the result.
	/// </summary>
	internal static string GetFullVersion()
	{
		if (string.IsNullOrEmpty(AppState.fullVersion))
		{
			System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			AppState.fullVersion = version.Major + StringTable.ckg(-916685312) + version.Minor + StringTable.ckg(-916685312) + version.Build + StringTable.ckg(-916685312) + version.Revision;
		}
		return AppState.fullVersion;
	}

	/// <summary>
	/// Uses the same separator with only Major and Minor; the static constructor uses it to pick
	/// the session subfolder.
	/// </summary>
	internal static string GetMajorMinorVersion()
	{
		if (string.IsNullOrEmpty(AppState.majorMinorVersion))
		{
			System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			AppState.majorMinorVersion = version.Major + StringTable.ckg(-916685312) + version.Minor;
		}
		return AppState.majorMinorVersion;
	}

	internal static string GetActiveFolder()
	{
		return AppState.activeFolder;
	}

	private static void SetActiveFolder(string value)
	{
		AppState.activeFolder = value;
	}

	internal static string GetTempFolder()
	{
		return AppState.tempFolder;
	}

	private static void SetTempFolder(string value)
	{
		AppState.tempFolder = value;
	}

	internal static string GetDataFolder()
	{
		return AppState.dataFolder;
	}

	private static void SetDataFolder(string value)
	{
		AppState.dataFolder = value;
	}

	/// <summary>
	/// FileSystemWatcher event handler; it only raises ChangesDetected and takes no note of which
	/// file changed or how.
	/// </summary>
	private static void MarkChangesDetected(object sender, System.IO.FileSystemEventArgs e)
	{
		AppState.ChangesDetected = true;
	}

	/// <summary>
	/// The whole folder loop sits in one try, so an error in any folder silently stops the folders
	/// after it. Each cached map then has Load called, and every failure is ignored. Unlike in the
	/// other two Clean methods, failed entries stay in the cache.
	/// </summary>
	internal static void CleanDataArchives()
	{
		try
		{
			foreach (string path in AppState.archiveFolders)
			{
				AppState.DataArchives.LoadFromDirectory(System.IO.Path.Combine(path, StringTable.ckg(-916685198)), StringTable.ckg(-916685188), true);
			}
		}
		catch (System.Exception)
		{
		}
		// Runs over everything in the cache, including entries loaded before this call.
		foreach (VoxelMap current in AppState.DataArchives.GetValues())
		{
			try
			{
				current.Load();
			}
			catch (System.Exception)
			{
			}
		}
	}

	/// <summary>
	/// Loads temp archives from every archive folder and then calls Load on each. Entries whose
	/// Load fails with invalid-data, IO or zlib errors are dropped, and any other exception is
	/// rethrown to the caller. Errors from LoadFromDirectory itself are not caught here.
	/// </summary>
	internal static void CleanTempArchives()
	{
		foreach (string path in AppState.archiveFolders)
		{
			AppState.TempArchives.LoadFromDirectory(System.IO.Path.Combine(path, StringTable.ckg(-916685169)), StringTable.ckg(-916685304), true);
		}
		// Hashes of unreadable entries are collected and removed only after the loop, so the cache
		// is not changed while GetValues is being enumerated.
		System.Collections.Generic.List<uint> list = new System.Collections.Generic.List<uint>();
		foreach (MapInfo2 current in AppState.TempArchives.GetValues())
		{
			try
			{
				current.Load();
			}
			catch (System.Exception ex)
			{
				// Only these three exception types mark an archive as unreadable; anything else is
				// treated as a program error and rethrown.
				if (ex is System.IO.InvalidDataException || ex is System.IO.IOException || ex is Ionic.Zlib.ZlibException)
				{
					list.Add(current.Hash);
				}
				else
				{
					throw;
				}
			}
		}
		foreach (uint current2 in list)
		{
			AppState.TempArchives.Remove(current2);
		}
	}

	/// <summary>
	/// Unlike the temp and data caches, this one is cleared first and the active folder is skipped.
	/// It ends up holding only archives from the other folders that loaded without invalid-data, IO
	/// or zlib errors.
	/// </summary>
	internal static void CleanModArchives()
	{
		AppState.ModArchives.Clear();
		foreach (string path in AppState.archiveFolders)
		{
			// Plain string comparison, so the same folder written with other casing or a trailing
			// separator would not be skipped.
			if (path != AppState.GetActiveFolder())
			{
				AppState.ModArchives.LoadFromDirectory(System.IO.Path.Combine(path, StringTable.ckg(-916685158)), StringTable.ckg(-916685151), true);
			}
		}
		System.Collections.Generic.List<uint> list = new System.Collections.Generic.List<uint>();
		foreach (MapFile current in AppState.ModArchives.GetValues())
		{
			try
			{
				current.Load();
			}
			catch (System.Exception ex)
			{
				if (ex is System.IO.InvalidDataException || ex is System.IO.IOException || ex is Ionic.Zlib.ZlibException)
				{
					list.Add(current.Hash);
				}
				else
				{
					throw;
				}
			}
		}
		foreach (uint current2 in list)
		{
			AppState.ModArchives.Remove(current2);
		}
	}

	internal static void Noop()
	{
	}

	/// <summary>
	/// Returns 1 for XYZ_Trampoline and XYZ_TrampolineHeat and 0 for every other source.
	/// </summary>
	internal static int GetRewardGroup(EffectSource source)
	{
		EffectSource effectSource = source;
		if (effectSource == EffectSource.XYZ_Trampoline || effectSource == EffectSource.XYZ_TrampolineHeat)
		{
			return 1;
		}
		return 0;
	}

	internal static void ReportStatus(string s)
	{
	}

	/// <summary>
	/// Reads both name files, upper-casing each line, before attaching the change handlers, so
	/// loading neither rewrites the files nor sends log entries. A missing file leaves its list as
	/// it was, and read errors propagate. A second call would add every line again and attach each
	/// handler twice.
	/// </summary>
	internal static void LoadNameLists()
	{
		string path = System.IO.Path.Combine(AppState.GetDataFolder(), StringTable.ckg(-916685020));
		if (System.IO.File.Exists(path))
		{
			string[] lines = System.IO.File.ReadAllLines(path);
			for (int index = 0; index != lines.Length; index++)
			{
				string item = lines[index];
				AppState.FlaggedNames.Add(item.ToUpperInvariant());
			}
		}
		string path2 = System.IO.Path.Combine(AppState.GetDataFolder(), StringTable.ckg(-916684994));
		if (System.IO.File.Exists(path2))
		{
			string[] lines2 = System.IO.File.ReadAllLines(path2);
			for (int index = 0; index < lines2.Length; index++)
			{
				string item2 = lines2[index];
				AppState.ApprovedNames.Add(item2.ToUpperInvariant());
			}
		}
		// Attached only after both lists are filled; moving these two lines above the reads would
		// make every loaded name trigger a file write, and each flagged name a log job.
		AppState.ApprovedNames.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AppState.OnApprovedNamesChanged);
		AppState.FlaggedNames.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AppState.OnFlaggedNamesChanged);
	}

	/// <summary>
	/// Does nothing while a debugger is attached, so exceptions break there as usual. Otherwise
	/// WinForms is told to rethrow UI-thread exceptions instead of showing its own dialog, so they
	/// reach the AppDomain handler. SetUnhandledExceptionMode throws if it is called after the
	/// first window exists, so this must run early.
	/// </summary>
	internal static void EnableCrashHandling()
	{
		if (!System.Diagnostics.Debugger.IsAttached)
		{
			System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.ThrowException);
			System.AppDomain.CurrentDomain.UnhandledException += new System.UnhandledExceptionEventHandler(AppState.OnUnhandledException);
		}
	}

	/// <summary>
	/// Keeps every character that does not appear in a StringTable character set, in order; an
	/// empty word gives an empty string.
	/// </summary>
	private static string StripPunctuation(string word)
	{
		System.IO.StringReader stringReader = new System.IO.StringReader(word);
		string result;
		try
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			int read;
			while ((read = stringReader.Read()) != -1)
			{
				char c = (char)read;
				if (StringTable.ckg(-916700834).IndexOf(c) == -1)
				{
					stringBuilder.Append(c);
				}
			}
			result = stringBuilder.ToString();
		}
		finally
		{
			stringReader.Dispose();
		}
		return result;
	}

	/// <summary>
	/// Whitelist mode returns the text unchanged. Any other mode splits the text on single spaces
	/// and checks each cleaned word against blockedWords. Enforce mode stops at the first hit, sets
	/// the output to empty and returns false; the other modes replace each hit with a fixed
	/// StringTable mask and continue. Words that pass keep their original case and punctuation.
	/// Every path except the Enforce rejection returns true.
	/// </summary>
	internal static bool FilterProfanity(string text, AppState.FilterMode mode, out string filtered)
	{
		if (mode != AppState.FilterMode.Whitelist)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			// Splitting on one space keeps empty entries for repeated spaces, and the rejoin below
			// puts a space between every pair, so two spaces in the input stay two spaces.
			string[] words = text.Split(new char[]
			{
				' '
			});
			int index;
			for (index = 0; index < words.Length; index++)
			{
				// Matching works on the cleaned, lower-cased form, but the output below keeps the
				// original token.
				string word = AppState.StripPunctuation(words[index].ToLowerInvariant());
				if (AppState.blockedWords.Contains(word))
				{
					// Enforce returns before the output is complete, so a partly built string is
					// never exposed.
					if (mode == AppState.FilterMode.Enforce)
					{
						filtered = string.Empty;
						return false;
					}
					stringBuilder.Append(StringTable.ckg(-916700806));
				}
				else
				{
					stringBuilder.Append(words[index]);
				}
				// No space follows the last token, so the output has exactly as many separators as
				// the input.
				if (index != words.Length - 1)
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
	/// Thin wrapper over MessageBox.Show that returns the button the user pressed.
	/// </summary>
	internal static System.Windows.Forms.DialogResult ShowMessage(string text, string caption, System.Windows.Forms.MessageBoxButtons buttons, System.Windows.Forms.MessageBoxIcon icon)
	{
		return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
	}

	/// <summary>
	/// Gives each Red or Blue player two integers from a pool of 25 times the player count. Item1
	/// scales the pool by the opposing team's part of all points and by the player's inverted share
	/// within their own team. Item2 scales it by their own team's part and their plain share of
	/// their team's points. Players on any other side count toward the pool but get no entry, and a
	/// repeated PlayerId makes Dictionary.Add throw.
	/// </summary>
	internal static System.Collections.Generic.Dictionary<byte, System.Tuple<int, int>> ComputeAdjustedScores(System.Collections.Generic.List<AppState.PlayerEntry> players)
	{
		System.Collections.Generic.Dictionary<byte, System.Tuple<int, int>> rewards = new System.Collections.Generic.Dictionary<byte, System.Tuple<int, int>>();
		// An empty list returns an empty dictionary before any totals or divisions are computed.
		if (players.Count == 0)
		{
			return rewards;
		}
		int blueTotal = 0;
		int redTotal = 0;
		System.Collections.Generic.List<int> redScores = new System.Collections.Generic.List<int>();
		System.Collections.Generic.List<int> blueScores = new System.Collections.Generic.List<int>();
		System.Collections.Generic.Dictionary<int, float> redShares = new System.Collections.Generic.Dictionary<int, float>();
		System.Collections.Generic.Dictionary<int, float> blueShares = new System.Collections.Generic.Dictionary<int, float>();
		// Only Blue and Red players contribute to the totals and score lists.
		foreach (AppState.PlayerEntry player in players)
		{
			if (player.Team == TeamSide.XYZ_Blue)
			{
				blueTotal += player.Score;
				blueScores.Add(player.Score);
			}
			else if (player.Team == TeamSide.XYZ_Red)
			{
				redTotal += player.Score;
				redScores.Add(player.Score);
			}
		}
		// Ascending order puts equal scores next to each other, which the running average below
		// relies on.
		redScores.Sort();
		blueScores.Sort();
		// Walks the scores upward while taking shares from the top down. With Red scores 10, 30
		// and 60 totalling 100, score 10 gets 0.6, score 30 gets 0.3 and score 60 gets 0.1, so the
		// lowest scorer receives the largest share.
		int duplicates = 1;
		int redIndex = 0;
		while (redIndex < redScores.Count)
		{
			float share = (float)redScores[redScores.Count - 1 - redIndex];
			// With a zero team total the share stays the raw score instead of being divided by
			// zero.
			if (redTotal != 0)
			{
				share /= (float)redTotal;
			}
			// For a repeated score the stored mean is turned back into a sum with the run length,
			// the new share is added, and the sum is divided by the new length. Scores 20, 20 and
			// 60 totalling 100 leave 20 mapped to (0.6 + 0.2) / 2 = 0.4 and 60 to 0.2.
			if (!redShares.ContainsKey(redScores[redIndex]))
			{
				duplicates = 1;
				redShares.Add(redScores[redIndex], share);
			}
			else
			{
				int key = redScores[redIndex];
				redShares[key] = redShares[key] * (float)duplicates;
				duplicates++;
				redShares[key] = redShares[key] + share;
				redShares[key] = redShares[key] / (float)duplicates;
			}
			redIndex++;
		}
		// Blue shares are built the same way, with the run counter reset first.
		duplicates = 1;
		int blueIndex = 0;
		while (blueIndex < blueScores.Count)
		{
			float share = (float)blueScores[blueScores.Count - 1 - blueIndex];
			if (blueTotal != 0)
			{
				share /= (float)blueTotal;
			}
			if (!blueShares.ContainsKey(blueScores[blueIndex]))
			{
				duplicates = 1;
				blueShares.Add(blueScores[blueIndex], share);
			}
			else
			{
				int key = blueScores[blueIndex];
				blueShares[key] = blueShares[key] * (float)duplicates;
				duplicates++;
				blueShares[key] = blueShares[key] + share;
				blueShares[key] = blueShares[key] / (float)duplicates;
			}
			blueIndex++;
		}
		// Worked case: 4 players, Red on 10, 30 and 60 and one Blue player on 300, so the pool is
		// 100. Red 10 gets Item1 = 100 × 300/400 × 0.6 = 45 and Item2 = 100 × 100/400 × 10/100 =
		// 2.5, truncated to 2. If both team totals are zero, both items are 0.
		foreach (AppState.PlayerEntry player in players)
		{
			if (player.Team == TeamSide.XYZ_Red)
			{
				rewards.Add(player.PlayerId, System.Tuple.Create<int, int>((int)((float)(players.Count * 25) * ((redTotal + blueTotal == 0) ? 0f : (float)blueTotal / (float)(redTotal + blueTotal)) * redShares[player.Score]), (int)((float)(players.Count * 25) * ((redTotal + blueTotal == 0) ? 0f : (float)redTotal / (float)(redTotal + blueTotal)) * ((redTotal == 0) ? 0f : (float)player.Score / (float)redTotal))));
			}
			else if (player.Team == TeamSide.XYZ_Blue)
			{
				// Mirror of the Red case with the roles of the two teams swapped.
				rewards.Add(player.PlayerId, System.Tuple.Create<int, int>((int)((float)(players.Count * 25) * ((redTotal + blueTotal == 0) ? 0f : (float)redTotal / (float)(redTotal + blueTotal)) * blueShares[player.Score]), (int)((float)(players.Count * 25) * ((redTotal + blueTotal == 0) ? 0f : (float)blueTotal / (float)(redTotal + blueTotal)) * ((blueTotal == 0) ? 0f : (float)player.Score / (float)blueTotal))));
			}
		}
		return rewards;
	}

	/// <summary>
	/// Each ranking entry holds a rank in Item2 and a point total in Item1.Score, and the result
	/// list lines up with the input positions. Each player gets 25 × count × (rank weight − 3 ×
	/// (top share − bottom share)). The rank weight comes from WeightCurves, and the shares compare
	/// the player's slot in score order with the mirrored slot. Equal ranks must sit next to each
	/// other in the input, since only consecutive runs are averaged.
	/// </summary>
	internal static System.Collections.Generic.List<int> ComputeAdjustedScores(System.Collections.Generic.List<System.Tuple<AppState.PlayerEntry, int>> ranking)
	{
		System.Collections.Generic.List<int> results = new System.Collections.Generic.List<int>();
		for (int index = 0; index < ranking.Count; index++)
		{
			results.Add(0);
		}
		// Counts below 2 or above 16 have no curve and leave every result at 0.
		if (!AppState.WeightCurves.ContainsKey(ranking.Count))
		{
			return results;
		}
		int totalScore = 0;
		System.Collections.Generic.List<float> topShares = new System.Collections.Generic.List<float>();
		System.Collections.Generic.List<float> bottomShares = new System.Collections.Generic.List<float>();
		System.Collections.Generic.List<System.Tuple<int, int>> ordered = new System.Collections.Generic.List<System.Tuple<int, int>>();
		for (int index = 0; index < ranking.Count; index++)
		{
			totalScore += ranking[index].Item1.Score;
			ordered.Add(System.Tuple.Create<int, int>(index, ranking[index].Item1.Score));
		}
		// After sorting, each tuple still carries its original input index in Item1, which maps
		// the results back at the end.
		ordered.Sort(new AppState.DescendingScoreComparer());
		// topShares[i] is the i-th highest score over the total and bottomShares[i] is the i-th
		// lowest, so their difference is positive in the upper half and negative in the lower
		// half; with a zero total both are 0.
		for (int index = 0; index < ranking.Count; index++)
		{
			topShares.Add((totalScore == 0) ? 0f : (float)ordered[index].Item2 / (float)totalScore);
			bottomShares.Add((totalScore == 0) ? 0f : (float)ordered[ranking.Count - index - 1].Item2 / (float)totalScore);
		}
		// Runs of equal scores get the mean of their top and bottom shares, so tied players end up
		// with identical penalties whatever order the sort left them in. A run closes when a new
		// score appears; the check after the loop closes the final run.
		int previousScore = -1;
		int runLength = 0;
		float topSum = 0f;
		float bottomSum = 0f;
		for (int position = 0; position < ordered.Count; position++)
		{
			if (ordered[position].Item2 == previousScore)
			{
				runLength++;
			}
			else
			{
				if (runLength > 1)
				{
					topSum = 0f;
					bottomSum = 0f;
					for (int tie = position - runLength; tie < position; tie++)
					{
						topSum += topShares[tie];
						bottomSum += bottomShares[tie];
					}
					topSum /= (float)runLength;
					bottomSum /= (float)runLength;
					for (int tie = position - runLength; tie < position; tie++)
					{
						topShares[tie] = topSum;
						bottomShares[tie] = bottomSum;
					}
				}
				previousScore = ordered[position].Item2;
				runLength = 1;
			}
		}
		// Closes a tie run that reaches the end of the list, which the loop above never reaches.
		if (runLength > 1)
		{
			topSum = 0f;
			bottomSum = 0f;
			for (int tie = ordered.Count - runLength; tie < ordered.Count; tie++)
			{
				topSum += topShares[tie];
				bottomSum += bottomShares[tie];
			}
			topSum /= (float)runLength;
			bottomSum /= (float)runLength;
			for (int tie = ordered.Count - runLength; tie < ordered.Count; tie++)
			{
				topShares[tie] = topSum;
				bottomShares[tie] = bottomSum;
			}
		}
		// Builds one weight per ranking position in input order. Consecutive equal ranks share the
		// mean of their curve entries, so two players tied for first of 2 each get (1 + −1) / 2 =
		// 0. On the first position rankRun is still 0, so the inner loops add nothing, and the
		// float division by zero yields a value that is never used.
		System.Collections.Generic.List<float> weights = new System.Collections.Generic.List<float>();
		int previousRank = -1;
		int rankRun = 0;
		for (int position = 0; position < ranking.Count; position++)
		{
			if (ranking[position].Item2 == previousRank)
			{
				rankRun++;
			}
			else
			{
				float weightSum = 0f;
				for (int tie = position - rankRun; tie < position; tie++)
				{
					weightSum += AppState.WeightCurves[ranking.Count][tie];
				}
				weightSum /= (float)rankRun;
				for (int tie = position - rankRun; tie < position; tie++)
				{
					weights.Add(weightSum);
				}
				previousRank = ranking[position].Item2;
				rankRun = 1;
			}
		}
		// Closes the last rank run, which the loop above leaves open.
		float tailWeight = 0f;
		for (int tie = ranking.Count - rankRun; tie < ranking.Count; tie++)
		{
			tailWeight += AppState.WeightCurves[ranking.Count][tie];
		}
		tailWeight /= (float)rankRun;
		for (int tie = ranking.Count - rankRun; tie < ranking.Count; tie++)
		{
			weights.Add(tailWeight);
		}
		// Worked case: 2 players ranked 1 and 2 with 30 and 10 points. Top shares are 0.75 and
		// 0.25, bottom shares 0.25 and 0.75, and the weights are 1 and −1. The first player gets
		// (int)(50 × (1 − 3 × 0.5)) = −25 and the second (int)(50 × (−1 + 1.5)) = 25.
		for (int position = 0; position < ordered.Count; position++)
		{
			// Weights are looked up by the original input index while the shares use the sorted
			// position, which is why both come from ordered[position].
			float penalty = 3f * (topShares[position] - bottomShares[position]);
			results[ordered[position].Item1] = (int)((float)(25 * ranking.Count) * (weights[ordered[position].Item1] - penalty));
		}
		return results;
	}

	/// <summary>
	/// Wraps the angle with MathHelper.WrapAngle, shifts it by pi so it starts at 0, and scales a
	/// full turn to 256 steps of about 0.0245 rad each. An angle of 0 becomes 128 and −pi/2 becomes
	/// 64. The cast truncates, so every angle rounds down to a step.
	/// </summary>
	internal static byte EncodeAngle(float angle)
	{
		return (byte)((Microsoft.Xna.Framework.MathHelper.WrapAngle(angle) + 3.141592653589793) * 256.0 / 6.2831854820251465);
	}

	/// <summary>
	/// Inverse of EncodeAngle apart from the truncation: 128 gives 0 and 0 gives −pi, so decoded
	/// angles lie in [−pi, pi).
	/// </summary>
	internal static float DecodeAngle(byte value)
	{
		return (float)((float)value * 6.28318548f / 256f - 3.141592653589793);
	}

	/// <summary>
	/// Maps a fraction to a height. The fraction is scaled by 600 and capped at 600, and for chunk
	/// heights 128 and 255 a cubic in the scaled value is used. Each cubic is 0 at 0 and equals the
	/// height at 600: about 68 + 0 + 60 = 128, and −150 + 345 + 60 = 255. Any other height falls
	/// back to value × height without the cap. Negative input is not clamped.
	/// </summary>
	internal static float ComputeCurveValue(float value)
	{
		float clamped = System.Math.Min(value * 600f, 600f);
		if (Chunk.Size.Y == 128)
		{
			return (float)(3.1481458333237e-07 * (double)clamped * (double)clamped * (double)clamped + 1.38889467595e-10 * (double)clamped * (double)clamped + 0.1 * (double)clamped);
		}
		if (Chunk.Size.Y == 255)
		{
			return (float)(-6.9444444444e-07 * (double)clamped * (double)clamped * (double)clamped + 0.00095833333333 * (double)clamped * (double)clamped + 0.1 * (double)clamped);
		}
		return value * (float)Chunk.Size.Y;
	}

	/// <summary>
	/// True only for the ten kinds listed.
	/// </summary>
	internal static bool IsEnemyKind(WeaponKind kind)
	{
		return kind == WeaponKind.XYZ_AerialEnemy || kind == WeaponKind.XYZ_EnemyRifle || kind == WeaponKind.XYZ_EnemyBazooka || kind == WeaponKind.XYZ_EnemySniper || kind == WeaponKind.XYZ_GroundAIExplode || kind == WeaponKind.XYZ_BossAIExplode || kind == WeaponKind.XYZ_BossGroundSpawner || kind == WeaponKind.XYZ_ArrowTrap || kind == WeaponKind.XYZ_Meteor || kind == WeaponKind.XYZ_SuperMeteor;
	}

	/// <summary>
	/// Negates a list that holds every kind in IsEnemyKind plus XYZ_ItemExplode, so it equals
	/// !IsEnemyKind(kind) &amp;&amp; kind != XYZ_ItemExplode; any kind in neither list counts as a
	/// hazard.
	/// </summary>
	internal static bool IsHazardKind(WeaponKind kind)
	{
		return !(kind == WeaponKind.XYZ_AerialEnemy || kind == WeaponKind.XYZ_ArrowTrap || kind == WeaponKind.XYZ_BossAIExplode || kind == WeaponKind.XYZ_BossGroundSpawner || kind == WeaponKind.XYZ_EnemyBazooka || kind == WeaponKind.XYZ_EnemyRifle || kind == WeaponKind.XYZ_EnemySniper || kind == WeaponKind.XYZ_GroundAIExplode || kind == WeaponKind.XYZ_ItemExplode || kind == WeaponKind.XYZ_Meteor || kind == WeaponKind.XYZ_SuperMeteor);
	}

	/// <summary>
	/// True only for the six kinds listed.
	/// </summary>
	internal static bool IsToolKind(WeaponKind kind)
	{
		return kind == WeaponKind.XYZ_PickAxe || kind == WeaponKind.XYZ_Drill || kind == WeaponKind.XYZ_Sword || kind == WeaponKind.XYZ_Hammer || kind == WeaponKind.XYZ_BeamSaber || kind == WeaponKind.XYZ_Hatchet;
	}

	/// <summary>
	/// Builds both tables into local dictionaries and assigns the static fields at the end, so no
	/// reader ever sees a half-filled table through the fields, and a second call swaps in fresh
	/// copies. Dictionary.Add throws on a repeated key, so each enum value may appear only once per
	/// table.
	/// </summary>
	internal static void LoadDefinitions()
	{
		System.Collections.Generic.Dictionary<GameContext, LocalizedText> dictionary = new System.Collections.Generic.Dictionary<GameContext, LocalizedText>();
		// Every WeaponKind named by an item here also has an entry in EntityDefinitions below; the
		// last argument is true only for the frag grenade, sticky grenade and smoke bomb.
		dictionary.Add(GameContext.XYZ_Medkit, new LocalizedText(GameContext.XYZ_Medkit, StringTable.ckg(-916700799), ItemTier.XYZ_Main, WeaponKind.XYZ_Medkit, false));
		dictionary.Add(GameContext.XYZ_FragGrenade, new LocalizedText(GameContext.XYZ_FragGrenade, StringTable.ckg(-916700782), ItemTier.XYZ_Main, WeaponKind.XYZ_FragGrenade, true));
		dictionary.Add(GameContext.XYZ_C4, new LocalizedText(GameContext.XYZ_C4, StringTable.ckg(-916700768), ItemTier.XYZ_Main, WeaponKind.C4, false));
		dictionary.Add(GameContext.XYZ_BouncingBetty, new LocalizedText(GameContext.XYZ_BouncingBetty, StringTable.ckg(-916700759), ItemTier.XYZ_Main, WeaponKind.XYZ_BouncingBetty, false));
		dictionary.Add(GameContext.XYZ_StickyGrenade, new LocalizedText(GameContext.XYZ_StickyGrenade, StringTable.ckg(-916700739), ItemTier.XYZ_Main, WeaponKind.XYZ_StickyGrenade, true));
		dictionary.Add(GameContext.XYZ_GunkGrenade, new LocalizedText(GameContext.XYZ_GunkGrenade, StringTable.ckg(-916700719), ItemTier.XYZ_Secondary, WeaponKind.XYZ_GunkGrenade, false));
		dictionary.Add(GameContext.XYZ_SmokeBomb, new LocalizedText(GameContext.XYZ_SmokeBomb, StringTable.ckg(-916700697), ItemTier.XYZ_Secondary, WeaponKind.XYZ_SmokeBomb, true));
		dictionary.Add(GameContext.XYZ_GlueGrenade, new LocalizedText(GameContext.XYZ_GlueGrenade, StringTable.ckg(-916700681), ItemTier.XYZ_Secondary, WeaponKind.XYZ_GlueGrenade, false));
		AppState.ItemDefinitions = dictionary;
		System.Collections.Generic.Dictionary<WeaponKind, MapInfo> dictionary2 = new System.Collections.Generic.Dictionary<WeaponKind, MapInfo>();
		// Kinds given string.Empty as their name, such as the enemy, boss and turret kinds and
		// XYZ_PickAxe, get no display text from this table.
		dictionary2.Add(WeaponKind.XYZ_AssaultRifle, new MapInfo(WeaponKind.XYZ_AssaultRifle, StringTable.ckg(-916701179), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 5, 5, 80, 25, 20, 12, 10f, 2f), new RuleSet(900, 0.01f, 80f, 25, 1f, 15, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(32, 7, true, true), new RoundRules(false, 100, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_SubmachineGun, new MapInfo(WeaponKind.XYZ_SubmachineGun, StringTable.ckg(-916701160), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Pistol, new MatchSettings(true, 5, 5, 120, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 20, 1f, 10, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(54, 7, true, true), new RoundRules(false, 66, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Shotgun, new MapInfo(WeaponKind.XYZ_Shotgun, StringTable.ckg(-916701140), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 5, 5, 200, 80, 160, 40, 500f, 1f), new RuleSet(100, 0.5f, 50f, 250, 1f, 100, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(6, 7, false, true), new RoundRules(false, 1000, 8, 0, false, true), false));
		dictionary2.Add(WeaponKind.XYZ_LightMachineGun, new MapInfo(WeaponKind.XYZ_LightMachineGun, StringTable.ckg(-916701122), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 7, 5, 160, 40, 40, 25, 20f, 1.5f), new RuleSet(900, 0.05f, 60f, 27, 1.5f, 23, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.OrangeRed, false, false, null), new SpawnSlot(42, 6, true, true), new RoundRules(false, 71, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_SniperRifle, new MapInfo(WeaponKind.XYZ_SniperRifle, StringTable.ckg(-916701104), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 8, 6, 450, 200, 60, 1, 100f, 10f), new RuleSet(900, 0.01f, 200f, 75, 5f, 75, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.WhiteSmoke, false, false, null), new SpawnSlot(1, 12, false, true), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BlockBuster, new MapInfo(WeaponKind.XYZ_BlockBuster, StringTable.ckg(-916701082), ItemCategory.XYZ_Tool, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 160, 40, 160, 40, 0f, 1f), new RuleSet(1000, 0.2f, 60f, 150, 15f, 300, true, true, 0f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, false, true, null), new SpawnSlot(4, 7, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Pistol, new MapInfo(WeaponKind.XYZ_Pistol, StringTable.ckg(-916701068), ItemCategory.XYZ_Tool, AttackMode.XYZ_Pistol, new MatchSettings(true, 8, 8, 250, 30, 60, 15, 100f, 1.1f), new RuleSet(1000, 0.03f, 60f, 20, 1f, 20, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.OrangeRed, false, false, null), new SpawnSlot(9, 5, false, true), new RoundRules(false, 0, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_HookShot, new MapInfo(WeaponKind.XYZ_HookShot, StringTable.ckg(-916701055), ItemCategory.XYZ_Tool, AttackMode.XYZ_Pistol, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(80, 0.5f, 40f, 0, 0f, 0, false, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, false), new RoundRules(true, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Drill, new MapInfo(WeaponKind.XYZ_Drill, StringTable.ckg(-916701040), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 50, 10f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BeamSaber, new MapInfo(WeaponKind.XYZ_BeamSaber, StringTable.ckg(-916701022), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 25, 10f, 25, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 200, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Sword, new MapInfo(WeaponKind.XYZ_Sword, StringTable.ckg(-916701010), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 200, 10f, 25, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Hammer, new MapInfo(WeaponKind.XYZ_Hammer, StringTable.ckg(-916700998), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 50, 10f, 25, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Medkit, new MapInfo(WeaponKind.XYZ_Medkit, StringTable.ckg(-916700799), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 0f), new RuleSet(1000, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Fuchsia, false, false, null), new SpawnSlot(1, 0, false, false), new RoundRules(false, 1000, 0, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_FragGrenade, new MapInfo(WeaponKind.XYZ_FragGrenade, StringTable.ckg(-916700985), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 800, 10f, 150, false, true, 2.5f, 3, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 300, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_StickyGrenade, new MapInfo(WeaponKind.XYZ_StickyGrenade, StringTable.ckg(-916700739), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 400, 10f, 150, false, true, 2.5f, 2, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 300, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BouncingBetty, new MapInfo(WeaponKind.XYZ_BouncingBetty, StringTable.ckg(-916700759), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 400, 10f, 150, true, true, float.MaxValue, 2, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.SaddleBrown, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 300, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.C4, new MapInfo(WeaponKind.C4, StringTable.ckg(-916700768), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 1f, 10f, 700, 30f, 400, false, true, float.MaxValue, 4, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.HotPink, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_GunkGrenade, new MapInfo(WeaponKind.XYZ_GunkGrenade, StringTable.ckg(-916700719), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 0, 0f, 0, true, true, float.MaxValue, 5, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.FloralWhite, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_SmokeBomb, new MapInfo(WeaponKind.XYZ_SmokeBomb, StringTable.ckg(-916700697), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 0, 0f, 0, false, true, 2.5f, 5, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Honeydew, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_GlueGrenade, new MapInfo(WeaponKind.XYZ_GlueGrenade, StringTable.ckg(-916700681), ItemCategory.XYZ_Melee, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(1000, 0.4f, 20f, 0, 0f, 0, true, true, float.MaxValue, 5, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Peru, false, false, null), new SpawnSlot(5, 0, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_EnemySniper, new MapInfo(WeaponKind.XYZ_EnemySniper, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 40, 2f, 30, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 80, 1, 0, false, false), false));
		// The final true appears only here and on XYZ_HeavyGattlinggun and XYZ_RapidGattlinggun;
		// every other entry passes false.
		dictionary2.Add(WeaponKind.XYZ_APGattlinggun, new MapInfo(WeaponKind.XYZ_APGattlinggun, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 50, 3f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 80, 1, 0, false, false), true));
		dictionary2.Add(WeaponKind.XYZ_EnemyBazooka, new MapInfo(WeaponKind.XYZ_EnemyBazooka, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 160, 40, 80, 20, 0f, 1f), new RuleSet(1000, 0.2f, 60f, 150, 15f, 300, true, true, 0f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, true, true, null), new SpawnSlot(4, 7, false, false), new RoundRules(false, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_PickAxe, new MapInfo(WeaponKind.XYZ_PickAxe, string.Empty, ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 100, 10f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_CopperDrill, new MapInfo(WeaponKind.XYZ_CopperDrill, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 1000f, 1f), new RuleSet(900, 1.5f, 70f, 250, 100000f, 1000, true, true, float.MaxValue, 4, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.DimGray, true, false, null), new SpawnSlot(40, 5, false, false), new RoundRules(true, int.MaxValue, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_TankMissileSpot, new MapInfo(WeaponKind.XYZ_TankMissileSpot, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.75f, 70f, 1000, 1000f, 1000, true, false, float.MaxValue, 1, false, 50), new TeamStyle(Microsoft.Xna.Framework.Color.Black, true, false, null), new SpawnSlot(40, 0, false, false), new RoundRules(true, int.MaxValue, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_RemoteMissileSpot, new MapInfo(WeaponKind.XYZ_RemoteMissileSpot, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.4f, 50f, 250, 1000f, 100000, true, true, 10f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.HotPink, false, false, null), new SpawnSlot(1, 1, false, false), new RoundRules(false, 2500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BossAIExplode, new MapInfo(WeaponKind.XYZ_BossAIExplode, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 50, 10f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 80, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BossGroundSpawner, new MapInfo(WeaponKind.XYZ_BossGroundSpawner, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.2f, 70f, 150, 15f, 300, true, true, float.MaxValue, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.PapayaWhip, false, true, null), new SpawnSlot(1000, 0, true, false), new RoundRules(true, 150, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_MissileLauncher, new MapInfo(WeaponKind.XYZ_MissileLauncher, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 2.5f, 100f, 100000, 100000f, 100000, true, true, float.MaxValue, 5, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, false, false, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 3000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_AerialEnemy, new MapInfo(WeaponKind.XYZ_AerialEnemy, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 7, 2, 200, 200, 200, 200, 80f, 1f), new RuleSet(1000, 0.2f, 50f, 10, 1f, 30, true, false, float.MaxValue, 1, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, false, false, null), new SpawnSlot(1000, 0, true, true), new RoundRules(true, 400, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_EnemyRifle, new MapInfo(WeaponKind.XYZ_EnemyRifle, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(true, 5, 2, 120, 120, 50, 12, 50f, 2f), new RuleSet(900, 0.01f, 80f, 10, 1f, 25, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(32, 6, true, true), new RoundRules(true, 400, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_GroundAIExplode, new MapInfo(WeaponKind.XYZ_GroundAIExplode, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 160, 160, 160, 40, 0f, 1f), new RuleSet(1000, 0.2f, 40f, 150, 15f, 200, true, true, 0f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, false, true, null), new SpawnSlot(4, 6, false, false), new RoundRules(true, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_TurretShotgun, new MapInfo(WeaponKind.XYZ_TurretShotgun, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(true, 8, 4, 50, 50, 50, 50, 100f, 10f), new RuleSet(1000, 0.01f, 200f, 40, 5f, 75, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.WhiteSmoke, false, false, null), new SpawnSlot(1, 11, false, true), new RoundRules(true, 2000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_TurretDigger, new MapInfo(WeaponKind.XYZ_TurretDigger, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 160, 160, 160, 40, 0f, 1f), new RuleSet(1000, 0.2f, 40f, 150, 15f, 150, true, true, 0f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Gray, false, false, null), new SpawnSlot(4, 5, false, false), new RoundRules(true, 1000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_SuperMeteor, new MapInfo(WeaponKind.XYZ_SuperMeteor, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 2.5f, 100f, 100000, 100000f, 1000000, true, true, float.MaxValue, 5, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, true, true, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 3000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Meteor, new MapInfo(WeaponKind.XYZ_Meteor, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.2f, 70f, 150, 15f, 0, true, true, float.MaxValue, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.PapayaWhip, true, true, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 150, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_NapalmSpray, new MapInfo(WeaponKind.XYZ_NapalmSpray, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.2f, 70f, 150, 15f, 0, true, true, 0f, 2, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.PapayaWhip, true, true, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 150, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_HeavyGattlinggun, new MapInfo(WeaponKind.XYZ_HeavyGattlinggun, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 35, 3f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 100, 1, 0, false, false), true));
		dictionary2.Add(WeaponKind.XYZ_RapidGattlinggun, new MapInfo(WeaponKind.XYZ_RapidGattlinggun, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 20, 3f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 150, 1, 0, false, false), true));
		dictionary2.Add(WeaponKind.XYZ_PlasmaCannon, new MapInfo(WeaponKind.XYZ_PlasmaCannon, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1.25f), new RuleSet(900, 0.3f, 240f, 300, 40f, 750, true, true, 0f, 3, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Lavender, true, true, null), new SpawnSlot(1, 5, false, false), new RoundRules(true, 2000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_ArrowTrap, new MapInfo(WeaponKind.XYZ_ArrowTrap, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 20, 1f, 20, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 80, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Revolver, new MapInfo(WeaponKind.XYZ_Revolver, StringTable.ckg(-916700975), ItemCategory.XYZ_Tool, AttackMode.XYZ_Pistol, new MatchSettings(true, 4, 4, 250, 30, 60, 15, 100f, 1f), new RuleSet(1000, 0.03f, 60f, 40, 1f, 20, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, false, false, null), new SpawnSlot(6, 6, false, true), new RoundRules(false, 0, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_AK1337, new MapInfo(WeaponKind.XYZ_AK1337, StringTable.ckg(-916700960), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 7, 4, 80, 45, 50, 30, 10f, 2f), new RuleSet(900, 0.01f, 80f, 37, 1f, 25, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(25, 7, true, true), new RoundRules(false, 150, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_RCP9000, new MapInfo(WeaponKind.XYZ_RCP9000, StringTable.ckg(-916700947), ItemCategory.XYZ_Pistol, AttackMode.XYZ_Rifle, new MatchSettings(true, 2, 5, 120, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 9, 1f, 5, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(90, 5, true, true), new RoundRules(false, 20, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Hatchet, new MapInfo(WeaponKind.XYZ_Hatchet, StringTable.ckg(-916700929), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 200, 10f, 200, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		// XYZ_EmptySlotB and XYZ_EmptySlotA hold zeros in almost every field.
		dictionary2.Add(WeaponKind.XYZ_EmptySlotB, new MapInfo(WeaponKind.XYZ_EmptySlotB, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(0, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, false), new RoundRules(false, 0, 0, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_EmptySlotA, new MapInfo(WeaponKind.XYZ_EmptySlotA, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(0, 0f, 0f, 0, 0f, 0, false, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, false), new RoundRules(false, 0, 0, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_TurretGattlinggun, new MapInfo(WeaponKind.XYZ_TurretGattlinggun, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Pistol, new MatchSettings(false, 2, 3, 50, 30, 60, 15, 50f, 1.25f), new RuleSet(900, 0.03f, 80f, 40, 2f, 30, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.Orange, false, false, null), new SpawnSlot(40, 5, true, true), new RoundRules(true, 80, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_AmmoSpecial, new MapInfo(WeaponKind.XYZ_AmmoSpecial, StringTable.ckg(-916700401), ItemCategory.XYZ_Ammo, AttackMode.XYZ_PickAxe, new MatchSettings(false, 0, 0, 40, 40, 40, 40, 0f, 1f), new RuleSet(3, 2f, 40f, 50, 10f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, StringTable.ckg(-916700391)), new SpawnSlot(0, 0, false, true), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Launcher, new MapInfo(WeaponKind.XYZ_Launcher, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.5f, 40f, 50, 0f, 50, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.White, false, false, null), new SpawnSlot(0, 0, false, false), new RoundRules(true, 500, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_ItemExplode, new MapInfo(WeaponKind.XYZ_ItemExplode, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Bazooka, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 2.5f, 100f, 100000, 100000f, 100000, true, true, float.MaxValue, 5, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, false, false, null), new SpawnSlot(1000, 0, true, false), new RoundRules(true, 200, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_BossMine, new MapInfo(WeaponKind.XYZ_BossMine, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Grenade, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 0.5f, 40f, 0, 0f, 0, false, true, 20f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.NavajoWhite, true, false, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 20000, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_EnemyBossStickyMines, new MapInfo(WeaponKind.XYZ_EnemyBossStickyMines, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 2f, 40f, 10000, 10000f, 10000, true, true, 0f, 3, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.SaddleBrown, true, true, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 0, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_EnemyBossBoobyMines, new MapInfo(WeaponKind.XYZ_EnemyBossBoobyMines, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(false, 0, 0, 0, 0, 0, 0, 0f, 1f), new RuleSet(900, 4f, 40f, 10000, 10000f, 10000, true, true, 0f, 7, true, 1), new TeamStyle(Microsoft.Xna.Framework.Color.SaddleBrown, true, true, null), new SpawnSlot(1000, 0, false, false), new RoundRules(true, 0, 1, 0, false, false), false));
		dictionary2.Add(WeaponKind.XYZ_Flare, new MapInfo(WeaponKind.XYZ_Flare, string.Empty, ItemCategory.XYZ_MainGun, AttackMode.XYZ_Rifle, new MatchSettings(true, 8, 6, 75, 75, 60, 1, 100f, 10f), new RuleSet(900, 0.01f, 200f, 30, 0f, 75, true, false, 0f, 0, false, 1), new TeamStyle(Microsoft.Xna.Framework.Color.WhiteSmoke, false, false, null), new SpawnSlot(1, 12, false, true), new RoundRules(true, 8000, 1, 0, false, false), false));
		AppState.EntityDefinitions = dictionary2;
	}

	/// <summary>
	/// Slot 0 returns the center exactly as given. Slots 1 to slotCount−1 are spread evenly round a
	/// circle: with slotCount 5 they sit at 0, pi/2, pi and 3pi/2. Each is offset by 80 units along
	/// two axes across the center and then normalized by ApplyOrbitOffset, so those slots return
	/// unit-length directions rather than positions.
	/// </summary>
	internal static Microsoft.Xna.Framework.Vector3 GetRingPosition(int slot, int slotCount, Microsoft.Xna.Framework.Vector3 center)
	{
		if (slot == 0)
		{
			return center;
		}
		// Dividing by slotCount − 1 rather than slotCount leaves out the center slot, so the last
		// slot does not land on the first.
		float angle = (float)(slot - 1) * 6.28318548f / (float)(slotCount - 1);
		return AppState.ApplyOrbitOffset(center, 80f * (float)System.Math.Sin((double)angle), 80f * (float)System.Math.Cos((double)angle));
	}

	/// <summary>
	/// Tilts a direction by an offset in the plane across it and returns a unit vector. The
	/// reference axis is Up, or Forward when the direction is vertical, because a cross product
	/// with a parallel axis would be zero and could not be normalized. The side axis and a second
	/// axis at right angles to both span the plane for the two offsets.
	/// </summary>
	internal static Microsoft.Xna.Framework.Vector3 ApplyOrbitOffset(Microsoft.Xna.Framework.Vector3 direction, float offsetX, float offsetY)
	{
		Microsoft.Xna.Framework.Vector3 reference = (direction.X == 0f && direction.Z == 0f) ? Microsoft.Xna.Framework.Vector3.Forward : Microsoft.Xna.Framework.Vector3.Up;
		Microsoft.Xna.Framework.Vector3 side = Microsoft.Xna.Framework.Vector3.Cross(reference, direction);
		side.Normalize();
		Microsoft.Xna.Framework.Vector3 upward = Microsoft.Xna.Framework.Vector3.Cross(side, Microsoft.Xna.Framework.Vector3.Normalize(direction));
		// The direction is weighted by 1200 against offsets of 80, so a unit direction is tilted
		// by about atan(80/1200), roughly 3.8 degrees; longer input directions are tilted less.
		Microsoft.Xna.Framework.Vector3 result = 1200f * direction + offsetX * side + offsetY * upward;
		result.Normalize();
		return result;
	}
}
