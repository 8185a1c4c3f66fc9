/*
 * Declares helper types nested in WOG and in its nested class JOG. Inside JOG, small predicate
 * objects each hold one comparison value in a field and expose a Matches method shaped like a
 * Predicate<T> delegate, so that field has to be assigned before Matches is used. LookupValue and
 * AlbumValue are the items several of those predicates test. AlbumRecord, ArtistRecord,
 * ComposerRecord, GenreRecord and ItemRecord are mutable NNG records with sort names and order
 * values. MOG builds a table of static strings once, when the type is first initialized, and the
 * DeviceTask family bundles a JKG context with the data for one device job.
 */
using System;
using System.Collections.Generic;
using WinformsUI;

using Multimedia;
using WUL;
using Base;
using WScale;
using IOSDevice.File;
using WPhoto;
using WMedia;
using WDrawing;
using System.Drawing.Imaging;
using Multimedia.Drm;
using CustomExtensions;
using Device;
using System.Diagnostics;

namespace A
{
    internal partial class WOG : VMG, HMG, IDisposable
    {
        private partial class JOG
        {
            private sealed class SameIdPredicate
            {
                /// <summary>
                /// The LNG to compare against. It must be assigned before Matches runs, because
                /// with a null target the target.I read throws NullReferenceException.
                /// </summary>
                internal LNG target;

                /// <summary>
                /// Leaves every field at its default value, so the caller fills in target
                /// afterwards.
                /// </summary>
                public SameIdPredicate()
                {

                }

                internal Boolean Matches(LNG item)
                {
                    return item.I == this.target.I;
                }
            }

            /// <summary>
            /// Matches NNG items that are ComposerRecord instances with the same Id as the stored
            /// composer.
            /// </summary>
            private sealed class SameComposerPredicate
            {
                /// <summary>
                /// Composer whose Id is the search key; it must be set before Matches is called.
                /// </summary>
                internal ComposerRecord composer;

                public SameComposerPredicate()
                {

                }

                /// <summary>
                /// Every item passed in must be a ComposerRecord: for any other NNG the as cast
                /// yields null, and reading Id then throws NullReferenceException instead of
                /// returning false. Ids are Int32, so a stored composer with Id 12 matches only
                /// records whose Id is also 12.
                /// </summary>
                internal Boolean Matches(NNG item)
                {
                    return (item as ComposerRecord).Id == this.composer.Id;
                }
            }

            /// <summary>
            /// Matches NNG items whose lowercased sort name passes the ZSG.I test against the
            /// stored track's lowercased sort name.
            /// </summary>
            private sealed class SameSortNamePredicate
            {
                /// <summary>
                /// Track that supplies the sort name to look for; it must be assigned before
                /// Matches.
                /// </summary>
                internal OLG track;

                public SameSortNamePredicate()
                {

                }

                /// <summary>
                /// Both sides go through ToLower, which uses the current culture, before ZSG.I sees
                /// them. Names that differ only in letter case, such as "Beatles" and "beatles",
                /// therefore reach ZSG.I as the same text. A null SortName on either side throws
                /// NullReferenceException.
                /// </summary>
                internal Boolean Matches(NNG item)
                {
                    return ZSG.I(item.SortName.ToLower(), this.track.SortName.ToLower());
                }
            }

            /// <summary>
            /// Variant of the sort-name match that first passes the item through FVG.I, then hands
            /// the SortName of that result, with no lowercasing, to ZSG.I together with the stored
            /// track's SortName.
            /// </summary>
            private sealed class SameConvertedSortNamePredicate
            {
                /// <summary>
                /// Track whose SortName is compared unchanged; it must be set before Matches.
                /// </summary>
                internal OLG track;

                public SameConvertedSortNamePredicate()
                {

                }

                /// <summary>
                /// Unlike SameSortNamePredicate, neither side is lowercased here, so any case
                /// handling is left to FVG.I and ZSG.I. The item's own SortName is never read, only
                /// the SortName of the object FVG.I returns.
                /// </summary>
                internal Boolean Matches(NNG item)
                {
                    return ZSG.I(FVG.I(item).SortName, this.track.SortName);
                }
            }

            /// <summary>
            /// Matches lookup entries whose Value is a prefix of the stored text, compared with the
            /// invariant culture and ignoring case.
            /// </summary>
            private sealed class PrefixPredicate
            {
                /// <summary>
                /// Longer string that candidate values are checked against; it must be set before
                /// Matches.
                /// </summary>
                internal String text;

                public PrefixPredicate()
                {

                }

