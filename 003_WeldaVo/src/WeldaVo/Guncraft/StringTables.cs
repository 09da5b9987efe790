namespace WeldaVo.Guncraft
{
    using WeldaVo.Guncraft.model;

    internal sealed class StringTables
    {
        internal static string[] ModeLabels;
        internal static string[] MapLabels;
        internal static string[] BlockLabels;
        internal static string[] SkinLabels;
        internal static string[] MenuLabels;
        internal static string[] HudLabels;

        internal static void InitModeLabels()
        {
            ModeLabels = new string[] { DenyMessages.byq(), DenyMessages.btn(), DenyMessages.ans(), DenyMessages.btj(), DenyMessages.big() };
        }

        internal static void InitMapLabels()
        {
            MapLabels = new string[]
            {
                DenyMessages.brq(), DenyMessages.bbn(), DenyMessages.cao(), DenyMessages.bys(),
                DenyMessages.ayd(), DenyMessages.bbu(), DenyMessages.bid(), DenyMessages.cea()
            };
        }

        internal static void InitBlockLabels()
        {
            BlockLabels = new string[]
            {
                DenyMessages.arx(), DenyMessages.aps(), DenyMessages.aql(), DenyMessages.ark(), DenyMessages.arl(), DenyMessages.atn(), DenyMessages.ato(), DenyMessages.avg(), DenyMessages.avz(), DenyMessages.atw(),
                DenyMessages.atg(), DenyMessages.arq(), DenyMessages.aso(), DenyMessages.arv(), DenyMessages.art(), DenyMessages.aqm(), DenyMessages.auc(), DenyMessages.aoq(), DenyMessages.awa(), DenyMessages.arj(),
                DenyMessages.apf(), DenyMessages.atc(), DenyMessages.asu(), DenyMessages.aof(), DenyMessages.arh(), DenyMessages.apm(), DenyMessages.aoh(), DenyMessages.ars(), DenyMessages.apa(), DenyMessages.aod(),
                DenyMessages.apn(), DenyMessages.aro(), DenyMessages.arm(), DenyMessages.arz(), DenyMessages.asa(), DenyMessages.asi(), DenyMessages.asj(), DenyMessages.ase(), DenyMessages.asg(), DenyMessages.ash(),
                DenyMessages.ary(), DenyMessages.asf(), DenyMessages.asb(), DenyMessages.asc(), DenyMessages.asd(), DenyMessages.ask(), DenyMessages.asm(), DenyMessages.asl(), DenyMessages.apw(), DenyMessages.apx(),
                DenyMessages.aqf(), DenyMessages.aqg(), DenyMessages.aqb(), DenyMessages.aqd(), DenyMessages.aqe(), DenyMessages.apv(), DenyMessages.aqc(), DenyMessages.apy(), DenyMessages.apz(), DenyMessages.aqa(),
                DenyMessages.aqh(), DenyMessages.aqj(), DenyMessages.aqi(), DenyMessages.anz(), DenyMessages.ats(), DenyMessages.aqq(), DenyMessages.aqt(), DenyMessages.atl(), DenyMessages.aua(), DenyMessages.arn(),
                DenyMessages.aud(), DenyMessages.aon(), DenyMessages.arr(), DenyMessages.apr(), DenyMessages.aob(), DenyMessages.aoa(), DenyMessages.ath(), DenyMessages.aqs(), DenyMessages.atu(), DenyMessages.att(),
                DenyMessages.ape(), DenyMessages.ari(), DenyMessages.apu(), DenyMessages.awb(), DenyMessages.asw(), DenyMessages.aqp(), DenyMessages.asx(), DenyMessages.asy(), DenyMessages.avc(), DenyMessages.aor(),
                DenyMessages.aop(), DenyMessages.aou(), DenyMessages.aoo(), DenyMessages.apj(), DenyMessages.aov(), DenyMessages.aow(), DenyMessages.aox(), DenyMessages.aoy(), DenyMessages.asz(), DenyMessages.aos(),
                DenyMessages.aot(), DenyMessages.aph(), DenyMessages.apg(), DenyMessages.api(), DenyMessages.apl(), DenyMessages.apk(), DenyMessages.ast(), DenyMessages.atd(), DenyMessages.aqr(), DenyMessages.asv(),
                DenyMessages.aog(), DenyMessages.ati(), DenyMessages.aok(), DenyMessages.asq(), DenyMessages.ass(), DenyMessages.aub(), DenyMessages.apt(), DenyMessages.asn(), DenyMessages.atm(), DenyMessages.aoc(),
                DenyMessages.aoe(), DenyMessages.avy(), DenyMessages.atq(), DenyMessages.atp(), DenyMessages.atr(), DenyMessages.aqy(), DenyMessages.aqz(), DenyMessages.aqu(), DenyMessages.aqx(), DenyMessages.arf(),
                DenyMessages.are(), DenyMessages.arb(), DenyMessages.ara(), DenyMessages.arc(), DenyMessages.ard(), DenyMessages.aqw(), DenyMessages.aqv(), DenyMessages.atx(), DenyMessages.apd(), DenyMessages.atv(),
                DenyMessages.apo(), DenyMessages.aqo(), DenyMessages.ate(), DenyMessages.aoi(), DenyMessages.app(), DenyMessages.atf(), DenyMessages.aoj(), DenyMessages.aqk(), DenyMessages.auw(), DenyMessages.aux(),
                DenyMessages.aus(), DenyMessages.auv(), DenyMessages.aur(), DenyMessages.auz(), DenyMessages.aut(), DenyMessages.auq(), DenyMessages.auj(), DenyMessages.aug(), DenyMessages.avb(), DenyMessages.aue(),
                DenyMessages.apq(), DenyMessages.ava(), DenyMessages.auy(), DenyMessages.auu(), DenyMessages.auk(), DenyMessages.aup(), DenyMessages.aul(), DenyMessages.aum(), DenyMessages.aun(), DenyMessages.auo(),
                DenyMessages.aru(), DenyMessages.asp(), DenyMessages.aqn(), DenyMessages.asr(), DenyMessages.atk(), DenyMessages.aom(), DenyMessages.atj(), DenyMessages.aol(), DenyMessages.atz(), DenyMessages.aty(),
                DenyMessages.arg(), DenyMessages.arw(), DenyMessages.apc(), DenyMessages.ata(), DenyMessages.atb(), DenyMessages.apb(), DenyMessages.avd(), DenyMessages.avf(), DenyMessages.ave(), DenyMessages.aoz(),
                DenyMessages.aui(), DenyMessages.auh(), DenyMessages.auf(), DenyMessages.avh(), DenyMessages.avt(), DenyMessages.avr(), DenyMessages.avx(), DenyMessages.avj(), DenyMessages.avl(), DenyMessages.avk(),
                DenyMessages.avi(), DenyMessages.avm(), DenyMessages.avs(), DenyMessages.avp(), DenyMessages.avv(), DenyMessages.avn(), DenyMessages.avw(), DenyMessages.avu(), DenyMessages.avo(), DenyMessages.avq(),
                DenyMessages.arp(),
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

        internal static void InitSkinLabels()
        {
            SkinLabels = new string[]
            {
                DenyMessages.bbb(), DenyMessages.cdh(), DenyMessages.axz(), DenyMessages.axx(),
                DenyMessages.can(), DenyMessages.bna(), DenyMessages.bsk(), DenyMessages.cbs(),
                DenyMessages.bgz(), DenyMessages.bwa(), DenyMessages.bjc(), DenyMessages.bpe()
            };
        }

        internal static void InitMenuLabels()
        {
            string[] labels = new string[] { DenyMessages.cbe(), DenyMessages.bwr(), DenyMessages.awm(), DenyMessages.cbp() };
            MenuLabels = labels;
        }

        internal static void InitHudLabels()
        {
            HudLabels = new string[]
            {
                DenyMessages.cbe(), DenyMessages.bwr(), DenyMessages.awm(), DenyMessages.bie(), DenyMessages.chl(),
                DenyMessages.bso(), DenyMessages.bvx(), DenyMessages.bax(), DenyMessages.btm(), DenyMessages.cbp()
            };
        }
    }
}
