/*
 * Builds static label arrays from string lookups, one array per category. Each Init method creates
 * a new array and assigns it only after every lookup has returned, so a field stays null until its
 * Init has run and keeps its previous array if a lookup throws. Entries are taken in the order
 * written, so a call's position in the initializer is its index in the array. The values are
 * copied when Init runs, and later changes in what the lookups return show up only after Init is
 * called again.
 */
namespace WeldaVo.Guncraft
{
    using WeldaVo.Guncraft.model;

    internal sealed class StringTables
    {
        /// <summary>
        /// Each Init replaces its field with a new array, so code that kept a reference to an
        /// earlier array still sees the old values.
        /// </summary>
        internal static string[] ModeLabels;
        internal static string[] MapLabels;
        internal static string[] BlockLabels;
        internal static string[] SkinLabels;
        internal static string[] MenuLabels;
        internal static string[] HudLabels;

        /// <summary>
        /// Five entries, each taken from a DenyMessages method.
        /// </summary>
        internal static void InitModeLabels()
        {
            ModeLabels = new string[] { DenyMessages.Message1027(), DenyMessages.Message894(), DenyMessages.Message067(), DenyMessages.Message890(), DenyMessages.Message601() };
        }

        /// <summary>
        /// Eight entries, each taken from a DenyMessages method.
        /// </summary>
        internal static void InitMapLabels()
        {
            MapLabels = new string[]
            {
                DenyMessages.Message845(), DenyMessages.Message426(), DenyMessages.Message1077(), DenyMessages.Message1029(),
                DenyMessages.Message338(), DenyMessages.Message433(), DenyMessages.Message598(), DenyMessages.Message1167()
            };
        }