                /// <summary>
                /// The test is text.StartsWith(item.Value), so the entry supplies the prefix. With
                /// text "The Beatles Remastered", an entry with Value "the beatles" matches, but an
                /// entry "The Beatles Remastered Deluxe" does not. An empty Value matches any text,
                /// and a null Value makes StartsWith throw ArgumentNullException.
                /// </summary>
                internal Boolean Matches(LookupValue item)
                {
                    return this.text.StartsWith(item.Value, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            /// <summary>
            /// Matches lookup entries whose Value equals the stored text, ignoring case under the
            /// invariant culture.
            /// </summary>
            private sealed class EqualValuePredicate
            {
                /// <summary>
                /// Text to look for. If it is left null, Equals returns false for every entry
                /// rather than throwing.
                /// </summary>
                internal String text;

                public EqualValuePredicate()
                {

                }

                /// <summary>
                /// With text "Rock", Values "rock" and "ROCK" match but "Rock " with a trailing
                /// space does not, because only case is ignored. An entry whose Value is null
                /// throws NullReferenceException.
                /// </summary>
                internal Boolean Matches(LookupValue item)
                {
                    return item.Value.Equals(this.text, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            /// <summary>
            /// Matches album entries on both name and artist, so albums with the same title under
            /// different artists are told apart.
            /// </summary>
            private sealed class AlbumPredicate
            {
                /// <summary>
                /// Track whose TM string is the album name to look for; it must be set before
                /// Matches.
                /// </summary>
                internal OLG track;

                /// <summary>
                /// Artist id that the entry's ArtistId must equal; it stays 0 until assigned.
                /// </summary>
                internal Int64 artistId;

                public AlbumPredicate()
                {

                }

                /// <summary>
                /// Both conditions must hold, and the ArtistId check runs only once the name has
                /// matched. With track.TM "Abbey Road" and artistId 7, an entry with Value "abbey
                /// road" and ArtistId 7 matches, but the same Value with ArtistId 8 does not. The
                /// parameter is typed AlbumValue, so plain LookupValue entries cannot be passed.
                /// </summary>
                internal Boolean Matches(AlbumValue item)
                {
                    return item.Value.Equals(this.track.TM, StringComparison.InvariantCultureIgnoreCase) && item.ArtistId == this.artistId;
                }
            }

            /// <summary>
            /// Runs the same case-insensitive equality test as EqualValuePredicate. It is a
            /// separate type with its own text field, so setting text on one instance has no effect
            /// on the others.
            /// </summary>
            private sealed class SecondEqualValuePredicate
            {
                internal String text;

                public SecondEqualValuePredicate()
                {

                }

                /// <summary>
                /// Returns true when Value equals text, ignoring case under the invariant culture.
                /// A null Value throws.
                /// </summary>
                internal Boolean Matches(LookupValue item)
                {
                    return item.Value.Equals(this.text, StringComparison.InvariantCultureIgnoreCase);
                }
            }

            /// <summary>
            /// A further copy of the same equality test, with an independent text field.
            /// </summary>
            private sealed class ThirdEqualValuePredicate
            {
                internal String text;

                public ThirdEqualValuePredicate()
                {

                }

                /// <summary>
                /// Works exactly like EqualValuePredicate.Matches: it uses the invariant culture,
                /// ignores case, returns false for a null text and throws for a null Value.
                /// </summary>
                internal Boolean Matches(LookupValue item)
                {
                    return item.Value.Equals(this.text, StringComparison.InvariantCultureIgnoreCase);
                }
            }
        }

        /// <summary>
        /// LookupValue extended with the owning artist's id, which AlbumPredicate checks together
        /// with the inherited Value.
        /// </summary>
        internal class AlbumValue : LookupValue
        {
            /// <summary>
            /// DebuggerBrowsable Never hides the backing field in debugger windows, so only the
            /// ArtistId property is listed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 artistId;

            /// <summary>
            /// Plain read-write property with no validation; any Int64, including 0 or a negative
            /// value, is stored as given.
            /// </summary>
            public Int64 ArtistId
            {
                get
                {
                    return this.artistId;
                }
                set
                {
                    this.artistId = value;
                }
            }
        }

        /// <summary>
        /// Mutable holder for one lookup entry: an id, its text in Value, an unknown flag and four
        /// media flags. No setter validates its value or links it to another field, so flags such
        /// as HasSongs and HasMusic can be set independently.
        /// </summary>
        internal class LookupValue
        {
            /// <summary>
            /// Each backing field carries DebuggerBrowsable Never, so debugger windows show only
            /// the properties and not every value twice.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Boolean hasMovies;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Boolean hasMusic;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Boolean hasMusicVideos;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Boolean hasSongs;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 id;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Boolean isUnknown;

            /// <summary>
            /// Compared case-insensitively by the predicates in JOG. It stays null until assigned,
            /// and those predicates throw on a null Value.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String value;

            public Boolean HasMovies
            {
                get
                {
                    return this.hasMovies;
                }
                set
                {
                    this.hasMovies = value;
                }
            }

            public Boolean HasMusic
            {
                get
                {
                    return this.hasMusic;
                }
                set
                {
                    this.hasMusic = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            /// <summary>
            /// Int64 here, while ComposerRecord, GenreRecord, ItemRecord and IdName use Int32 ids.
            /// </summary>
            public Int64 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public Boolean IsUnknown
            {
                get
                {
                    return this.isUnknown;
                }
                set
                {
                    this.isUnknown = value;
                }
            }

            public String Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    this.value = value;
                }
            }
        }

        /// <summary>
        /// Static string table. Each field is set once, on first use of the type, from MRG.I with a
        /// numeric argument, and many fields join an earlier field to another MRG.I result through
        /// ORG.I. Static initializers run in textual order, so a derived field has to stay below
        /// the field it builds on.
        /// </summary>
        private class MOG
        {
            /// <summary>
            /// Base value for Z and AB below.
            /// </summary>
            public static String I = MRG.I(37517);

            public static String Z = ORG.I(I, MRG.I(37596));

            public static String AB = ORG.I(I, MRG.I(37641));

            /// <summary>
            /// Second base. CB and DB apply to it the same two suffix calls that Z and AB apply to
            /// I.
            /// </summary>
            public static String BB = MRG.I(37726);

            public static String CB = ORG.I(BB, MRG.I(37596));

            public static String DB = ORG.I(BB, MRG.I(37641));

            public static String EB = MRG.I(37795);

            public static String FB = ORG.I(EB, MRG.I(37894));

            public static String GB = MRG.I(37935);

            public static String HB = MRG.I(40145);

            public static String IB = MRG.I(40254);

            public static String JB = MRG.I(40351);

            public static String KB = MRG.I(40761);

            public static String LB = MRG.I(40895);

            public static String MB = MRG.I(40980);

            /// <summary>
            /// NB, OB and PB derive from GB, which is declared further up, so the textual-order
            /// rule holds.
            /// </summary>
            public static String NB = ORG.I(GB, MRG.I(37596));

            public static String OB = ORG.I(GB, MRG.I(37641));

            public static String PB = ORG.I(GB, MRG.I(41071));

            public static String QB = MRG.I(41102);

            public static String RB = MRG.I(41546);

            public static String SB = MRG.I(41645);

            public static String TB = MRG.I(42057);

            /// <summary>
            /// UB to XB all extend TB. The suffix call used for UB is also joined to HC, XC, VD, FE
            /// and TF further down, in DI, EI, FI, VI and FJ.
            /// </summary>
            public static String UB = ORG.I(TB, MRG.I(20711));

            public static String VB = ORG.I(TB, MRG.I(42789));

            public static String WB = ORG.I(TB, MRG.I(42848));

            public static String XB = ORG.I(TB, MRG.I(42911));

            public static String YB = MRG.I(43079);

            public static String ZB = MRG.I(43225);

            public static String AC = MRG.I(43268);

            public static String CC = MRG.I(43351);

            public static String EC = MRG.I(43454);

            public static String FC = MRG.I(43575);

            public static String GC = MRG.I(43650);

            public static String HC = MRG.I(43725);

            public static String IC = ORG.I(HC, MRG.I(43913));

            public static String JC = ORG.I(HC, MRG.I(43974));

            public static String LC = MRG.I(44013);

            public static String MC = MRG.I(44110);

            public static String NC = MRG.I(44308);

            public static String OC = MRG.I(44518);

            public static String PC = MRG.I(44788);

            public static String QC = MRG.I(45012);

            public static String RC = MRG.I(45188);

            public static String SC = MRG.I(45354);

            public static String TC = MRG.I(45419);

            public static String UC = MRG.I(45498);

            public static String VC = MRG.I(45607);

            public static String WC = MRG.I(46143);

            /// <summary>
            /// XC is the base for YC through ED. VD below receives the same seven suffix calls in
            /// the same order for WD through CE.
            /// </summary>
            public static String XC = MRG.I(46365);

            public static String YC = ORG.I(XC, MRG.I(46963));

            public static String ZC = ORG.I(XC, MRG.I(43913));

            public static String AD = ORG.I(XC, MRG.I(47004));

            public static String BD = ORG.I(XC, MRG.I(47170));

            public static String CD = ORG.I(XC, MRG.I(47338));

            public static String DD = ORG.I(XC, MRG.I(47453));

            public static String ED = ORG.I(XC, MRG.I(47568));

            public static String FD = MRG.I(47615);

            public static String GD = MRG.I(47710);

            public static String JD = MRG.I(47783);

            public static String KD = MRG.I(47856);

            public static String LD = MRG.I(48056);

            public static String MD = MRG.I(48175);

            public static String ND = MRG.I(48250);

            public static String OD = MRG.I(49340);

            public static String PD = MRG.I(49496);

            public static String QD = MRG.I(49764);

            public static String RD = MRG.I(49910);

            public static String TD = MRG.I(50116);

            public static String UD = MRG.I(50316);

            public static String VD = MRG.I(50458);

            public static String WD = ORG.I(VD, MRG.I(46963));

            public static String XD = ORG.I(VD, MRG.I(43913));

            public static String YD = ORG.I(VD, MRG.I(47004));

            public static String ZD = ORG.I(VD, MRG.I(47170));

            public static String AE = ORG.I(VD, MRG.I(47338));

            public static String BE = ORG.I(VD, MRG.I(47453));

            public static String CE = ORG.I(VD, MRG.I(47568));

            public static String DE = MRG.I(50982);

            public static String EE = MRG.I(51972);

            public static String FE = MRG.I(52168);

            /// <summary>
            /// GE, HE, IE and JE extend FE; QE, VI and WI further down also build on FE.
            /// </summary>
            public static String GE = ORG.I(FE, MRG.I(52492));

            public static String HE = ORG.I(FE, MRG.I(43913));

            public static String IE = ORG.I(FE, MRG.I(52549));

            public static String JE = ORG.I(FE, MRG.I(52642));

            public static String KE = MRG.I(52693);

            public static String LE = MRG.I(52861);

            public static String ME = MRG.I(52970);

            public static String NE = MRG.I(53069);

            public static String OE = MRG.I(53279);

            public static String PE = MRG.I(53368);

            public static String QE = ORG.I(FE, MRG.I(53417));

            /// <summary>
            /// RE joins PE to the same suffix call that QE joins to FE, so the two differ only in
            /// their base.
            /// </summary>
            public static String RE = ORG.I(PE, MRG.I(53417));

            public static String SE = MRG.I(53450);

            public static String TE = MRG.I(53996);

            public static String UE = MRG.I(54190);

            public static String VE = MRG.I(54388);

            public static String WE = MRG.I(54628);

            public static String XE = MRG.I(54798);

            public static String YE = MRG.I(55040);

            public static String ZE = MRG.I(55212);

            /// <summary>
            /// AF, CF, DF and, further down, GJ all extend ZE.
            /// </summary>
            public static String AF = ORG.I(ZE, MRG.I(55482));

            public static String CF = ORG.I(ZE, MRG.I(55525));

            public static String DF = ORG.I(ZE, MRG.I(55586));

            public static String EF = MRG.I(55627);

            public static String FF = MRG.I(55819);

            public static String GF = MRG.I(55973);

            public static String HF = MRG.I(56125);

            public static String IF = MRG.I(56293);

            public static String JF = ORG.I(IF, MRG.I(56338));

            public static String KF = MRG.I(56401);

            public static String LF = MRG.I(56819);

            public static String MF = MRG.I(57183);

            public static String NF = MRG.I(57335);

            public static String OF = MRG.I(57481);

            public static String PF = MRG.I(57649);

            public static String QF = MRG.I(57752);

            public static String RF = MRG.I(57940);

            public static String SF = ORG.I(PF, MRG.I(58126));

            public static String TF = MRG.I(58179);

            /// <summary>
            /// UF, VF, AG and FJ extend TF, while YF and ZF apply two of the same suffix calls to
            /// XF instead.
            /// </summary>
            public static String UF = ORG.I(TF, MRG.I(43974));

            public static String VF = ORG.I(TF, MRG.I(43913));

            public static String WF = MRG.I(58333);

            public static String XF = MRG.I(58493);

            public static String YF = ORG.I(XF, MRG.I(43913));

            public static String ZF = ORG.I(XF, MRG.I(58536));

            public static String AG = ORG.I(TF, MRG.I(58536));

            public static String BG = MRG.I(58571);

            public static String CG = MRG.I(58841);

            public static String DG = MRG.I(59065);

            public static String EG = MRG.I(59289);

            public static String FG = MRG.I(59392);

            /// <summary>
            /// GG, HG and IG extend FG. VH, WH and XH below apply the same three suffix calls to
            /// UH.
            /// </summary>
            public static String GG = ORG.I(FG, MRG.I(59483));

            public static String HG = ORG.I(FG, MRG.I(59562));

            public static String IG = ORG.I(FG, MRG.I(59607));

            public static String JG = MRG.I(59652);

            public static String KG = MRG.I(60078);

            public static String LG = MRG.I(60244);

            public static String MG = MRG.I(60488);

            public static String NG = ORG.I(MG, MRG.I(60567));

            public static String OG = MRG.I(60604);

            public static String QG = MRG.I(60699);

            public static String RG = MRG.I(60837);

            public static String SG = MRG.I(60924);

            public static String TG = MRG.I(61029);

            public static String UG = MRG.I(61146);

            public static String VG = MRG.I(61518);

            public static String WG = MRG.I(63712);

            public static String XG = MRG.I(64356);

            public static String YG = MRG.I(64544);

            public static String ZG = MRG.I(65346);

            public static String AH = MRG.I(65480);

            public static String BH = MRG.I(65648);

            public static String CH = MRG.I(65802);

            public static String DH = MRG.I(66002);

            public static String EH = MRG.I(66160);

            public static String FH = MRG.I(66446);

            public static String GH = MRG.I(66654);

            public static String HH = MRG.I(66814);

            public static String IH = MRG.I(66994);

            public static String JH = MRG.I(67140);

            public static String KH = MRG.I(67280);

            public static String LH = MRG.I(67395);

            public static String MH = MRG.I(67462);

            public static String NH = MRG.I(67551);

            public static String OH = MRG.I(67664);

            public static String PH = MRG.I(67757);

            public static String QH = MRG.I(67860);

            public static String RH = MRG.I(67949);

            public static String SH = MRG.I(68044);

            public static String TH = MRG.I(68129);

            public static String UH = MRG.I(68218);

            public static String VH = ORG.I(UH, MRG.I(59483));

            public static String WH = ORG.I(UH, MRG.I(59562));

            public static String XH = ORG.I(UH, MRG.I(59607));

            public static String YH = MRG.I(68307);

            public static String ZH = MRG.I(68378);

            public static String AI = MRG.I(68540);

            public static String BI = MRG.I(68720);

            public static String CI = MRG.I(68952);

            /// <summary>
            /// DI, EI and FI reuse bases declared far above, which are already initialized by the
            /// time these lines run.
            /// </summary>
            public static String DI = ORG.I(HC, MRG.I(20711));

            public static String EI = ORG.I(XC, MRG.I(20711));

            public static String FI = ORG.I(VD, MRG.I(20711));

            public static String GI = MRG.I(69112);

            public static String HI = MRG.I(69766);

            public static String II = MRG.I(70870);

            public static String JI = MRG.I(70939);

            public static String KI = MRG.I(71087);

            public static String LI = MRG.I(71162);

            public static String MI = MRG.I(71229);

            public static String NI = MRG.I(71302);

            /// <summary>
            /// Uses the same MRG.I argument as EE, so both fields receive MRG.I's result for that
            /// argument.
            /// </summary>
            public static String OI = MRG.I(51972);

            public static String PI = MRG.I(71570);

            public static String QI = MRG.I(71710);

            public static String RI = MRG.I(71821);

            public static String SI = MRG.I(71969);

            public static String UI = MRG.I(72086);

            public static String VI = ORG.I(FE, MRG.I(20711));

            public static String WI = ORG.I(FE, MRG.I(72218));

            public static String XI = MRG.I(72265);

            public static String YI = MRG.I(73195);

            public static String ZI = MRG.I(73325);

            public static String AJ = MRG.I(73523);

            public static String BJ = MRG.I(73604);

            public static String CJ = MRG.I(73691);

            /// <summary>
            /// Uses the same MRG.I argument as EG.
            /// </summary>
            public static String DJ = MRG.I(59289);

            public static String EJ = MRG.I(74131);

            public static String FJ = ORG.I(TF, MRG.I(20711));

            public static String GJ = ORG.I(ZE, MRG.I(74204));

            public static String HJ = MRG.I(74235);

            public static String IJ = MRG.I(75117);

            public static String JJ = MRG.I(76239);

            public static String KJ = MRG.I(76441);

            public static String LJ = MRG.I(76514);

            public static String MJ = MRG.I(76613);

            public static String NJ = MRG.I(76724);

            public static String OJ = MRG.I(76904);

            public static String PJ = MRG.I(77048);

            public static String QJ = MRG.I(77167);

            public static String RJ = MRG.I(77375);

            public static String SJ = MRG.I(77643);

            public static String TJ = MRG.I(77865);

            public static String UJ = MRG.I(77982);

            public static String VJ = MRG.I(78186);

            public static String WJ = MRG.I(78384);

            public static String XJ = MRG.I(78524);

            public static String YJ = MRG.I(78668);

            /// <summary>
            /// Uses the same MRG.I argument as YH.
            /// </summary>
            public static String ZJ = MRG.I(68307);

            public static String AK = MRG.I(78787);

            public static String BK = MRG.I(78967);

            public static String CK = MRG.I(79088);

            public static String DK = MRG.I(79197);

            public static String EK = MRG.I(79379);

            public static String FK = MRG.I(79569);

            public static String GK = MRG.I(79759);

            public static String HK = MRG.I(80283);

            public static String IK = MRG.I(80605);

            public static String JK = MRG.I(80656);

            public static String KK = MRG.I(80767);

            public static String LK = MRG.I(80842);

            public static String MK = MRG.I(80943);

            public static String NK = MRG.I(81093);
        }

        /// <summary>
        /// Mutable album record holding identity and parent links (Id, ParentId, ArtistId), display
        /// and sort text, two ordering values, counts, flags and ratings. Every property is a plain
        /// get/set with no validation and no cross-field update. Changing Name, for example, does
        /// not touch SortName or either order value.
        /// </summary>
        private class AlbumRecord : NNG
        {
            private Int64 id;

            private Int32 kind;

            private Int64 artistId;

            private Int64 parentId;

            private String name;

            /// <summary>
            /// NameOrder and NewNameOrder are separate fields. Nothing in this class copies one
            /// into the other, so code that updates ordering must set the one it means.
            /// </summary>
            private Int64 nameOrder;

            private String artistName;

            private Int32 trackCount;

            private Boolean hasSongs;

            private Boolean hasMusicVideos;

            private Boolean hasMovies;

            private Int32 year;

            /// <summary>
            /// Rating and UserRating are independent Int32 values, stored without any range check.
            /// </summary>
            private Int32 rating;

            private Int32 userRating;

            private Boolean isCompilation;

            private Int32 seasonNumber;

            /// <summary>
            /// Fields marked DebuggerBrowsable Never are hidden from debugger windows, but their
            /// values can still be seen through the matching properties.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String sortName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 newNameOrder;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 artistOrder;

            public Int64 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public Int32 Kind
            {
                get
                {
                    return this.kind;
                }
                set
                {
                    this.kind = value;
                }
            }

            public Int64 ArtistId
            {
                get
                {
                    return this.artistId;
                }
                set
                {
                    this.artistId = value;
                }
            }

            public Int64 ParentId
            {
                get
                {
                    return this.parentId;
                }
                set
                {
                    this.parentId = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public String SortName
            {
                get
                {
                    return this.sortName;
                }
                set
                {
                    this.sortName = value;
                }
            }

            public Int64 NameOrder
            {
                get
                {
                    return this.nameOrder;
                }
                set
                {
                    this.nameOrder = value;
                }
            }

            public Int64 NewNameOrder
            {
                get
                {
                    return this.newNameOrder;
                }
                set
                {
                    this.newNameOrder = value;
                }
            }

            public String ArtistName
            {
                get
                {
                    return this.artistName;
                }
                set
                {
                    this.artistName = value;
                }
            }

            public Int32 TrackCount
            {
                get
                {
                    return this.trackCount;
                }
                set
                {
                    this.trackCount = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Boolean HasMovies
            {
                get
                {
                    return this.hasMovies;
                }
                set
                {
                    this.hasMovies = value;
                }
            }

            public Int32 Year
            {
                get
                {
                    return this.year;
                }
                set
                {
                    this.year = value;
                }
            }

            public Int64 ArtistOrder
            {
                get
                {
                    return this.artistOrder;
                }
                set
                {
                    this.artistOrder = value;
                }
            }

            public Int32 Rating
            {
                get
                {
                    return this.rating;
                }
                set
                {
                    this.rating = value;
                }
            }

            public Int32 UserRating
            {
                get
                {
                    return this.userRating;
                }
                set
                {
                    this.userRating = value;
                }
            }

            public Boolean IsCompilation
            {
                get
                {
                    return this.isCompilation;
                }
                set
                {
                    this.isCompilation = value;
                }
            }

            public Int32 SeasonNumber
            {
                get
                {
                    return this.seasonNumber;
                }
                set
                {
                    this.seasonNumber = value;
                }
            }
        }

        /// <summary>
        /// Artist counterpart of AlbumRecord, with an Int64 Id, a name and sort name, the same pair
        /// of order values and three media flags, all plain get/set.
        /// </summary>
        private class ArtistRecord : NNG
        {
            private Int64 id;

            private String name;

            private Int64 nameOrder;

            private Boolean hasSongs;

            private Boolean hasMusicVideos;

            private Boolean hasMovies;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String sortName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 newNameOrder;

            public Int64 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public String SortName
            {
                get
                {
                    return this.sortName;
                }
                set
                {
                    this.sortName = value;
                }
            }

            public Int64 NameOrder
            {
                get
                {
                    return this.nameOrder;
                }
                set
                {
                    this.nameOrder = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Boolean HasMovies
            {
                get
                {
                    return this.hasMovies;
                }
                set
                {
                    this.hasMovies = value;
                }
            }

            public Int64 NewNameOrder
            {
                get
                {
                    return this.newNameOrder;
                }
                set
                {
                    this.newNameOrder = value;
                }
            }
        }

        /// <summary>
        /// Composer record. Its Int32 Id is the value SameComposerPredicate compares. NewId is a
        /// separate value that this predicate does not read.
        /// </summary>
        private class ComposerRecord : NNG
        {
            /// <summary>
            /// Int32, unlike AlbumRecord and ArtistRecord, whose ids are Int64.
            /// </summary>
            private Int32 id;

            private String name;

            private Boolean hasSongs;

            private Boolean hasMusicVideos;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int32 newId;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String sortName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 nameOrder;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 newNameOrder;

            public Int32 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            /// <summary>
            /// Independent of Id; setting one never changes the other.
            /// </summary>
            public Int32 NewId
            {
                get
                {
                    return this.newId;
                }
                set
                {
                    this.newId = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public String SortName
            {
                get
                {
                    return this.sortName;
                }
                set
                {
                    this.sortName = value;
                }
            }

            public Int64 NameOrder
            {
                get
                {
                    return this.nameOrder;
                }
                set
                {
                    this.nameOrder = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Int64 NewNameOrder
            {
                get
                {
                    return this.newNameOrder;
                }
                set
                {
                    this.newNameOrder = value;
                }
            }
        }

        /// <summary>
        /// Genre record with an Int32 Id, a sort name, GenreOrder and NewGenreOrder as independent
        /// values, media flags, and track and album counts.
        /// </summary>
        private class GenreRecord : NNG
        {
            private Int32 id;

            private String name;

            private Int64 genreOrder;

            private Boolean hasSongs;

            private Boolean hasMusicVideos;

            /// <summary>
            /// TrackCount and AlbumCount are stored as given; nothing in this class recomputes them
            /// from other data.
            /// </summary>
            private Int32 trackCount;

            private Int32 albumCount;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String sortName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 newGenreOrder;

            public Int32 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public String SortName
            {
                get
                {
                    return this.sortName;
                }
                set
                {
                    this.sortName = value;
                }
            }

            public Int64 GenreOrder
            {
                get
                {
                    return this.genreOrder;
                }
                set
                {
                    this.genreOrder = value;
                }
            }

            public Int64 NewGenreOrder
            {
                get
                {
                    return this.newGenreOrder;
                }
                set
                {
                    this.newGenreOrder = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Int32 TrackCount
            {
                get
                {
                    return this.trackCount;
                }
                set
                {
                    this.trackCount = value;
                }
            }

            public Int32 AlbumCount
            {
                get
                {
                    return this.albumCount;
                }
                set
                {
                    this.albumCount = value;
                }
            }
        }

        /// <summary>
        /// General record combining a Kind code, an IsUnknown flag, counts, and the usual name,
        /// sort name and order pair. All properties are plain get/set.
        /// </summary>
        private class ItemRecord : NNG
        {
            private Int32 id;

            /// <summary>
            /// Stored without any range check.
            /// </summary>
            private Int32 kind;

            private String name;

            private Int64 nameOrder;

            private Boolean hasSongs;

            private Boolean hasMusicVideos;

            private Boolean hasMovies;

            private Int32 trackCount;

            private Int32 albumCount;

            private Boolean isUnknown;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private String sortName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private Int64 newNameOrder;

            public Int32 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public Int32 Kind
            {
                get
                {
                    return this.kind;
                }
                set
                {
                    this.kind = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public String SortName
            {
                get
                {
                    return this.sortName;
                }
                set
                {
                    this.sortName = value;
                }
            }

            public Int64 NameOrder
            {
                get
                {
                    return this.nameOrder;
                }
                set
                {
                    this.nameOrder = value;
                }
            }

            public Int64 NewNameOrder
            {
                get
                {
                    return this.newNameOrder;
                }
                set
                {
                    this.newNameOrder = value;
                }
            }

            public Boolean HasSongs
            {
                get
                {
                    return this.hasSongs;
                }
                set
                {
                    this.hasSongs = value;
                }
            }

            public Boolean HasMusicVideos
            {
                get
                {
                    return this.hasMusicVideos;
                }
                set
                {
                    this.hasMusicVideos = value;
                }
            }

            public Boolean HasMovies
            {
                get
                {
                    return this.hasMovies;
                }
                set
                {
                    this.hasMovies = value;
                }
            }

            public Int32 TrackCount
            {
                get
                {
                    return this.trackCount;
                }
                set
                {
                    this.trackCount = value;
                }
            }

            public Int32 AlbumCount
            {
                get
                {
                    return this.albumCount;
                }
                set
                {
                    this.albumCount = value;
                }
            }

            public Boolean IsUnknown
            {
                get
                {
                    return this.isUnknown;
                }
                set
                {
                    this.isUnknown = value;
                }
            }
        }

        /// <summary>
        /// Simple pair of an Int32 id and a name. The constructor is the only way to create one,
        /// but both values can still be changed afterwards through the setters.
        /// </summary>
        private class IdName
        {
            private Int32 id;

            private String name;

            /// <summary>
            /// Stores both arguments as given; a null name is accepted.
            /// </summary>
            public IdName(Int32 id, String name)
            {
                this.id = id;
                this.name = name;
            }

            public Int32 Id
            {
                get
                {
                    return this.id;
                }
                set
                {
                    this.id = value;
                }
            }

            public String Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }
        }

        /// <summary>
        /// Base of the task types, carrying the JKG context a device job runs against. The context
        /// is passed in at construction and can be replaced later through the setter.
        /// </summary>
        private class DeviceTask
        {
            private JKG context;

            public DeviceTask(JKG context)
            {
                this.context = context;
            }

            public JKG Context
            {
                get
                {
                    return this.context;
                }
                set
                {
                    this.context = value;
                }
            }
        }

        /// <summary>
        /// Task carrying one track, an IDataSource held in format, and a bitmap. All three are
        /// fixed at construction and exposed read-only, while Context can still be changed through
        /// the base class.
        /// </summary>
        private class ArtworkTask : DeviceTask
        {
            private OLG track;

            private IDataSource format;

            private System.Drawing.Bitmap artwork;

            /// <summary>
            /// The context goes to DeviceTask first, then the three fields are assigned. Bitmap is
            /// a reference type, so the task holds the same object the caller passed in, not a copy
            /// of it.
            /// </summary>
            public ArtworkTask(OLG track, IDataSource format, System.Drawing.Bitmap artwork, JKG context) : base(context)
            {
                this.track = track;
                this.format = format;
                this.artwork = artwork;
            }

            /// <summary>
            /// Returns the IDataSource given to the constructor; there is no setter.
            /// </summary>
            public IDataSource Format
            {
                get
                {
                    return this.format;
                }
            }

            public OLG Track
            {
                get
                {
                    return this.track;
                }
            }

            public System.Drawing.Bitmap Artwork
            {
                get
                {
                    return this.artwork;
                }
            }
        }

        /// <summary>
        /// Task that collects a list of tracks for one job under a JKG context.
        /// </summary>
        private class TrackListTask : DeviceTask
        {
            private List<OLG> tracks;

            /// <summary>
            /// The list is created here, so Tracks is never null and starts out empty.
            /// </summary>
            public TrackListTask(JKG context) : base(context)
            {
                this.tracks = new List<OLG>();
            }

            /// <summary>
            /// Getter only, so callers cannot replace the list. They add to and remove from this
            /// same instance, and every holder of the task sees those changes.
            /// </summary>
            public List<OLG> Tracks
            {
                get
                {
                    return this.tracks;
                }
            }
        }
    }
}
