/*
 * Binds the mod's settings to a BepInEx config file, registers matching LethalConfig menu items,
 * and exposes the values as static state that other code reads. The constructor binds the general
 * options and then runs the section setup helpers. It then builds one weight slider per enabled
 * track, grouped by language, with a toggle button for each language. Palette and timing entries
 * feed private static override fields through SettingChanged handlers. OverrideCurrentTrack wraps
 * the playing track in a proxy whose getters read those fields on every access, and the Load
 * buttons copy that track's values back into the entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using BepInEx.Configuration;
using LethalConfig;
using LethalConfig.ConfigItems;
using LethalConfig.ConfigItems.Options;
using UnityEngine;

namespace MuzikaGromche
{
    /// <summary>
    /// The static properties stay null until an instance is constructed, because only the
    /// constructor and its helpers assign them.
    /// </summary>
    class Config
    {
        /// <summary>
        /// Volume slider bounds, passed to Bind as an AcceptableValueRange so that stored values
        /// are clamped into 0.2 to 0.5.
        /// </summary>
        private const float VolumeDefault = 0.35f;
        private const float VolumeMin = 0.2f;
        private const float VolumeMax = 0.5f;

        public static ConfigEntry<bool> ReduceVFXAndHideLyrics { get; private set; }

        public static ConfigEntry<float> AudioOffset { get; private set; }

        public static ConfigEntry<bool> SkipExplicitTracks { get; private set; }

        public static ConfigEntry<bool> OverrideSpawnRates { get; private set; }

        /// <summary>
        /// Plain bools rather than entries: they are mirrored from their config entries by the
        /// handlers in SetupEntriesToSkipWinding and SetupEntriesForVanillaCompatMode.
        /// </summary>
        public static bool ShouldSkipWindingPhase { get; private set; }
        public static bool VanillaCompatMode { get; private set; }

        public static ConfigEntry<float> Volume { get; private set; }

        /// <summary>
        /// The setup helpers run before the track loop, and each track's Weight entry is created
        /// here, so Weight stays null for any track that is not enabled.
        /// </summary>
        internal Config(ConfigFile configFile)
        {
            OverrideSpawnRates = configFile.Bind(
                "General",
                "Override Spawn Rates",
                true,
                "Deviate from vanilla spawn rates to experience content of this mod more often."
            );
            LethalConfigManager.AddConfigItem(
                new BoolCheckBoxConfigItem(OverrideSpawnRates, requiresRestart: false)
            );
            ReduceVFXAndHideLyrics = configFile.Bind(
                "General",
                "Reduce Visual Effects, Hide Lyrics",
                false,
                "Reduce intensity of certain visual effects, hide lyrics in the HUD tooltip when you hear the music."
            );
            LethalConfigManager.AddConfigItem(
                new BoolCheckBoxConfigItem(ReduceVFXAndHideLyrics, requiresRestart: false)
            );
            SkipExplicitTracks = configFile.Bind(
                "General",
                "Skip Explicit Tracks",
                false,
                "When choosing tracks at random, skip the ones with Explicit Content/Lyrics."
            );
            LethalConfigManager.AddConfigItem(
                new BoolCheckBoxConfigItem(SkipExplicitTracks, requiresRestart: false)
            );
            Volume = configFile.Bind(
                section: "General",
                key: "Volume",
                defaultValue: VolumeDefault,
                new ConfigDescription("Volume of music played by this mod.", new AcceptableValueRange<float>(VolumeMin, VolumeMax))
            );
            LethalConfigManager.AddConfigItem(
                new FloatSliderConfigItem(Volume, requiresRestart: false)
            );

            // Bound with a range of -0.5 to 0.5 seconds but excluded from LethalConfig's automatic
            // item generation, and no explicit item is added for it here.
            AudioOffset = configFile.Bind(
                "General",
                "Audio Offset",
                defaultValue: 0.0f,
                new ConfigDescription(
                    "Adjust audio offset (in seconds).\n\nIf you are playing with Bluetooth headphones and experiencing a visual desync, try setting this to about negative 0.2.\n\nIf your video output has high latency (like a long HDMI cable etc.), try positive values instead.",
                    new AcceptableValueRange<float>(-0.5f, 0.5f)
                )
            );
            LethalConfigManager.SkipAutoGenFor(AudioOffset);

            SetupEntriesForGameOverText(configFile);
            SetupEntriesForScreenFilters(configFile);
            SetupEntriesToSkipWinding(configFile);
            SetupEntriesForPaletteOverride(configFile);
            SetupEntriesForTimingsOverride(configFile);
            SetupEntriesForVanillaCompatMode(configFile);

            // A list of distinct supported languages
            var weightRange = new AcceptableValueRange<int>(0, 100);
            // Tracks which languages already have a toggle button, so each language gets exactly
            // one, registered just before the first weight slider of its section.
            HashSet<Language> displayedLanguages = [];
            foreach (var track in Plugin.Tracks)
            {
                // Disabled tracks get neither a weight entry nor a toggle button, and their Weight
                // stays null.
                if (!track.Enabled)
                {
                    continue;
                }
                var lang = track.Language;
                // Every enabled track of the same language shares this section name.
                var lang_section = $"Tracks.{lang.Short}";
                if (!displayedLanguages.Contains(lang))
                {
                    displayedLanguages.Add(lang);
                    var buttonName = $"Toggle all {lang.Full} tracks";
                    var buttonDescription = "Toggle all tracks in this section ON or OFF. Effective immediately.";
                    var buttonText = "Toggle";
                    // The closure captures lang and rereads Plugin.Tracks on each click, so it
                    // acts on the weights as they are at click time rather than at startup.
                    BaseConfigItem langToggler = new GenericButtonConfigItem(lang_section, buttonName, buttonDescription, buttonText, () =>
                    {
                        var langTracks = Plugin.Tracks.Where(t => t.Language.Equals(lang)).ToList();
                        // Toggle rule: if every track of the language is unset or at zero, all are
                        // set to 50; otherwise all are set to 0. Example: weights 30, 0, 0 become
                        // 0, 0, 0, and weights 0, 0, 0 become 50, 50, 50.
                        int newWeight = langTracks.All(t => t.Weight == null || t.Weight.Value == 0) ? 50 : 0;
                        foreach (var track in langTracks)
                        {
                            // Tracks of this language that were skipped as disabled have no entry
                            // and are left alone.
                            if (track.Weight != null)
                            {
                                track.Weight.Value = newWeight;
                            }
                        }
                    });
                    LethalConfigManager.AddConfigItem(langToggler);
                }
                // Each optional hint carries its own blank-line separator, or is an empty string,
                // so the description never gets doubled gaps.
                var seasonHint = track.Season is { } season ? $"This is seasonal content for {season.Name}.\n\n" : "";
                var explicitHint = track.IsExplicit ? "Explicit Content/Lyrics!\n\n" : "";
                var description = $"Song: {track.Song} by {track.Artist}\n\nLanguage: {lang.Full}\n\n{seasonHint}{explicitHint}Random (relative) chance of selecting this track.\n\nSet to zero to effectively disable the track.";
                // Keyed by the language section and the track name, default 50 within 0 to 100;
                // the track itself is passed as the description's tag.
                track.Weight = configFile.Bind(
                    new ConfigDefinition(lang_section, track.Name),
                    defaultValue: 50,
                    new ConfigDescription(description, weightRange, track)
                );
                BaseConfigItem weightItem = new IntSliderConfigItem(track.Weight, requiresRestart: false);
                LethalConfigManager.AddConfigItem(weightItem);
            }
        }

        /// <summary>
        /// Binds the checkbox and mirrors it into ShouldSkipWindingPhase; the immediate UpdateValue
        /// call loads the stored value, because SettingChanged covers only later edits.
        /// </summary>
        private void SetupEntriesToSkipWinding(ConfigFile configFile)
        {
            var entry = configFile.Bind(
                "General",
                "Skip Winding Phase",
                false,
                "Skip most of the wind-up/intro music.\n\nUse this option to test your Loop audio segment.\n\nDoes not work in Vanilla Compat Mode."
            );
            var item = new BoolCheckBoxConfigItem(entry, requiresRestart: false);
            LethalConfigManager.AddConfigItem(item);
            entry.SettingChanged += (sender, args) => UpdateValue();
            UpdateValue();

            void UpdateValue()
            {
                ShouldSkipWindingPhase = entry.Value;
            }
        }

        /// <summary>
        /// Same pattern as SetupEntriesToSkipWinding, mirrored into VanillaCompatMode.
        /// </summary>
        private void SetupEntriesForVanillaCompatMode(ConfigFile configFile)
        {
            var entry = configFile.Bind(
                "General",
                "Vanilla Compat Mode",
                false,
                "DO NOT ENABLE! Disables networking / synchronization!\n\nKeep vanilla wind-up timer, select tracks whose timer is close to vanilla.\n\nMay cause the audio to start playing earlier or later.\n\nIf you join a vanilla host you are always in compat mode."
            );
            var item = new BoolCheckBoxConfigItem(entry, requiresRestart: false);
            LethalConfigManager.AddConfigItem(item);
            entry.SettingChanged += (sender, args) => UpdateValue();
            UpdateValue();

            void UpdateValue()
            {
                VanillaCompatMode = entry.Value;
            }
        }

        /// <summary>
        /// Palette section: a size slider and eight hex colour entries, any change to which
        /// rebuilds PaletteOverride through ReadCustomPalette, plus a button that copies the
        /// current track's palette into them.
        /// </summary>
        private void SetupEntriesForPaletteOverride(ConfigFile configFile)
        {
            // Declared before the local functions that capture it, and assigned before
            // ReadCustomPalette first runs.
            ConfigEntry<int>? customPaletteSizeEntry = null;
            var customPaletteEntries = new ConfigEntry<string>[8];

            var loadConfig = new GenericButtonConfigItem("Palette", "Load Palette from the Current Track", "Override custom palette with the built-in palette of the current track.", "Load", LoadCurrentTrackPalette);
            LethalConfigManager.AddConfigItem(loadConfig);

            customPaletteSizeEntry = configFile.Bind("Palette", "Palette Size", 0, new ConfigDescription("Number of colors in the custom palette.\n\nIf set to non-zero, custom palette overrides track's own built-in palette.", new AcceptableValueRange<int>(0, 8)));
            LethalConfigManager.AddConfigItem(new IntSliderConfigItem(customPaletteSizeEntry, false));
            // Both size changes and colour changes re-read the whole palette from scratch.
            customPaletteSizeEntry.SettingChanged += (_, _) => ReadCustomPalette();

            for (int i = 0; i < 8; i++)
            {
                // Copy of the loop variable, so each closure and slot refers to its own index.
                var index = i;
                var name = $"Custom Color {index + 1}";
                var entry = configFile.Bind("Palette", name, "#FFFFFF", "Choose color for the custom palette");
                customPaletteEntries[index] = entry;
                LethalConfigManager.AddConfigItem(new HexColorInputFieldConfigItem(entry, false));
                entry.SettingChanged += (_, _) => ReadCustomPalette();
            }

            // Initial read, so that a palette saved in the config file applies before any setting
            // changes.
            ReadCustomPalette();

            void LoadCurrentTrackPalette()
            {
                // With no current track yet, the default palette is loaded instead.
                var palette = CurrentTrack?.Palette ?? Palette.DEFAULT;
                var colors = palette.Colors;
                var count = Math.Min(colors.Count(), 8);
                // Each assignment here may raise SettingChanged and rerun ReadCustomPalette, so
                // the override ends up reflecting the state after the last colour write.
                customPaletteSizeEntry.Value = colors.Count();
                for (int i = 0; i < 8; i++)
                {
                    // Slots beyond the palette are reset to white. Example: a three-colour palette
                    // fills slots 1 to 3 and writes #FFFFFF into slots 4 to 8.
                    var color = i < count ? colors[i] : Color.white;
                    var htmlColor = "#" + ColorUtility.ToHtmlStringRGB(color);
                    customPaletteEntries[i].Value = htmlColor;
                }
            }

            void ReadCustomPalette()
            {
                var size = customPaletteSizeEntry.Value;
                // Size 0 turns the override off; sizes above 8 are treated the same way, because
                // only eight colour entries exist.
                if (size == 0 || size > 8)
                {
                    PaletteOverride = null;
                }
                else
                {
                    // Only the first size entries are parsed. Example: size 2 reads Custom Color 1
                    // and 2 and ignores the rest.
                    var hexColors = customPaletteEntries.Select(entry => entry.Value).Take(size).ToArray();
                    try
                    {
                        PaletteOverride = Palette.Parse(hexColors);
                    }
                    catch (FormatException e)
                    {
                        // A malformed hex string logs the error and clears the override, so the
                        // track's own palette is used.
                        Plugin.Log.LogError($"Unable to parse palette: {e}");
                        PaletteOverride = null;
                    }
                }
            }
        }

        /// <summary>
        /// Timings section: each entry is registered with a loader, which copies a value from a
        /// track, and an applier, which turns the entry into an override field. Both are kept in
        /// entries so that the Load button and the Override Timings checkbox can run them all.
        /// </summary>
        private void SetupEntriesForTimingsOverride(ConfigFile configFile)
        {
            var fractionRange = new AcceptableValueRange<float>(.0f, 1.0f);
            // some lists to enable Load callback work
            List<(Action<IAudioTrack>, Action)> entries = [];

            // Captured by the applier closures, and assigned before any of them are registered or
            // can fire.
            ConfigEntry<bool>? overrideTimingsEntry = null;

            // some placeholders to use inside the callback
            ConfigEntry<float>? fadeOutBeatEntry = null;
            ConfigEntry<float>? fadeOutDurationEntry = null;
            ConfigEntry<string>? flickerStrEntry = null;
            ConfigEntry<string>? lyricsStrEntry = null;
            ConfigEntry<string>? drunkStrEntry = null;
            ConfigEntry<string>? condensationStrEntry = null;
            ConfigEntry<float>? beatOffsetEntry = null;
            ConfigEntry<float>? colorTransitionInEntry = null;
            ConfigEntry<float>? colorTransitionOutEntry = null;
            ConfigEntry<string>? colorTransitionEasingEntry = null;

            var loadConfig = new GenericButtonConfigItem(
                "Timings",
                "Load Timings from the Current Track",
                "Override custom timings with the built-in timings of the current track.",
                "Load",
                LoadTimingsFromCurrentTrack
            );
            LethalConfigManager.AddConfigItem(loadConfig);
            // Toggling this reruns every applier, which publishes entry values as overrides when
            // checked and nulls when unchecked.
            overrideTimingsEntry = configFile.Bind("Timings", "Override Timings", false, "If checked, custom timings override track's own built-in timings.");
            LethalConfigManager.AddConfigItem(new BoolCheckBoxConfigItem(overrideTimingsEntry, false));
            overrideTimingsEntry.SettingChanged += (_, _) => TimingsChanged();

            fadeOutBeatEntry = configFile.Bind("Timings", "Fade Out Beat", 0.0f, new ConfigDescription("The beat at which to start fading out", new AcceptableValueRange<float>(-1000, 0)));
            fadeOutDurationEntry = configFile.Bind("Timings", "Fade Out Duration", 0.0f, new ConfigDescription("Duration of fading out", new AcceptableValueRange<float>(0, 10)));
            // These text entries default to empty strings; their appliers parse them, and text
            // that does not parse yields a null override.
            flickerStrEntry = configFile.Bind("Timings", "Flicker Lights Time Series", "", "Time series of loop offset beats when to flicker the lights.");
            lyricsStrEntry = configFile.Bind("Timings", "Lyrics Time Series", "", "Time series of loop offset beats when to show lyrics lines.");
            drunkStrEntry = configFile.Bind("Timings", "Drunkness", "", "Time series of loop offset beats which are keyframes for the drunkness effect. Format: 'time1: value1, time2: value2");
            condensationStrEntry = configFile.Bind("Timings", "Helmet Condensation Drops", "", "Time series of loop offset beats which are keyframes for the Helmet Condensation Drops effect. Format: 'time1: value1, time2: value2");
            beatOffsetEntry = configFile.Bind("Timings", "Beats Offset", 0.0f, new ConfigDescription("How much to offset the whole beat. More is later", new AcceptableValueRange<float>(-0.5f, 0.5f)));
            colorTransitionInEntry = configFile.Bind("Timings", "Color Transition In", 0.25f, new ConfigDescription("Fraction of a beat *before* the whole beat when the color transition should start.", fractionRange));
            colorTransitionOutEntry = configFile.Bind("Timings", "Color Transition Out", 0.25f, new ConfigDescription("Fraction of a beat *after* the whole beat when the color transition should end.", fractionRange));
            // Restricted to the names in Easing.AllNames, with Easing.Linear as the default.
            colorTransitionEasingEntry = configFile.Bind("Timings", "Color Transition Easing", Easing.Linear.Name, new ConfigDescription("Interpolation/easing method to use for color transitions", new AcceptableValueList<string>(Easing.AllNames)));

            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(fadeOutBeatEntry, false));
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(fadeOutDurationEntry, false));
            LethalConfigManager.AddConfigItem(new TextInputFieldConfigItem(flickerStrEntry, false));
            LethalConfigManager.AddConfigItem(new TextInputFieldConfigItem(lyricsStrEntry, false));
            LethalConfigManager.AddConfigItem(new TextInputFieldConfigItem(drunkStrEntry, false));
            LethalConfigManager.AddConfigItem(new TextInputFieldConfigItem(condensationStrEntry, false));
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(beatOffsetEntry, false));
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(colorTransitionInEntry, false));
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(colorTransitionOutEntry, false));
            LethalConfigManager.AddConfigItem(new TextDropDownConfigItem(colorTransitionEasingEntry, false));

            // Registers the loader and applier pairs; LoadTimingsFromCurrentTrack and
            // TimingsChanged visit them in this order.
            AddOptionalValueOverride(fadeOutBeatEntry, t => t.FadeOutBeat, x => FadeOutBeatOverride = x);
            AddOptionalValueOverride(fadeOutDurationEntry, t => t.FadeOutDuration, x => FadeOutDurationOverride = x);
            AddOptionalArrayOverride(flickerStrEntry, t => t.FlickerLightsTimeSeries, xs => FlickerLightsTimeSeriesOverride = xs, ParseFloat, true);
            AddOptionalArrayOverride(lyricsStrEntry, t => t.LyricsTimeSeries, xs => LyricsTimeSeriesOverride = xs, ParseFloat, true);
            AddOptionalTimeSeriesOverride(drunkStrEntry, t => t.DrunknessLoopOffsetTimeSeries, xs => DrunknessLoopOffsetTimeSeriesOverride = xs, ParseFloat, FormatFloat);
            AddOptionalTimeSeriesOverride(condensationStrEntry, t => t.CondensationLoopOffsetTimeSeries, xs => CondensationLoopOffsetTimeSeriesOverride = xs, ParseFloat, FormatFloat);
            AddOptionalValueOverride(beatOffsetEntry, t => t.BeatsOffset, x => BeatsOffsetOverride = x);
            AddOptionalValueOverride(colorTransitionInEntry, t => t.ColorTransitionIn, x => ColorTransitionInOverride = x);
            AddOptionalValueOverride(colorTransitionOutEntry, t => t.ColorTransitionOut, x => ColorTransitionOutOverride = x);
            AddOptionalReferenceOverride(colorTransitionEasingEntry, t => t.ColorTransitionEasing.Name, x => ColorTransitionEasingOverride = x);

            // Shared core. The SettingChanged handler runs this entry's applier alone. The stored
            // loader writes the track's value into the entry, or the entry's default when no track
            // is current, and a changed value then reaches the override through that handler.
            void AddOverride<T>(ConfigEntry<T> entry, Func<IAudioTrack, T> getter, Action applier)
            {
                entry.SettingChanged += (_, _) => applier();
                entries.Add((_track =>
                {
                    entry.Value = _track == null ? (T)entry.DefaultValue : getter(_track);
                }, applier));
            }
            // For value types, the override is the entry's value while Override Timings is checked
            // and null otherwise.
            void AddOptionalValueOverride<T>(ConfigEntry<T> entry, Func<IAudioTrack, T> getter, Action<T?> setter) where T : struct
            {
                AddOverride(entry, getter, () => setter(overrideTimingsEntry.Value ? entry.Value : null));
            }
            // Same gating for reference types; used only for the easing name.
            void AddOptionalReferenceOverride<T>(ConfigEntry<T> entry, Func<IAudioTrack, T> getter, Action<T?> setter) where T : class
            {
                AddOverride(entry, getter, () => setter(overrideTimingsEntry.Value ? entry.Value : null));
            }
            // Array entries are stored as comma-separated text, and the loader formats the track's
            // array with the invariant culture.
            void AddOptionalArrayOverride<T>(ConfigEntry<string> entry, Func<IAudioTrack, T[]> getter, Action<T[]?> setter, Func<string, T> parser, bool sort = false) where T : struct
            {
                string FormatArray(T[] xs) => string.Join(", ", xs.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
                AddOverride(entry, (IAudioTrack track) => FormatArray(getter(track)), () =>
                {
                    // The applier normalises the text by writing the formatted result back into
                    // the entry. Example: '3,1.5' parses and sorts to [1.5, 3] and is rewritten as
                    // '1.5, 3'. Text that does not parse leaves the entry untouched and passes
                    // null.
                    var overridable = ParseArray(entry.Value, parser, sort);
                    if (overridable != null)
                    {
                        entry.Value = FormatArray(overridable);
                    }
                    setter(overrideTimingsEntry.Value ? overridable : null);
                });
            }
            // Time series entries hold 'beat: value' pairs. The applier reparses the text,
            // rewrites the entry in canonical form and publishes the series only while Override
            // Timings is checked.
            void AddOptionalTimeSeriesOverride<T>(ConfigEntry<string> entry, Func<IAudioTrack, TimeSeries<T>> getter, Action<TimeSeries<T>?> setter, Func<string, T> parser, Func<T, string> formatter)
            {
                AddOverride(entry, (IAudioTrack track) =>
                {
                    var ts = getter(track);
                    return FormatTimeSeries(ts, formatter);
                }, () =>
                {
                    TimeSeries<T>? overridable = ParseTimeSeries(entry.Value, parser);
                    if (overridable is { } ts)
                    {
                        entry.Value = FormatTimeSeries(ts, formatter);
                    }
                    setter(overrideTimingsEntry.Value ? overridable : null);
                });
            }

            // the timings' text reads the same in every locale
            static float ParseFloat(string str) => float.Parse(str, CultureInfo.InvariantCulture);
            static string FormatFloat(float value) => value.ToString(CultureInfo.InvariantCulture);

            // Runs every loader with the track last passed to OverrideCurrentTrack; before any
            // track is set, that track is null, which resets the entries to their defaults.
            void LoadTimingsFromCurrentTrack()
            {
                foreach (var (trackApplier, _) in entries)
                {
                    trackApplier(CurrentTrack);
                }
            }

            // Runs every applier so that the override fields follow the current Override Timings
            // state.
            void TimingsChanged()
            {
                foreach (var (_, memberValueApplier) in entries)
                {
                    memberValueApplier();
                }
            }
        }

        /// <summary>
        /// Game Over section: a text entry and a button that plays the animation with the entry's
        /// current text. The coroutine runs on HUDManager.Instance, so that instance must exist
        /// when the button is clicked.
        /// </summary>
        private void SetupEntriesForGameOverText(ConfigFile configFile)
        {
            // stuff for the "Test game over text 3 times" button
            var gameOverTextConfigEntry = configFile.Bind("Game Over", "Game Over Text", "[ MUZIKA: GROMCHE ]", "Custom Game Over text to show.");
            LethalConfigManager.AddConfigItem(new GenericButtonConfigItem("Game Over", "Game Over Animation", "Run Death Screen / Game Over animation 3 times.", "Trigger", () =>
            {
                HUDManager.Instance.StartCoroutine(AnimateGameOverText(gameOverTextConfigEntry.Value));
            }));
            LethalConfigManager.AddConfigItem(new TextInputFieldConfigItem(gameOverTextConfigEntry, false));
        }

        /// <summary>
        /// Waits one second, then three times sets the text, triggers gameOver, holds five seconds,
        /// triggers revive and waits one more second. That is about 19 seconds in total before the
        /// text is cleared.
        /// </summary>
        private static IEnumerator AnimateGameOverText(string text)
        {
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < 3; i++)
            {
                DeathScreenGameOverTextManager.SetText(text);
                HUDManager.Instance.gameOverAnimator.SetTrigger("gameOver");
                yield return new WaitForSeconds(5f);
                HUDManager.Instance.gameOverAnimator.SetTrigger("revive");
                yield return new WaitForSeconds(1f);
            }
            DeathScreenGameOverTextManager.Clear();
        }

        /// <summary>
        /// Screen Filters section: the sliders write into ScreenFiltersManager only from
        /// SettingChanged, so stored values are not pushed at startup.
        /// </summary>
        private void SetupEntriesForScreenFilters(ConfigFile configFile)
        {
            // section "Screen Filters"
            var drunkConfigEntry = configFile.Bind("Screen Filters", "Drunkness Level", 0.0f, "Override drunkness level in Screen Filters Manager.");
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(drunkConfigEntry, false));
            drunkConfigEntry.SettingChanged += (sender, args) => {
                ScreenFiltersManager.Drunkness = drunkConfigEntry.Value;
            };
            var condensationConfigEntry = configFile.Bind("Screen Filters", "Condensation Level", 0.0f, "Override drunkness level in Screen Filters Manager.");
            // The menu limits this slider to 0 to 0.27 through its options, rather than through an
            // acceptable value range on the entry.
            LethalConfigManager.AddConfigItem(new FloatSliderConfigItem(condensationConfigEntry, new FloatSliderOptions
            {
                Min = 0,
                Max = 0.27f,
                RequiresRestart = false,
            }));
            condensationConfigEntry.SettingChanged += (sender, args) => {
                ScreenFiltersManager.HelmetCondensationDrops = condensationConfigEntry.Value;
            };
        }

        // OVERRIDE VALUES

        /// No guarantees the values don't change later.
        /// Initialized by `OverrideCurrentTrack`.
        private static IAudioTrack? CurrentTrack;

        // Values can be set to `null` to defer to `CurrentTrack`.
        private static float? BeatsOffsetOverride;
        private static float? FadeOutBeatOverride;
        private static float? FadeOutDurationOverride;
        private static float? ColorTransitionInOverride;
        private static float? ColorTransitionOutOverride;
        private static string? ColorTransitionEasingOverride;
        private static float[]? FlickerLightsTimeSeriesOverride;
        private static float[]? LyricsTimeSeriesOverride;
        private static TimeSeries<float>? DrunknessLoopOffsetTimeSeriesOverride;
        private static TimeSeries<float>? CondensationLoopOffsetTimeSeriesOverride;
        private static Palette? PaletteOverride;

        /// <summary>
        /// Proxy whose explicit interface getters prefer the static override fields and fall back
        /// to the wrapped track. Because they read the fields on each call, later config changes
        /// also affect wrappers that were already handed out.
        /// </summary>
        private class AudioTrackWithConfigOverride : ProxyAudioTrack, IAudioTrack
        {
            public AudioTrackWithConfigOverride(IAudioTrack track)
                : base(track)
            { }

            #region Getters impl

            float IAudioTrack.BeatsOffset => BeatsOffsetOverride ?? Track.BeatsOffset;
            float IAudioTrack.FadeOutBeat => FadeOutBeatOverride ?? Track.FadeOutBeat;
            float IAudioTrack.FadeOutDuration => FadeOutDurationOverride ?? Track.FadeOutDuration;
            float IAudioTrack.ColorTransitionIn => ColorTransitionInOverride ?? Track.ColorTransitionIn;
            float IAudioTrack.ColorTransitionOut => ColorTransitionOutOverride ?? Track.ColorTransitionOut;
            /// <summary>
            /// The easing override is stored as a name and looked up again on every read.
            /// </summary>
            Easing IAudioTrack.ColorTransitionEasing => ColorTransitionEasingOverride != null ? Easing.FindByName(ColorTransitionEasingOverride) : Track.ColorTransitionEasing;
            float[] IAudioTrack.FlickerLightsTimeSeries => FlickerLightsTimeSeriesOverride ?? Track.FlickerLightsTimeSeries;
            float[] IAudioTrack.LyricsTimeSeries => LyricsTimeSeriesOverride ?? Track.LyricsTimeSeries;
            TimeSeries<float> IAudioTrack.DrunknessLoopOffsetTimeSeries => DrunknessLoopOffsetTimeSeriesOverride ?? Track.DrunknessLoopOffsetTimeSeries;
            TimeSeries<float> IAudioTrack.CondensationLoopOffsetTimeSeries => CondensationLoopOffsetTimeSeriesOverride ?? Track.CondensationLoopOffsetTimeSeries;
            Palette IAudioTrack.Palette => PaletteOverride ?? Track.Palette;

            #endregion
        }

        /// <summary>
        /// Records the track as CurrentTrack for the Load buttons and returns it wrapped; only the
        /// wrapper applies the overrides.
        /// </summary>
        internal static IAudioTrack OverrideCurrentTrack(IAudioTrack track)
        {
            CurrentTrack = track;
            return new AudioTrackWithConfigOverride(track);
        }

        /// <summary>
        /// Parses a time series from its string representation.
        /// </summary>
        /// <typeparam name="T">The type of the time series values</typeparam>
        /// <param name="str">The string representation of the time series. Example: `0: 123, 123: 456`</param>
        /// <param name="parser">A function that converts a string to a value of type T</param>
        /// <returns>The parsed time series, or null if  could not be parsed</returns>
        internal static TimeSeries<T>? ParseTimeSeries<T>(string str, Func<string, T> parser)
        {
            // Any exception from splitting, parsing or building the series is caught, logged and
            // turned into null.
            try
            {
                if (string.IsNullOrWhiteSpace(str))
                {
                    return null;
                }
                var beats = new List<float>();
                var values = new List<T>();

                // Example: '0: 1, 4: 0.5' splits into '0: 1' and ' 4: 0.5', giving beats [0, 4]
                // and values parsed from '1' and '0.5'. Blank pieces, such as the one after a
                // trailing comma, are skipped.
                var lines = str.Split(",");
                foreach (var line in lines)
                {
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }
                    var pair = line.Split(":");
                    if (pair.Length != 2)
                    {
                        throw new FormatException($"Pair must be separated by exactly one semicolon: '{line}'");
                    }

                    // Beats are always parsed as invariant-culture floats; only the values go
                    // through the supplied parser.
                    var beat = float.Parse(pair[0].Trim(), CultureInfo.InvariantCulture);
                    var value = parser(pair[1].Trim());
                    beats.Add(beat);
                    values.Add(value);
                }
                var ts = new TimeSeries<T>(beats.ToArray(), values.ToArray());
                return ts;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError($"Unable to parse time series: {e}");
                return null;
            }
        }

        /// <summary>
        /// Formats a time series into its string representation.
        /// <remarks>Round trip is guaranteed to be lossless if formatter function itself is lossless</remarks>
        /// </summary>
        internal static string FormatTimeSeries<T>(TimeSeries<T> ts, Func<T, string> formatter)
        {
            // Pairs are joined with ', ' and no trailing separator, in the form ParseTimeSeries
            // reads. Example: beats [0, 4] with values 1 and 0.5 produce '0: 1, 4: 0.5'.
            var builder = new StringBuilder();
            for (int i = 0; i < ts.Length; i++)
            {
                var beat = ts.Beats[i];
                var value = formatter(ts.Values[i]);
                // Invariant formatting keeps the beat's decimal separator a dot in any locale,
                // matching the invariant parse.
                builder.Append(FormattableString.Invariant($"{beat}: {value}"));
                if (i != ts.Length - 1)
                {
                    builder.Append(", ");
                }
            }
            Plugin.Log.LogDebug($"format time series {ts} {builder}");
            return builder.ToString();
        }

        /// <summary>
        /// Parses an array from a string representation.
        /// </summary>
        /// <typeparam name="T">The type of the array elements</typeparam>
        /// <param name="str">The string representation of the array. Example: `123, 456`</param>
        /// <param name="parser">A function that converts a string to a value of type T</param>
        /// <returns>The parsed array, or null if  could not be parsed</returns>
        internal static T[]? ParseArray<T>(string str, Func<string, T> parser, bool sort = false) where T : struct
        {
            try
            {
                // Spaces are removed before splitting, so '1, 2' and '1,2' parse the same, and the
                // result is sorted ascending. An empty string leaves one empty piece, which
                // ParseFloat rejects, so the catch returns null.
                var xs = str.Replace(" ", "").Split(",").Select(parser).ToArray();
                Array.Sort(xs);
                return xs;
            }
            catch (Exception e)
            {
                Plugin.Log.LogError($"Unable to parse array: {e}");
                return null;
            }
        }

    }
}