        /// <summary>
        /// The largest table: 211 entries from DenyMessages methods followed by 43 from
        /// StringTable.ckg, 254 in all. The DenyMessages calls are not in numeric order, so an
        /// entry's index cannot be read from its method name. Inserting or removing a call shifts
        /// every later index by one.
        /// </summary>
        internal static void InitBlockLabels()
        {
            // Indexes 0 to 210 come from DenyMessages and indexes 211 to 253 from StringTable.ckg,
            // in the order listed.
            BlockLabels = new string[]
            {
                DenyMessages.Message176(), DenyMessages.Message119(), DenyMessages.Message138(), DenyMessages.Message163(), DenyMessages.Message164(), DenyMessages.Message218(), DenyMessages.Message219(), DenyMessages.Message263(), DenyMessages.Message282(), DenyMessages.Message227(),
                DenyMessages.Message211(), DenyMessages.Message169(), DenyMessages.Message193(), DenyMessages.Message174(), DenyMessages.Message172(), DenyMessages.Message139(), DenyMessages.Message233(), DenyMessages.Message091(), DenyMessages.Message283(), DenyMessages.Message162(),
                DenyMessages.Message106(), DenyMessages.Message207(), DenyMessages.Message199(), DenyMessages.Message080(), DenyMessages.Message160(), DenyMessages.Message113(), DenyMessages.Message082(), DenyMessages.Message171(), DenyMessages.Message101(), DenyMessages.Message078(),
                DenyMessages.Message114(), DenyMessages.Message167(), DenyMessages.Message165(), DenyMessages.Message178(), DenyMessages.Message179(), DenyMessages.Message187(), DenyMessages.Message188(), DenyMessages.Message183(), DenyMessages.Message185(), DenyMessages.Message186(),
                DenyMessages.Message177(), DenyMessages.Message184(), DenyMessages.Message180(), DenyMessages.Message181(), DenyMessages.Message182(), DenyMessages.Message189(), DenyMessages.Message191(), DenyMessages.Message190(), DenyMessages.Message123(), DenyMessages.Message124(),
                DenyMessages.Message132(), DenyMessages.Message133(), DenyMessages.Message128(), DenyMessages.Message130(), DenyMessages.Message131(), DenyMessages.Message122(), DenyMessages.Message129(), DenyMessages.Message125(), DenyMessages.Message126(), DenyMessages.Message127(),
                DenyMessages.Message134(), DenyMessages.Message136(), DenyMessages.Message135(), DenyMessages.Message074(), DenyMessages.Message223(), DenyMessages.Message143(), DenyMessages.Message146(), DenyMessages.Message216(), DenyMessages.Message231(), DenyMessages.Message166(),
                DenyMessages.Message234(), DenyMessages.Message088(), DenyMessages.Message170(), DenyMessages.Message118(), DenyMessages.Message076(), DenyMessages.Message075(), DenyMessages.Message212(), DenyMessages.Message145(), DenyMessages.Message225(), DenyMessages.Message224(),
                DenyMessages.Message105(), DenyMessages.Message161(), DenyMessages.Message121(), DenyMessages.Message284(), DenyMessages.Message201(), DenyMessages.Message142(), DenyMessages.Message202(), DenyMessages.Message203(), DenyMessages.Message259(), DenyMessages.Message092(),
                DenyMessages.Message090(), DenyMessages.Message095(), DenyMessages.Message089(), DenyMessages.Message110(), DenyMessages.Message096(), DenyMessages.Message097(), DenyMessages.Message098(), DenyMessages.Message099(), DenyMessages.Message204(), DenyMessages.Message093(),
                DenyMessages.Message094(), DenyMessages.Message108(), DenyMessages.Message107(), DenyMessages.Message109(), DenyMessages.Message112(), DenyMessages.Message111(), DenyMessages.Message198(), DenyMessages.Message208(), DenyMessages.Message144(), DenyMessages.Message200(),
                DenyMessages.Message081(), DenyMessages.Message213(), DenyMessages.Message085(), DenyMessages.Message195(), DenyMessages.Message197(), DenyMessages.Message232(), DenyMessages.Message120(), DenyMessages.Message192(), DenyMessages.Message217(), DenyMessages.Message077(),
                DenyMessages.Message079(), DenyMessages.Message281(), DenyMessages.Message221(), DenyMessages.Message220(), DenyMessages.Message222(), DenyMessages.Message151(), DenyMessages.Message152(), DenyMessages.Message147(), DenyMessages.Message150(), DenyMessages.Message158(),
                DenyMessages.Message157(), DenyMessages.Message154(), DenyMessages.Message153(), DenyMessages.Message155(), DenyMessages.Message156(), DenyMessages.Message149(), DenyMessages.Message148(), DenyMessages.Message228(), DenyMessages.Message104(), DenyMessages.Message226(),
                DenyMessages.Message115(), DenyMessages.Message141(), DenyMessages.Message209(), DenyMessages.Message083(), DenyMessages.Message116(), DenyMessages.Message210(), DenyMessages.Message084(), DenyMessages.Message137(), DenyMessages.Message253(), DenyMessages.Message254(),
                DenyMessages.Message249(), DenyMessages.Message252(), DenyMessages.Message248(), DenyMessages.Message256(), DenyMessages.Message250(), DenyMessages.Message247(), DenyMessages.Message240(), DenyMessages.Message237(), DenyMessages.Message258(), DenyMessages.Message235(),
                DenyMessages.Message117(), DenyMessages.Message257(), DenyMessages.Message255(), DenyMessages.Message251(), DenyMessages.Message241(), DenyMessages.Message246(), DenyMessages.Message242(), DenyMessages.Message243(), DenyMessages.Message244(), DenyMessages.Message245(),
                DenyMessages.Message173(), DenyMessages.Message194(), DenyMessages.Message140(), DenyMessages.Message196(), DenyMessages.Message215(), DenyMessages.Message087(), DenyMessages.Message214(), DenyMessages.Message086(), DenyMessages.Message230(), DenyMessages.Message229(),
                DenyMessages.Message159(), DenyMessages.Message175(), DenyMessages.Message103(), DenyMessages.Message205(), DenyMessages.Message206(), DenyMessages.Message102(), DenyMessages.Message260(), DenyMessages.Message262(), DenyMessages.Message261(), DenyMessages.Message100(),
                DenyMessages.Message239(), DenyMessages.Message238(), DenyMessages.Message236(), DenyMessages.Message264(), DenyMessages.Message276(), DenyMessages.Message274(), DenyMessages.Message280(), DenyMessages.Message266(), DenyMessages.Message268(), DenyMessages.Message267(),
                DenyMessages.Message265(), DenyMessages.Message269(), DenyMessages.Message275(), DenyMessages.Message272(), DenyMessages.Message278(), DenyMessages.Message270(), DenyMessages.Message279(), DenyMessages.Message277(), DenyMessages.Message271(), DenyMessages.Message273(),
                DenyMessages.Message168(),
                StringTable.ckg(-916692571), StringTable.ckg(-916692559), StringTable.ckg(-916692539), StringTable.ckg(-916692514), StringTable.ckg(-916692494),
                StringTable.ckg(-916692990), StringTable.ckg(-916692970), StringTable.ckg(-916692955), StringTable.ckg(-916692943), StringTable.ckg(-916692926),
                StringTable.ckg(-916692916), StringTable.ckg(-916692894), StringTable.ckg(-916692874), StringTable.ckg(-916692856), StringTable.ckg(-916692836),
                StringTable.ckg(-916692819), StringTable.ckg(-916692803), StringTable.ckg(-916692781), StringTable.ckg(-916692765), StringTable.ckg(-916692745),
                StringTable.ckg(-916692221), StringTable.ckg(-916692202), StringTable.ckg(-916692186), StringTable.ckg(-916692172), StringTable.ckg(-916692146),
                StringTable.ckg(-916692125), StringTable.ckg(-916692112), StringTable.ckg(-916692091), StringTable.ckg(-916692071), StringTable.ckg(-916692045),
                StringTable.ckg(-916692028), StringTable.ckg(-916692006), StringTable.ckg(-916691988), StringTable.ckg(-916692475), StringTable.ckg(-916692452),
                StringTable.ckg(-916692427), StringTable.ckg(-916692403), StringTable.ckg(-916692384), StringTable.ckg(-916692360), StringTable.ckg(-916692334),
                StringTable.ckg(-916692317), StringTable.ckg(-916692303), StringTable.ckg(-916692278)
            };
        }

