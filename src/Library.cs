/*
 * Defines a fixed catalogue of music tracks as static data. Each entry pairs an audio type and
 * timing numbers with a color palette, timed lyric lines and optional effect curves, and the
 * public Tracks array exposes them all. Three helper fields sit above Tracks because C# runs
 * static field initializers in textual order when the class is first used, so every field Tracks
 * reads must already be assigned by then. One helper lists the machine's active IPv4 addresses at
 * that moment. One lyric line reads the current user name the same way. Both values are fixed into
 * strings once and never refreshed.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// Library has no methods and no instance state, only static readonly fields. All of them
/// initialize top to bottom on the first access to any member. If PwnLyricsVariants were moved
/// below Tracks, indexing it while Tracks is built would throw. If
/// DrunknessLoopOffsetTimeSeriesBeefLiver or PalettePickUpSticks were moved below it, the BeefLiver
/// and PickUpSticks tracks would receive null. The readonly modifier fixes only the field
/// references. The arrays and objects they hold can still be changed by any code that reaches them.
/// </summary>
public static class Library
{
    /// <summary>
    /// Holds three empty strings, then one " Trying... " line for each IPv4 unicast address on each
    /// network interface whose status is Up, in interface order and then address order. The empty
    /// padding lets the PWNED lyrics index with ^1, ^2 and ^3 without any range check. With no
    /// matching address, all three picks are empty. With one address A, ^1 is A's line and ^2 and
    /// ^3 are empty. With addresses A and B, ^1 is B, ^2 is A and ^3 is empty. With three or more,
    /// the last three addresses fill all picks. The query runs once, during type initialization.
    /// </summary>
    private static readonly string[] PwnLyricsVariants =
    [
        "",
        "",
        "",
        .. from a in
                from n in NetworkInterface.GetAllNetworkInterfaces()
                where n.OperationalStatus == OperationalStatus.Up
                from a in n.GetIPProperties().UnicastAddresses
                where a.Address.AddressFamily == AddressFamily.InterNetwork
                select a
            select " Trying... " + a.Address.ToString(),

    ];

    /// <summary>
    /// One curve object that all three BeefLiver tracks receive by reference, so editing it changes
    /// every one of them at once. The times and values arrays line up by position and both hold 13
    /// entries; keep the counts equal when adding points. The first peak goes from 0 at -0.5 up to
    /// 0.6 at +0.5 and back to 0 at 8. Three smaller peaks follow, each climbing over one unit and
    /// falling over six: 15 to 16 to 24 reaching 0.4, 29 to 30 to 36 reaching 0.3, and 37 to 38 to
    /// 44 reaching 0.3. A closing 0 sits at 47.5.
    /// </summary>
    private static readonly TimeSeries<float> DrunknessLoopOffsetTimeSeriesBeefLiver = new(
        times: [
            -0.5f,
            +0.5f, 8,
            15, 16, 24,
            29, 30, 36,
            37, 38, 44,
            47.5f,
        ],
        values: [
            0,
            0.6f, 0,
            0, 0.4f, 0,
            0, 0.3f, 0,
            0, 0.3f, 0,
            0,
        ]);

    /// <summary>
    /// Palette shared by reference between both PickUpSticks tracks. The five hex colors are parsed
    /// first. The lambda given to Use then works on the parsed palette as p, combining copies of it
    /// with Palette's * and + operators and Stretch. p.Colors[..2] is a C# range giving the first
    /// two colors, and p.Colors[2] is the third color alone. The hex list must therefore keep at
    /// least three entries, or those accesses fail. The left term joins p*6 with the first two
    /// colors. The right term joins p*3 with the third color and applies Stretch(2) to that sum.
    /// The field is computed once.
    /// </summary>
    private static readonly Palette PalettePickUpSticks = Palette
        .Parse([
            "#FC933C",
            "#FC3C9D",
            "#EEA0A5",
            "#CA71FC",
            "#d01760",
        ])
        .Use(p => (
            (p * 6 + new Palette(p.Colors[..2]))
            + ((p * 3 + new Palette(p.Colors[2])).Stretch(2))
        ));

    /// <summary>
    /// The public catalogue, listing entries in array order. An entry is one of two kinds. A
    /// SelectableAudioTrack carries its own audio and timing settings. A SelectableTracksGroup
    /// holds the shared Name, Artist, Song, Language and IsExplicit for several nested
    /// CoreAudioTrack variants, each with its own timing, palette, lyrics and effect curves. Inside
    /// groups, several variants point FileNameLoop at the same loop file. Optional settings appear
    /// only where an entry uses them: Beats instead of Bars on a few entries, Enabled = false on
    /// one, Season.NewYear on three, and GameOverText, IsExplicit and
    /// CondensationLoopOffsetTimeSeries on some.
    /// </summary>
    public static readonly ISelectableTrack[] Tracks =
    [
        new SelectableAudioTrack()
        {
            // This first entry shows the conventions the others follow. Each lyric is a time
            // paired with text, mostly written as C# raw string literals. Those literals drop the
            // opening and closing line breaks and strip the closing delimiter's indentation from
            // every content line, so each value keeps only its words and inner line breaks. Times
            // here rise from -68 to +63. A line that repeats the previous one with more text shows
            // a lyric in stages. FadeOutBeat of -3 with FadeOutDuration 3 matches the
            // equal-magnitude pairing many entries keep. This entry leaves LoopOffset unset, so it
            // takes the property's default.
            Name = "MuzikaGromche",
            Artist = "Пошлая Молли",
            Song = "Нон стоп",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 46.3f,
            Bars = 16,
            BeatsOffset = 0,
            FadeOutBeat = -3,
            FadeOutDuration = 3,
            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.OutExpo,
            FlickerLightsTimeSeries = [
                -5,
                +29,
                +61,
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -2f, 0, 1, +3,
                    +30, 32, 33, 35,
                    +62,
                ],
                values: [
                    0, 0.4f, 0.6f, 0,
                    0, 0.5f, 0.7f, 0,
                    0,
                ]),
            Palette = Palette.Parse([
                "#B300FF",
                "#FFF100",
                "#00FF51",
                "#474747",
                "#FF00B3",
                "#0070FF",
            ]),
            Lyrics =
            [
                (-68, """
                    Devchata pljashut pod spidami
                    """),
                (-60, """
                    A ty stoish', kak vkopannyj
                    """),
                (-52, """
                    Krossovkami lomajut pol
                    """),
                (-44, """
                    A ty stoish', kak vkopannyj
                    """),
                (-36, """
                    Ja-ja-ja znaju, chto ty hochesh',
                    """),
                (-32, """
                    Ja-ja-ja znaju, chto ty hochesh',
                    Ty hochesh' tancevat'
                    """),
                (-28, """
                    Nu-nu zhe, nu davaj zhe,
                    """),
                (-24, """
                    Nu-nu zhe, nu davaj zhe,
                    Nu-nu zhe, nu davaj zhe
                    """),
                (-20, """
                    Ja znaju, chto ty znaesh'
                    Jetot trek, gotov'sja podpevat'
                    """),

                (-12, """
                    1) RAZ
                    """),
                (-10, """
                    raz, DVA
                    """),
                (-08, """
                    raz, 2wo,
                    TRI
                    """),
                (-06, """
                    ras, dva,
                    7ri, 4ETYRE
                    """),

                (-01, """
                    Muzyka Gromche
                    Glaza zakryty >_<
                    """),
                (+06, """
                    This is NON-STOP,
                    Noch'ju otkrytij
                    """),
                (+12, """
                    Delaj chto hochesh', ja zabyvajus'
                    """),
                (+22, """
                    This is NON-STOP,
                    ne prekrashhajas'
                    """),
                (+31, """
                    Muzyka Gromche
                    Glaza zakryty -.-
                    """),
                (+38, """
                    This is NON-STOP,
                    Noch'ju otkrytij
                    """),
                (+46, """
                    Budu s toboju,
                    samoj primernoju
                    """),
                (+54, """
                    Utro v okne
                    yi my budem pervye
                    """),
                (+63, """
                    Muzyka Gromche
                    Glaza zakryty >_<
                    """),
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "VseVZale",
            Artist = "Дискотека Авария",
            Song = " Х.Х.Х.И.Р.Н.Р.",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 38.28f,
            Bars = 16,
            LoopOffset = 0,
            BeatsOffset = 0.25f,
            FadeOutBeat = -3,
            FadeOutDuration = 2.5f,
            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.OutExpo,

            FlickerLightsTimeSeries = [
                -5,
                +29,
                +59,
            ],
            Palette = Palette.Parse([
                "#FF7F00",
                "#FFB600",
                "#FFED00",
                "#00D1FF",
                "#6696FB",
                "#704DF8",
            ]).Use(palette =>
                palette * 5
                + new Palette(palette.Colors[..2])
                + (new Palette(palette.Colors[2..]) + palette * 2).Stretch(2)
            ),
            Lyrics =
            [
                (-30f, """
                VSE V ZALE
                Dvigajtes' s nami
                """),
                (-24f, """
                Chtob sotrjasalis'
                Sami my, steny i pol!
                """),
                (-14f, """
                Vse znaem - jeto examen na dom nam zadan
                """),
                (-4, """
                HIP-HOP, HOUSE & ROCK-N-ROLL
                """),
                ( 2f, """
                VSE V ZALE
                Dvigajtes' s nami
                """),
                ( 8f, """
                Chtob sotrjasalis'
                Sami my, steny i pol!
                """),
                (18f, """
                Vse znaem - jeto examen na dom nam zadan
                """),
                (28, """
                HIP-HOP, HOUSE & ROCK-N-ROLL
                """),
                (32, """
                O-o-o-o! Zdes' startuet hip-hop party
                """),
                (44, """
                Tolstyj paren', nam igraj!
                """),
                (48, """
                O-o-o-o! Pesen i devchonok hvatit!
                """),
                (60, """
                Everybody shake your body
                """),
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "DeployDestroy",
            Artist = "Noize MC",
            Song = "Устрой дестрой",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 40.68f,
            Bars = 8,
            LoopOffset = 32,
            BeatsOffset = 0.2f,
            FadeOutBeat = -38,
            FadeOutDuration = 4,
            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.OutExpo,

            FlickerLightsTimeSeries = [
                -101, -93,
                -77,
                -61,
                -37,
                -05,
                +27,
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -48f, -46, -42,
                    +16f, 19, 23,
                ],
                values: [
                    0, 0.7f, 0,
                    0, 0.3f, 0,
                ]),
            Palette = Palette.Parse([
                "#217F87",
                "#BAFF00",
                "#73BE25",
                "#78AB4E",
                "#FFFF00",
            ]),
            Lyrics =
            [
                (-111, """
					Deploy Destroy, porjadok eto otstoj
					"""),
                ( -103, """
					Krushi, lomaj, trjasi bashkoju pustoj
					"""),
                (   -95, """
					Dopej, razbej i novuju otkryvaj
					"""),
                (    -87, """
					Davaj-davaj!
					"""),

                (-79, """
					Chestnoe slovo ja nevinoven
					"""),
                (-75, """
					Ja ne pomnju, otkuda stol'ko krovi
					"""),
                (-71, """
					Na moih ladonjah
					yi moej odezhde
					"""),
                (-67, """
					Ja nikogda nikogo
					ne bil prezhde
					"""),
                (-63, """
					Ja nikogda nichego
					ne pil prezhde
					"""),
                (-59, """
					Byl tih, spokoen,
					so vsemi vezhliv
					"""),
                (-55, """
					Vsegda tol'ko v urnu
					brosal musor
					"""),
                (-51, """
					Obhodil storonoj shumnye tusy
					"""),
                (-47, """
					Zapreshhjonnyh veshhestv nikakih ne juzal
					"""),
                (-43, """
					Byl polozhitel'nej samogo pljusa
					"""),
                (-39, """
					A potom kak-to raz
					jetu pesnju uslyshal
					"""),
                (-35, """
					I vsjo proshhaj, moja krysha
					"""),

                (-31, """
					Deploy Destroy, porjadok eto otstoj
					"""),
                (-23, """
					Krushi, lomaj, trjasi bashkoju pustoj
					"""),
                (-15, """
					Dopej, razbej i novuju otkryvaj
					"""),
                ( -7, """
					Davaj-davaj!
					"""),

                (   1, """
					Deploy Destroy, porjadok eto otstoj
					"""),
                (   9, """
					Krushi, lomaj, trjasi bashkoju pustoj
					"""),
                (   17, """
					Dopej, razbej i novuju otkryvaj
					"""),
                (   25, """
					Davaj-davaj!
					"""),
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "MoyaZhittya",
            Artist = "Bon Jovi",
            Song = "It's My Life",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 34.53f,
            Bars = 8,
            LoopOffset = 32,
            BeatsOffset = 0,
            FadeOutBeat = -35,
            FadeOutDuration = 3.3f,
            ColorTransitionIn = 0.25f, ColorTransitionOut = 0.5f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#A8C480",
                "#3ABBBE",
                "#6E9855",
                "#4c6846",
                "#748084",
                "#058099",
            ]),

            FlickerLightsTimeSeries = [
                -100.5f, -99.5f,
                -92.5f, -91.5f,
                -76.5f, -75.5f,
                -60.5f, -59.5f,
                -37, -36,
                -04.5f, -03.5f,
                27.5f, 28.5f,
            ],

            Lyrics =
            [
                ( -84, """
					This ain't a song for the broken-hearted
					"""),
                ( -68, """
					No silent prayer for the faith-departed
					"""),
                ( -52, """
					I ain't gonna be
					"""),
                (-48f, """
					I ain't gonna be
					just a face in the crowd
					"""),
                ( -45, """
					YOU'RE
					"""),
                ( -44, """
					you're GONNA
					"""),
                ( -43.5f, """
					you're gonna HEAR
					"""),
                ( -43, """
					you're gonna hear
					MY
					"""),
                ( -42, """
					you're gonna hear
					my VOICE
					"""),
                ( -41, """
					WHEN I
					"""),
                ( -40, """
					When I SHOUT IT
					"""),
                ( -39, """
					When I shout it
					OUT LOUD
					"""),
                ( -034, """
					IT'S MY
					"""),
                ( -32, """
					IT'S MY
					LIIIIIFE
					"""),
                ( -028, """
					And it's now or never
					"""),
                ( -022, """
					I ain't gonna
					"""),
                ( -20, """
					I ain't gonna
					live forever
					"""),
                (  -14, """
					I just want to live
					"""),
                (  -10, """
					I just want to live
					while I'm alive
					"""),

                (   -2, """
					IT'S MY
					"""),
                (    0, """
					IT'S MY
					LIIIIIFE
					"""),
                (    2, """
					My heart is like
					"""),
                (    4, """
					My heart is like
					an open highway
					"""),
                (  010, """
					Like Frankie said,
					"""),
                (   12, """
					Like Frankie said,
					"I did it my way"
					"""),

                (   18, """
					I just want to live
					"""),
                (   22, """
					I just want to live
					while I'm alive
					"""),

                ( 30, """
					IT'S MY
					"""),
            ],

            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -33, -31,
                    +24,
                    -1, 1, 8,
                    31,
                ],
                values: [
                    0, 0.7f,
                    0,
                    0, 0.7f, 0,
                    0,
                ]),

            GameOverText = "[LIFE IS: NOW OR NEVER]",
        },

        new SelectableAudioTrack()
        {
            Name = "Gorgorod",
            Artist = "Oxxxymiron",
            Song = "Город под подошвой",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 43.2f,
            Bars = 6,
            BeatsOffset = 0,

            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.InExpo,

            Palette = Palette.Parse([
                "#42367E",
                "#FF9400",

                "#932A04",
                "#FF9400",

                "#932A04",
                "#42367E",

                "#FF9400",
                "#932A04",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -2,
            FadeOutDuration = 2,
            FlickerLightsTimeSeries = [+20],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "Durochka",
            Artist = "Би-2",
            Song = "Дурочка",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 37.0f,
            Bars = 10,
            BeatsOffset = 0,

            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.3f,
            ColorTransitionEasing = Easing.OutExpo,

            Palette = Palette.Parse([
                "#5986FE",
                "#FEFEDC",
                "#FF4FDF",
                "#FEFEDC",
                "#FFAA23",
                "#FEFEDC",
                "#F95A5A",
                "#FEFEDC",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -7,
            FadeOutDuration = 7,
            FlickerLightsTimeSeries = [-9],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "ZmeiGorynich",
            Artist = "aespa",
            Song = "Black Mamba",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.KOREAN,
            WindUpTimer = 46.13f,
            Bars = 8,
            BeatsOffset = 0.1f,
            ColorTransitionIn = 0.4f,
            ColorTransitionOut = 0.4f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#4C8AC5",
                "#AF326A",

                "#0B1666",
                "#AFD2FC",

                "#C55297",
                "#540070",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -5,
                +31,
            ],
            Lyrics =
            [
            ],
            GameOverText = "[MUZIKA: K-POP GROMCHE]",
        },

        new SelectableAudioTrack()
        {
            Name = "GodMode",
            Artist = "Fall Out Boy",
            Song = "Immortals",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 40.38f,
            Bars = 16,
            BeatsOffset = 0.1f,
            ColorTransitionIn = 0.5f,
            ColorTransitionOut = 0.5f,
            ColorTransitionEasing = Easing.OutCubic,
            Palette = Palette.Parse([
                "#FBDBDB",
                "#4B81FF",

                "#564242",
                "#C90AE2",

                "#FBDBDB",
                "#61CBE3",

                "#564242",
                "#ED3131",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -5,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -0.5f, 0,
                    +8,
                    +63.5f,
                ],
                values: [
                    0, 0.7f,
                    0,
                    0,
                ]),

            GameOverText = "[COULD'VE BEEN: IMMORTAL]",
        },

        new SelectableAudioTrack()
        {
            Name = "RiseAndShine",
            Artist = "Fall Out Boy",
            Song = "The Phoenix",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 59.87f,
            Bars = 16,
            BeatsOffset = 0.1f,
            ColorTransitionIn = 0.5f,
            ColorTransitionOut = 0.5f,
            ColorTransitionEasing = Easing.OutCubic,
            Palette = Palette.Parse([
                "#FC6F3C",
                "#3CB0FC",

                "#FCD489",
                "#564242",

                "#FC6F3C",
                "#3CB0FC",

                "#63E98C",
                "#866868",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4.5f,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -5.5f,
                +31,
                +63.9f,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -0.5f, 0,
                    +8,
                    +63.5f,
                ],
                values: [
                    0, 0.7f,
                    0,
                    0,
                ]),

            GameOverText = "[ HEY, YOUNG BLOOD ]",
        },

        new SelectableAudioTrack()
        {
            Name = "Song2",
            Artist = "Витас",
            Song = "Опера #2",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 38.63f,
            Beats = 34,
            BeatsOffset = 0.1f,
            ColorTransitionIn = 0.3f,
            ColorTransitionOut = 0.3f,
            ColorTransitionEasing = Easing.InCubic,
            Palette = Palette.Parse([
                "#FFD3E3",
                "#78A0FF",

                "#FFD3E3",
                "#74A392",

                "#FFD3E3",
                "#E4B082",

                "#FFD3E3",
                "#E277AA",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -2,
            FadeOutDuration = 2,
            FlickerLightsTimeSeries = [+2.5f],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "Peretasovka",
            Artist = "LMFAO",
            Song = "Party Rock Anthem",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 39.68f,
            Bars = 8,
            BeatsOffset = 0.3f,
            ColorTransitionIn = 0.4f,
            ColorTransitionOut = 0.4f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#65C7FA",
                "#FCEB3C",

                "#89FC8F",
                "#FEE9E9",

                "#FC3C9D",
                "#FCEB3C",

                "#89FC8F",
                "#FC3C9D",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -6,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -8,
                +31,
            ],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Enabled = false,
            Name = "Yalgaar",
            Artist = "Ajey Nagar and Wily Frenzy",
            Song = "Yalgaar",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.HINDI,
            WindUpTimer = 52.17f,
            Bars = 8,
            BeatsOffset = 0,
            ColorTransitionIn = 0.1f,
            ColorTransitionOut = 0.35f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#C0402D",
                "#906F0B",

                "#DC8044",
                "#70190A",

                "#929FAF",
                "#4248A2",

                "#AE2727",
                "#2D2D42",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -5,
            ],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "Chereshnya",
            Artist = "Дискотека Авария",
            Song = "Малинки",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 45.48f,
            Bars = 16,
            BeatsOffset = 0,
            ColorTransitionIn = 0.3f,
            ColorTransitionOut = 0.35f,
            ColorTransitionEasing = Easing.InOutCubic,
            Palette = Palette.Parse([
                "#A01471", "#CB2243", "#4CAF50",
                "#F01D7A", "#AF005A", "#EF355F",
                "#FFD85D", "#FF66B2", "#A01471",
                "#4CAF50", "#CB2243", "#F01D7A",
                "#AF005A", "#FFD85D", "#EF355F",
                "#FF66B2",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -5,
                +27, +29,
                +59, +61,
            ],
            Lyrics =
            [
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "PWNED",
            Artist = "CYBEЯIA",
            Song = "Russian Hackers",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            IsExplicit = true,
            WindUpTimer = 39.73f,
            Bars = 32,
            BeatsOffset = -0.2f,
            ColorTransitionIn = 0.5f,
            ColorTransitionOut = 0.3f,
            ColorTransitionEasing = Easing.InExpo,
            Palette = Palette.Parse([
                "#9E9E9E",
                "#383838",

                "#5E5E5E",
                "#2E2E2E",

                "#666666",
                "#4B4B4B",

                "#8E8E8E",
                "#1D1D1D",
            ]).Use(gray8 => {
                // banner4 parses four hex colors into a palette of its own, separate from the
                // gray8 argument that Use supplies. The locals below are built strictly in order,
                // each from earlier ones, and the function ends by handing one combined palette
                // back. Changing this hex list changes only the banner portion, which reaches the
                // result through banner12. The gray argument feeds both halves of the final
                // expression. Editing the eight gray strings above therefore shifts the banner
                // sequence as well as the plain gray sequence.
                var banner4 = Palette
                    .Parse([
                        "#FFFFFF",
                        "#0032A0",

                        "#DA291C",
                        "#000000",
                    ]);

                // The range slice depends on gray8 holding at least six colors. It is parsed from
                // eight hex strings above, so the slice stays in bounds. Shortening that list
                // below six entries would make it fail. The slice is wrapped in a new Palette
                // before being joined with anything else.
                var gray4 = new Palette(gray8.Colors[..6]); // first six colors of gray8, same timing
                // gray6 joins the complete gray8 palette and the sliced grays through Palette's +
                // operator, with gray8 on the left. This is the only place the sliced grays are
                // used.
                var gray6 = gray8 + gray4;
                // Stretch(2) is applied to the joined grays. The result becomes gray12, the only
                // gray material mixed into the banner sequence.
                var gray12 = gray6.Stretch(2);
                // banner12 puts banner4 as the left operand and the stretched grays as the right.
                // Swapping the operands would change the order in which the + operator receives
                // them.
                var banner12 = banner4 + gray12;

                // gray4x4 starts again from the unmodified gray8 argument rather than from gray4
                // or gray6, and applies Stretch(4) to it. It does not depend on any banner color.
                var gray4x4 = gray8.Stretch(4);

                // The value handed back to Use is banner12 multiplied by 2, followed by gray4x4
                // multiplied by 2, joined with +. Together with the statements above, this lambda
                // is the only one in the file with a statement body instead of a single
                // expression. Every palette operation it performs runs during type initialization,
                // at the moment the PWNED entry is built into Tracks.
                return banner12 * 2 + gray4x4 * 2;
            }),
            LoopOffset = 0,
            FadeOutBeat = -8,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -136, -72,
                -12,
                +88,
            ],
            Lyrics =
            [
                (-190, """
                    These Russian hackers have been
                    """),
                (-184, """
                    in these US governments
                    since March
                    """),
                (-172, """
                    and it is an extraordinary invasion of our cyberspace
                    """),
                (-152, """
                    Russian hackers got access to sensitive
                    """),
                (-142, """
                    parts of the White House email system...
                    """),
                (-134, """
                    [They began to recognize...]
                    """),
                (-126, """
                    <Russian hackers/>
                    """),
                (-118, """
                    <Russian hackers/>
                     X__X
                    """),
                (-110, """
                    Gonna crack your
                    """),
                (-102, """
                    Gonna crack your
                    Strongest pa$$words%123
                    """),
                (-094, """
                    You popped online
                    """),
                (-086, """
                    You popped online
                    To look for sneakers
                    """),
                (-078, """
                    My hand just popped
                    """),
                (-070, "My hand just popped\nRight in your knickers >_< "),
                (-062, """
                    Keystrokes like Uzi
                    """),
                (-054, """
                    Keystrokes like Uzi
                    Will make you go all goosey
                    """),
                (-046, """
                    Kicking down your backdoor
                    """),
                (-038, """
                    Kicking down your backdoor
                    Count down before you lose it
                    """),
                (-030, """
                    Keystrokes like Uzi
                    """),
                (-022, """
                    Keystrokes like Uzi
                    Will make you go all goosey
                    """),
                (-014, """
                    Kicking down your backdoor
                    """),
                (-006, """
                    Kicking down your backdoor
                    Count down before you lose it
                    """),
                (+000, "C:\\> $Ru55ian hack3rs"),
                (+004, "C:\\> $Ru55ian hack3rs\n O__o"),
                (+008, """
                    Infamous White House attackers
                    """),
                (+016, """
                    Stealing your cookies
                    to this beat
                    """),
                (+024, """
                    Counting crypto to
                    embarrass Wall Street
                    """),

                (+32, "Russi?n ^hackers\tЯushan h@ckers###"),
                (+34, "\tЯushan h@ckers###\n   X_X"),
                (+36, "Russi?n ^hackers\n--.--\tЯushan h@ckers###\n  X___X"),
                (+38, "\tЯushan h@ckers###\n X_____X"),
                (+40, """
                    Infamous White House attackers
                    """),
                (+48, """
                    Stealing your cookies
                    to this beat
                    """),
                (+56, """
                    Counting crypto to
                    embarrass Wall Street
                    """),

                (+080, "Instling min3r.exe\t\t\tresolving ur private IP\n/"),
                (+082, "Instling min3r.exe\n00% [8=D            ]\tHenllo ${username = \"" + Environment.UserName + "\"}\t\tresolving ur private IP\n-" + PwnLyricsVariants[^3]),
                (+084, "Instling min3r.exe\n34% [8====D         ]\t\t\tresolving ur private IP\n\\" + PwnLyricsVariants[^3]),
                (+086, "Instling min3r.exe\n69% [8=========D    ]\t\t\tresolving ur private IP\n|" + PwnLyricsVariants[^2]),
                (+088, "Instling min3r.exe\n95% [8============D ]\t\tWhere did you download\nthis < mod / dll > from?\tresolving ur private IP\n" + PwnLyricsVariants[^2] + "/"),
                (+090, "Instling min3r.exe\n99% [8=============D]\t\t\tresolving ur private IP\n-" + PwnLyricsVariants[^2]),
                (+092, "Encrpt1ng f!les.. \n99% [8=============D]\t\t\tresolving ur private IP\n\\" + PwnLyricsVariants[^1]),
                (+094, "Encrpt1ng f!les...\n100% enj0y \\o/\t\t\tresolving ur private IP\n|" + PwnLyricsVariants[^1]),
                (+096, "\t\t\tresolving ur private IP\n/" + PwnLyricsVariants[^1]),
                (+098, "\t\t\tresolving ur private IP\nP_WNED"),
            ],

            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -128, -127,
                    -116,
                    +068, +072, +88, +98,
                ],
                values: [
                    0, 0.7f,
                    0,
                    0, 0.3f, 0.5f, 0,
                ]),

            GameOverText = "[HACK3D BY: RUSSI4NS]",
        },

        new SelectableAudioTrack()
        {
            Name = "Kach",
            Artist = "Black Eyed Peas",
            Song = "Pump It",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 47.3f,
            Bars = 12,
            BeatsOffset = 0.4f,
            ColorTransitionIn = 0.8f,
            ColorTransitionOut = 0.4f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#7774DE", "#1EA59A",
                "#3BC457", "#3BC457",
                "#CA6935", "#A82615",
                "#A7AA43", "#A7AA43",
                "#4C2B81", "#2E802B",
                "#C952E7", "#C952E7",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -6,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -120.5f,
                -105,
                -89,
                -08,
                +44, +45,
            ],
            Lyrics =
            [
            ],
            GameOverText = "[DIDN'T PUMP IT: LOUDER]",
        },

        new SelectableTracksGroup()
        {
            Name = "BeefLiver",
            Artist = "Imagine Dragons",
            Song = "Believer",
            Language = Language.ENGLISH,
            Tracks = [
                new CoreAudioTrack()
                {
                    // BeefLiver1 and BeefLiver3 share FileNameLoop, a WindUpTimer of 39.35,
                    // palette colors, flicker points and the shared curve field; they differ only
                    // in lyric text. BeefLiver4 sets no FileNameLoop and uses a WindUpTimer of
                    // 31.68. Its early cues sit 16 earlier: flicker -48 and -40 become -32 and
                    // -24, and lyrics at -66, -62, -57, -52 and -44 become -50, -46, -41, -36 and
                    // -28. Its cues from -19 onward match the other two. Each variant's last lyric
                    // sits at -0.1, just before zero. The three Palette.Parse calls use identical
                    // lists but build separate objects.
                    Name = "BeefLiver1",
                    FileNameLoop = "BeefLiverLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 39.35f,
                    Bars = 12,
                    BeatsOffset = 0.2f,
                    ColorTransitionIn = 0.4f,
                    ColorTransitionOut = 0.4f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#FFEBEB",
                        "#FFEBEB",

                        "#445782",
                        "#EBA602",

                        "#5EEBB9",
                        "#8EE3DC",

                        "#A23045",
                        "#262222",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -3,
                    FadeOutDuration = 3,
                    FlickerLightsTimeSeries = [
                        -48, -40,
                        -04.5f,
                        +44,
                    ],

                    DrunknessLoopOffsetTimeSeries = DrunknessLoopOffsetTimeSeriesBeefLiver,

                    Lyrics =
                    [
                        ( -66, """
                            First things first
                            """),
                        ( -62, """
                            First things first,
                            I'ma say all the words
                            inside my head
                            """),

                        ( -57, """
                            I'm fired up and tired of
                            """),
                        ( -52, """
                            the way that things have been,
                            oh-ooh
                            """),
                        ( -44, """
                            (x2)
                            The way that things have been,
                            oh-ooooh
                            """),

                        ( -34, """
                            I was broken from a young age, taking my sulkin' to the masses
                            """),
                        ( -27, """
                            Writing my poems for the few
                            """),
                        ( -23, """
                            that look at me, took to me,
                            shook at me, feelin' me
                            """),
                        ( -19, """
                            Singing from heartache from the pain
                            """),
                        ( -15, """
                            Singing from heartache from the pain,
                            taking my message from the veins
                            """),
                        ( -11, """
                            Speaking my lesson from the brain
                            """),
                        ( -08, """
                            Speaking my lesson from the brain,
                            seeing the beauty through the
                            """),
                        ( -00.1f, """
                            PAIN!
                            """),
                    ],
                },

                new CoreAudioTrack()
                {
                    Name = "BeefLiver3",
                    FileNameLoop = "BeefLiverLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 39.35f,
                    Bars = 12,
                    BeatsOffset = 0.2f,
                    ColorTransitionIn = 0.4f,
                    ColorTransitionOut = 0.4f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#FFEBEB",
                        "#FFEBEB",

                        "#445782",
                        "#EBA602",

                        "#5EEBB9",
                        "#8EE3DC",

                        "#A23045",
                        "#262222",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -3,
                    FadeOutDuration = 3,
                    FlickerLightsTimeSeries = [
                        -48, -40,
                        -04.5f,
                        +44,
                    ],

                    DrunknessLoopOffsetTimeSeries = DrunknessLoopOffsetTimeSeriesBeefLiver,

                    Lyrics =
                    [
                        ( -66, """
                            Third things third
                            """),
                        ( -62, """
                            Third things third,
                            send a prayer to the ones up above
                            """),
                        ( -57, """
                            All the hate that you've heard has turned
                            """),
                        ( -52, """
                            your spirit to a dove,
                            oh-ooh
                            """),
                        ( -44, """
                            (x2)
                            Your spirit up above,
                            oh-ooooh
                            """),
                        ( -34, """
                            I was chokin' in the crowd, building my rain up in the cloud
                            """),
                        
                        ( -27, """
                            Falling like ashes to the ground
                            """),
                        ( -23, """
                            hoping my feelings, they would drown
                            """),
                        ( -19, """
                            But they never did, ever lived, ebbin' and flowin'
                            """),
                        ( -15, """
                            Inhibited, limited 'til it broke open
                            """),
                        ( -11, """
                            Inhibited, limited 'til it broke open and rained down
                            """),
                        ( -08, """
                            It rained down like
                            """),
                        ( -00.1f, """
                            PAIN!
                            """),
                    ],
                },

                new CoreAudioTrack()
                {
                    Name = "BeefLiver4",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 31.68f,
                    Bars = 12,
                    BeatsOffset = 0.2f,
                    ColorTransitionIn = 0.4f,
                    ColorTransitionOut = 0.4f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#FFEBEB",
                        "#FFEBEB",

                        "#445782",
                        "#EBA602",

                        "#5EEBB9",
                        "#8EE3DC",

                        "#A23045",
                        "#262222",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -3,
                    FadeOutDuration = 3,
                    FlickerLightsTimeSeries = [
                        -32, -24,
                        -04.5f,
                        +44,
                    ],

                    DrunknessLoopOffsetTimeSeries = DrunknessLoopOffsetTimeSeriesBeefLiver,

                    Lyrics =
                    [
                        ( -50, """
                            Last things last
                            """),
                        ( -46, """
                            Last things last,
                            by the grace
                            of the fire and the flames
                            """),
                        ( -41, """
                            You're the face of the future
                            """),
                        ( -36, """
                            the blood in my veins, oh-ooh
                            """),
                        ( -28, """
                            (x2)
                            The blood in my veins, oh-ooooh
                            """),
                        ( -19, """
                            But they never did, ever lived, ebbin' and flowin'
                            """),
                        ( -15, """
                            Inhibited, limited 'til it broke open
                            """),
                        ( -11, """
                            Inhibited, limited 'til it broke open and rained down
                            """),
                        ( -08, """
                            It rained down like
                            """),
                        ( -00.1f, """
                            PAIN!
                            """),
                    ],
                },

            ],
        },

        new SelectableTracksGroup()
        {
            Name = "Beha",
            Artist = "Ленинград ft. Глюк'oZа ft. ST",
            Song = "Жу-Жу",
            Language = Language.RUSSIAN,
            IsExplicit = true,
            Tracks = [
                new CoreAudioTrack()
                {
                    // The three Beha variants are identical except for Name and WindUpTimer
                    // (35.23, 38.16 and 35.21). All of them measure length with Beats = 34 instead
                    // of Bars and read the same BehaLoop.ogg. Nothing ties their repeated settings
                    // together. Palette, fade, flicker and transition values live in three
                    // separate copies, so a change meant for all three must be made in each one by
                    // hand. Their lyric lists are empty. Their FadeOutBeat of -4 pairs with a
                    // FadeOutDuration of 3.9.
                    Name = "Beha1",
                    FileNameLoop = "BehaLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 35.23f,
                    Beats = 34,
                    BeatsOffset = 0,
                    ColorTransitionIn = 0.1f,
                    ColorTransitionOut = 0.6f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#9554F9",
                        "#3769FD",

                        "#E43B65",
                        "#59CFEA",

                        "#7F3FEE",
                        "#C831FE",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -4,
                    FadeOutDuration = 3.9f,
                    FlickerLightsTimeSeries = [
                        -6,
                        +16.5f,
                    ],
                    Lyrics =
                    [
                    ],

                },
                new CoreAudioTrack()
                {
                    Name = "Beha2",
                    FileNameLoop = "BehaLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 38.16f,
                    Beats = 34,
                    BeatsOffset = 0,
                    ColorTransitionIn = 0.1f,
                    ColorTransitionOut = 0.6f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#9554F9",
                        "#3769FD",

                        "#E43B65",
                        "#59CFEA",

                        "#7F3FEE",
                        "#C831FE",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -4,
                    FadeOutDuration = 3.9f,
                    FlickerLightsTimeSeries = [
                        -6,
                        +16.5f,
                    ],
                    Lyrics =
                    [
                    ],
                },
                new CoreAudioTrack()
                {
                    Name = "Beha3",
                    FileNameLoop = "BehaLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 35.21f,
                    Beats = 34,
                    BeatsOffset = 0,
                    ColorTransitionIn = 0.1f,
                    ColorTransitionOut = 0.6f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#9554F9",
                        "#3769FD",

                        "#E43B65",
                        "#59CFEA",

                        "#7F3FEE",
                        "#C831FE",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -4,
                    FadeOutDuration = 3.9f,
                    FlickerLightsTimeSeries = [
                        -6,
                        +16.5f,
                    ],
                    Lyrics =
                    [
                    ],
                },
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "OnePartiyaUdar",
            Artist = "One-Punch Man",
            Song = "Opening",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.JAPANESE,
            WindUpTimer = 41.27f,
            Bars = 12,
            BeatsOffset = 0.3f,
            ColorTransitionIn = 0.6f,
            ColorTransitionOut = 0.15f,
            ColorTransitionEasing = Easing.InOutExpo,
            Palette = Palette.Parse([
                "#9C3C37",
                "#E9BF5C",

                "#B5E3EA",
                "#662422",

                "#EBC3A8",
                "#AA8238",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -8,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -68.5f,
                -16.5f,
                +30.5f,
                
            ],
            Lyrics =
            [
            ],
        },

        new SelectableTracksGroup()
        {
            Name = "AttentionPls",
            Artist = "Отпетые Мошенники",
            Song = "Обратите внимание",
            Language = Language.RUSSIAN,
            IsExplicit = true,
            Tracks = [
                new CoreAudioTrack()
                {
                    // The two AttentionPls variants match in every setting except Name, including
                    // a WindUpTimer of 39.19 and the shared AttentionPlsLoop.ogg. Each builds its
                    // own pair of TimeSeries objects. The drunkenness curve goes from 0 at +7 to
                    // 0.9 at +12 and back to 0 at +15. The condensation curve goes from 0 at +23
                    // to 0.4 at +28 and back to 0 at +31. The two curves cover separate stretches
                    // of time.
                    Name = "AttentionPls1",
                    FileNameLoop = "AttentionPlsLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 39.19f,
                    Bars = 8,
                    BeatsOffset = 0.3f,
                    ColorTransitionIn = 0.4f,
                    ColorTransitionOut = 0.4f,
                    ColorTransitionEasing = Easing.OutExpo,

                    Palette = Palette.Parse([
                        "#FCEB3C",
                        "#FC3C9D",

                        "#65C7FA",
                        "#89FC8F",

                        "#FEE9E9",
                        "#FCEB3C",

                        "#89FC8F",
                        "#FC3C9D",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -6,
                    FadeOutDuration = 5,
                    FlickerLightsTimeSeries = [
                        -8,
                        +31,
                    ],
                    Lyrics =
                    [
                    ],
                    DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+7, +12, +15],
                        values: [0, .9f, 0]
                    ),
                    CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+23, +28, +31],
                        values: [0, .4f, 0]
                    ),
                },
                new CoreAudioTrack()
                {
                    Name = "AttentionPls2",
                    FileNameLoop = "AttentionPlsLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 39.19f,
                    Bars = 8,
                    BeatsOffset = 0.3f,
                    ColorTransitionIn = 0.4f,
                    ColorTransitionOut = 0.4f,
                    ColorTransitionEasing = Easing.OutExpo,
                    Palette = Palette.Parse([
                        "#FCEB3C",
                        "#FC3C9D",

                        "#65C7FA",
                        "#89FC8F",

                        "#FEE9E9",
                        "#FCEB3C",

                        "#89FC8F",
                        "#FC3C9D",
                    ]),
                    LoopOffset = 0,
                    FadeOutBeat = -6,
                    FadeOutDuration = 5,
                    FlickerLightsTimeSeries = [
                        -8,
                        +31,
                    ],
                    Lyrics =
                    [
                    ],
                    DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+7, +12, +15],
                        values: [0, .9f, 0]
                    ),
                    CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+23, +28, +31],
                        values: [0, .4f, 0]
                    ),
                },

            ],
        },

        new SelectableAudioTrack()
        {
            Name = "BbIXODaHET",
            Artist = "Сплин",
            Song = "Выхода нет",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            WindUpTimer = 40.85f,
            Bars = 8,
            BeatsOffset = 0.3f,
            ColorTransitionIn = 0.7f,
            ColorTransitionOut = 0.3f,
            ColorTransitionEasing = Easing.InOutCubic,
            Palette = Palette.Parse([
                "#E6D58F",
                "#612F7E",

                "#D9783F",
                "#C3411C",

                "#D3B742",
                "#549BDE",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -6,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -32.5f,
                -16.5f,
                +30.5f,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -1,
                    +2,
                    +7,
                    +31,
                ],
                values: [
                    0, 0.4f,
                    0,
                    0,
                ]),
        },

        new SelectableAudioTrack()
        {
            Name = "Whistle",
            Artist = "Flo Rida",
            Song = "Whistle",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 41.27f,
            Bars = 12,
            BeatsOffset = 0,
            ColorTransitionIn = 0.5f,
            ColorTransitionOut = 0.2f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#8DDEDD",
                "#98DE28",
                "#E8DB4B",
                "#F060A8",
                "#EEC263",
                "#725DEB",
            ]),
            LoopOffset = 16,
            FadeOutBeat = -22,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -20,
                +12,
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -16,
                    -15.25f,
                    -12,
                    +9, 15, 16, 18, 21,
                ],
                values: [
                    0,
                    0.7f,
                    0,
                    0, 0.4f, 0.7f, 0.4f, 0,
                ]),
            Lyrics =
            [
                (-40, """
                    Can you blow my whistle, baby, whistle, baby?
                    """),
                (-36, """
                    Can you blow my whistle, baby, whistle, baby? Let me know
                    """),
                (-33.5f, """
                    Girl, I'm gonna show you how to
                    do it
                    """),
                (-30.5f, """
                    Girl, I'm gonna show you how to
                    do it and we start real slow
                    """),
                (-27, """
                    You just put your lips together
                    """),
                (-24, """
                    You just put your lips together and you come real close
                    """),
                (-21, """
                    Can you blow my whistle, baby, whistle, baby?
                    """),
                (-17, """
                    HERE WE GO
                    """),
                (+10, """
                    Yeah, baby, make that whistle
                    """),
                (+12, """
                    Yeah, baby, make that whistle
                    blow oh oh oh
                    """),
                (+15, """
                    Can you blow my whistle, baby, whistle, baby?
                    """),
                (+20, """
                    Can you blow my whistle, baby, whistle, baby? Let me know
                    """),
                (+23, """
                    Girl, I'm gonna show you how to
                    do it
                    """),
                (+28, """
                    Girl, I'm gonna show you how to
                    do it and we start real slow
                    """),
                (+32, """
                    You just put your lips together
                    """),
                (+36, """
                    You just put your lips together and you come real close
                    """),
                (+39, """
                    Can you blow my whistle, baby, whistle, baby?
                    """),
                (46, """
                    HERE
                    """),
                (47, """
                    Here WE
                    """),
                (48, """
                    Here we GO
                    """),
            ],
        },

        new SelectableAudioTrack()
        {
            Name = "ReelGoon",
            Artist = "John Shanks and Sheryl Crow",
            Song = "Real Gone",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 45.15f,
            Bars = 16,
            BeatsOffset = -0.35f,
            ColorTransitionIn = 0.1f,
            ColorTransitionOut = 0.35f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#DE1C31",
                "#F7E26B",

                "#3D3D3D",
                "#FBB040",

                "#ED4E4A",
                "#F0BD37",

                "#E41E2E",
                "#2E2D2B",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -2,
            FadeOutDuration = 2,
            FlickerLightsTimeSeries = [
                -41,
                +61,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [
                    -0.5f, -0.05f,
                    +6, +60, +61,
                ],
                values: [
                    0, 0.5f,
                    0, 0, 0.5f,
                ]),

            GameOverText = "[LIFE SUPPORT: REAL GONE]",
        },

        new SelectableAudioTrack()
        {
            Name = "HighLow",
            Artist = "Nirvana",
            Song = "Smells Like Teen Spirit",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 37.12f,
            Bars = 12,
            BeatsOffset = 0,
            ColorTransitionIn = 0.75f,
            ColorTransitionOut = 0.25f,
            ColorTransitionEasing = Easing.OutExpo,

            Palette = Palette.Parse([
                "#2e2e28",
                "#dfa24d",

                "#2e2e28",
                "#dfa24d",

                "#2e2e28",
                "#dfa24d",

                "#2e2e28",
                "#dfa24d",
            ]),
            LoopOffset = 0,
            FadeOutBeat = -1.5f,
            FadeOutDuration = 1.5f,
            FlickerLightsTimeSeries = [-33, +39],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [-2, -1, +6],
                values: [0, 0.5f, 0]),
            CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [-2, -1, +6],
                values: [0, 0.5f, 0]),
            
            GameOverText = "[LIFE SUPORT: NIRVANA]",
        },

        new SelectableAudioTrack()
        {
            Name = "IkWilJe",
            Artist = "My Chemical Romance",
            Song = "All I Want for Christmas Is You",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            Season = Season.NewYear,

            WindUpTimer = 43.03f,
            Beats = 54,

            BeatsOffset = 0,
            ColorTransitionIn = 0.01f,
            ColorTransitionOut = 0.99f,
            ColorTransitionEasing = Easing.OutExpo,
            Palette = Palette.Parse([
                "#0B6623", // deep forest green
                "#FF2D2D", // vivid red

                "#FFD700", // golden
                "#00BFFF", // deep sky blue

                "#9400D3", // dark violet
                "#00FF7F", // spring green
            ]),
            LoopOffset = 0,
            FadeOutBeat = -14,
            FadeOutDuration = 12,
            FlickerLightsTimeSeries = [
                +31.45f,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [0, 0.25f, 6],
                values: [0, 0.5f, 0]),
            
            GameOverText = "[NEXT YEAR -- DEFINITELY]",
        },

        new SelectableAudioTrack()
        {
            Name = "Paarden",
            Artist = "Элизиум",
            Song = "Три белых коня",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            Season = Season.NewYear,

            WindUpTimer = 36.12f,
            Bars = 8,
            BeatsOffset = 0,
            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.4f,
            ColorTransitionEasing = Easing.OutCubic,
            Palette = Palette.Parse([

                // blue/azure hues
                
                "#F0FBFF",
                "#9ED9FF",

                "#0B95FF",
                "#66C7FF",
                
                "#CAE8FF",
                "#3BB6FF",
                
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                +31.5f,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [0, 0.25f, 6],
                values: [0, 0.5f, 0]),
            
            GameOverText = "[NEXT YEAR -- DEFINITELY]",
        },

        new SelectableAudioTrack()
        {
            Name = "DiscoKapot",
            Artist = "Дискотека Авария",
            Song = "Новогодняя",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.RUSSIAN,
            Season = Season.NewYear,

            WindUpTimer = 30.3f,
            Bars = 8,
            BeatsOffset = 0,

            ColorTransitionIn = 0.25f,
            ColorTransitionOut = 0.6f,
            ColorTransitionEasing = Easing.InOutExpo,
            Palette = Palette.Parse([
                "#0B6623", // deep forest green
                "#FF2D2D", // vivid red

                "#FFD700", // golden
                "#00BFFF", // deep sky blue

                "#9400D3", // dark violet
                "#00FF7F", // spring green
            ]),
            LoopOffset = 0,
            FadeOutBeat = -4,
            FadeOutDuration = 4,
            FlickerLightsTimeSeries = [
                -32, -24, -16,
                +16, +32,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [0, 0.25f, 6],
                values: [0, 0.5f, 0]),
            
            GameOverText = "[NEXT YEAR -- DEFINITELY]",
        },

        new SelectableTracksGroup()
        {
            Name = "PickUpSticks",
            Artist = "t.A.T.u.",
            Song = "Show Me Love",

            Language = Language.ENGLISH,

            Tracks = [
                new CoreAudioTrack()
                {
                    // Both PickUpSticks variants take the PalettePickUpSticks field by reference
                    // and read PickUpSticksLoop.ogg. They differ only in WindUpTimer (38.5 against
                    // 38.47) and in condensation peak heights. This variant's condensation peaks
                    // are 0.6 at +28 and 0.7 at 38; the second variant's are 0.5 and 0.5 at the
                    // same times. Their drunkenness curves match. Each rises from 0 at zero to 0.5
                    // at 0.5 and back to 0 at 3, then from 0 at 32 to 0.3 at 34 and back to 0 at
                    // 40.
                    Name = "PickUpSticks1",
                    FileNameLoop = "PickUpSticksLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 38.5f,
                    Bars = 16,
                    BeatsOffset = 0.2f,
                    ColorTransitionIn = 0.6f,
                    ColorTransitionOut = 0.3f,
                    ColorTransitionEasing = Easing.InOutCubic,
                    Palette = PalettePickUpSticks,
                    LoopOffset = 0,
                    FadeOutBeat = -2,
                    FadeOutDuration = 2,
                    FlickerLightsTimeSeries = [
                        -36,
                        -04,
                        +32,
                    ],
                    Lyrics =
                    [
                    ],
                    DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [0, 0.5f, 3, +32, 34, 40],
                        values: [0, 0.5f, 0, 0, 0.3f, 0]),
                    CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+23, +28, +31, 34, 38, 52],
                        values: [0, 0.6f, 0, 0, 0.7f, 0]),

                    GameOverText = "[LOVE SUPPORT: OFFLINE]",
                },

                new CoreAudioTrack()
                {
                    Name = "PickUpSticks2",
                    FileNameLoop = "PickUpSticksLoop.ogg",
                    AudioType = AudioType.OGGVORBIS,
                    WindUpTimer = 38.47f,
                    Bars = 16,
                    BeatsOffset = 0.2f,
                    ColorTransitionIn = 0.6f,
                    ColorTransitionOut = 0.3f,
                    ColorTransitionEasing = Easing.InOutCubic,
                    Palette = PalettePickUpSticks,
                    LoopOffset = 0,
                    FadeOutBeat = -2,
                    FadeOutDuration = 2,
                    FlickerLightsTimeSeries = [
                        -36,
                        -04,
                        +32,
                    ],
                    Lyrics =
                    [
                    ],
                    DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [0, 0.5f, 3, +32, 34, 40],
                        values: [0, 0.5f, 0, 0, 0.3f, 0]),
                    CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                        times: [+23, +28, +31, 34, 38, 52],
                        values: [0, 0.5f, 0, 0, 0.5f, 0]),

                    GameOverText = "[LOVE SUPPORT: OFFLINE]",
                },
            ],
        },


        new SelectableAudioTrack()
        {
            Name = "TwoFastTuFurious",
            Artist = "t.A.T.u.",
            Song = "Not Gonna Get Us / Нас не догонят",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,

            WindUpTimer = 36.08f,
            Bars = 24,
            BeatsOffset = 0,
            ColorTransitionIn = 0.4f,
            ColorTransitionOut = 0.6f,
            ColorTransitionEasing = Easing.InOutCubic,
            Palette = Palette.Parse([
                "#F0FBFF",
                "#9ED9FF",

                "#0B95FF",
                "#66C7FF",
                
                "#CAE8FF",
                "#3BB6FF",
                
            ]),
            LoopOffset = 48,
            FadeOutBeat = -54,
            FadeOutDuration = 6,
            FlickerLightsTimeSeries = [
                -80,
                -14,
                +34,
                +82,
            ],
            Lyrics =
            [
                (-126, """
                Starting from here,
                let's make a promise
                """),
                (-110, """
                You and me, let's just be honest
                """),
                (-100, """
                We're gonna run,
                nothing can stop us
                """),
                ( -89, """
                Even the night,
                that falls all around us
                """),
                ( -80, """
                Soon there will be
                laughter and voices
                """),
                ( -70, """
                Beyond the clouds,
                over the mountains
                """),
                ( -62, """
                We'll run away,
                on roads that are empty
                """),
                ( -55, """
                Lights from the airfield,
                shining upon you
                """),
                ( -48, """
                Nothing can stop this
                """),
                ( -44, """
                Nothing can stop this,
                not now, I love you
                """),
                ( -40, """
                They're not gonna get us
                """),
                ( -36, """
                They're not gonna get us
                THEY'RE NOT GONNA GET US
                """),

            ],

            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [-48, -47.75f, -42, 0, 0.25f, 6, 48, 48.25f, 54],
                values: [0, 0.5f, 0.00f, 0, 0.5f, 0, 0, 0.5f, 0]),
            CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [-24, -23.75f, -18, 24, 24.25f, 30, 72, 72.25f, 78],
                values: [0, 0.5f, 0.00f, 0, 0.5f, 0, 0, 0.5f, 0]),

            GameOverText = "[ O NOES, THEY GOT US ]",
        },

        new SelectableAudioTrack()
        {
            Name = "Arcane",
            Artist = "Imagine Dragons & J.I.D",
            Song = "Enemy",
            AudioType = AudioType.OGGVORBIS,
            Language = Language.ENGLISH,
            WindUpTimer = 38.28f,
            Bars = 8,
            BeatsOffset = 0,
            ColorTransitionIn = 0.2f,
            ColorTransitionOut = 0.3f,
            ColorTransitionEasing = Easing.InOutExpo,
            Palette = Palette.Parse([
                "#F0FBFF",
                "#0B95FF", 
                "#A8F5E2", // seafoam green
                "#B79BF2", // pastel purple

                "#fed2e1", // cotton candy pink
                
            ]),
            LoopOffset = 0,
            FadeOutBeat = -1.5f,
            FadeOutDuration = 1.5f,
            FlickerLightsTimeSeries = [
                -48.1f,
                -44.1f,
                -16,
                +15.9f,
                +31.9f,
            ],
            Lyrics =
            [
            ],
            DrunknessLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [-48, -47.75f, -44, -43.75f, -36, 0, 0.25f, 6, 8, 8.25f, 14, 16, 16.25f, 22, 24, 24.25f, 30],
                values: [0, 0.5f, 0.20f, 0.5f, 0, 0, 0.4f, 0, 0, 0.4f, 0, 0, 0.4f, 0, 0, 0.4f, 0]),
            CondensationLoopOffsetTimeSeries = new TimeSeries<float>(
                times: [+24, +24.25f, +30],
                values: [0, 0.5f, 0]),
            
            GameOverText = "[LIFE SUPPORT: HEXTECH]",
        }

    ];
}