        /// <summary>
        /// Twelve entries, each taken from a DenyMessages method.
        /// </summary>
        internal static void InitSkinLabels()
        {
            SkinLabels = new string[]
            {
                DenyMessages.Message414(), DenyMessages.Message1148(), DenyMessages.Message334(), DenyMessages.Message332(),
                DenyMessages.Message1076(), DenyMessages.Message725(), DenyMessages.Message865(), DenyMessages.Message1107(),
                DenyMessages.Message568(), DenyMessages.Message959(), DenyMessages.Message623(), DenyMessages.Message781()
            };
        }

        /// <summary>
        /// Four entries. Building them in a local first has the same effect as assigning the array
        /// directly, because the field is set only once the array is complete.
        /// </summary>
        internal static void InitMenuLabels()
        {
            string[] labels = new string[] { DenyMessages.Message1093(), DenyMessages.Message976(), DenyMessages.Message295(), DenyMessages.Message1104() };
            MenuLabels = labels;
        }

        /// <summary>
        /// Ten entries. The first three and the last call the same methods as MenuLabels, in the
        /// same order, with six other lookups between them.
        /// </summary>
        internal static void InitHudLabels()
        {
            HudLabels = new string[]
            {
                DenyMessages.Message1093(), DenyMessages.Message976(), DenyMessages.Message295(), DenyMessages.Message599(), DenyMessages.Message1256(),
                DenyMessages.Message869(), DenyMessages.Message956(), DenyMessages.Message410(), DenyMessages.Message893(), DenyMessages.Message1104()
            };
        }
    }
}
