/*
 * Checks palette arithmetic, easing endpoints and lookup by name, time-series and array config
 * parsing, the New Year season window, and what a malformed colour override does. It runs in the
 * loaded game. The reset after each test puts config entries back to their defaults, so the slider
 * and colour set here do not reach other tests.
 */
using System;
using System.Linq;
using LethalConfig.ConfigItems;
using UnityEngine;
using Xunit;

namespace MuzikaGromche.Tests;

/// <summary>Palette, easing, config parsing and seasons; a game test because the parsers log through Plugin.Log.</summary>
public class ModelTests : GameTest
{
    private static readonly Color Red = new(1, 0, 0), Green = new(0, 1, 0), Blue = new(0, 0, 1);

    [Fact]
    public void Config_MalformedColour_LeavesTheTracksOwnPalette()
    {
        var track = Plugin.FindTrackNamed("Arcane")!;
        var overridden = Config.OverrideCurrentTrack(track);
        TestGame.Item<IntSliderConfigItem>("Palette", "Palette Size").Value = 2;
        TestGame.Item<HexColorInputFieldConfigItem>("Palette", "Custom Color 1").Value = "#GG0000";
        // The override must still hold the very same palette object the track owns, not a changed
        // or rebuilt copy.
        Assert.Same(track.Palette, overridden.Palette);
    }

    [Fact]
    public void Palette_Combines()
    {
        var rg = new Palette(Red, Green);
        var b = new Palette(Blue);
        // Here + appends one palette to another, * repeats the whole list, and Stretch repeats
        // each colour in place. Use hands the palette to the function, so b + rg puts Blue first.
        Assert.Equal([Red, Green, Blue], (rg + b).Colors);
        Assert.Equal([Red, Green, Red, Green], (rg * 2).Colors);
        Assert.Equal([Red, Red, Red, Green, Green, Green], rg.Stretch(3).Colors);
        Assert.Equal([Blue, Red, Green], b.Use(p => p + rg).Colors);
    }

    [Fact]
    public void Easing_EndsAtZeroAndOneAndIsFoundByName()
    {
        Assert.All(Easing.All, easing =>
        {
            Assert.Equal(0f, easing.Eval(0), 5);
            Assert.Equal(1f, easing.Eval(1), 5);
            Assert.Same(easing, Easing.FindByName(easing.Name));
        });
    }

    [Theory]
    [InlineData("8: 0, 0: 0.5", "0: 0.5, 8: 0")] // kept in beat order
    [InlineData("-2:1,, 4 : 0.25,", "-2: 1, 4: 0.25")]
    [InlineData("0: 1: 2", null)]
    [InlineData("x: 1", null)]
    [InlineData(" ", null)]
    public void Config_TimeSeriesRoundTrips(string text, string? expected)
    {
        var series = Config.ParseTimeSeries(text, float.Parse);
        // A null expected value means the whole text is rejected. Empty entries and spaces around
        // the colon are accepted, and an entry with two colons rejects everything.
        Assert.Equal(expected, series is null ? null : Config.FormatTimeSeries(series, f => f.ToString()));
    }

    [Theory]
    [InlineData("3, 1,2.5", "1, 2.5, 3")]
    [InlineData("1, x", null)]
    public void Config_ParseArraySortsOrGivesNull(string text, string? expected)
    {
        // One element that does not parse turns the whole result into null rather than dropping
        // that element.
        var xs = Config.ParseArray(text, float.Parse, sort: true);
        Assert.Equal(expected, xs is null ? null : string.Join(", ", xs));
    }

    [Theory]
    [InlineData(2023, 12, 9, false)]
    [InlineData(2023, 12, 10, true)]
    [InlineData(2024, 1, 15, true)]
    [InlineData(2024, 2, 29, true)]
    [InlineData(2024, 3, 1, false)]
    public void Season_NewYearEdges(int year, int month, int day, bool active)
    {
        var date = new DateTime(year, month, day);
        // The season runs from 10 December through the end of February, leap day included.
        Assert.Equal(active, Season.NewYear.IsActive(date));
        var names = Plugin.Tracks.Filter(date).Select(t => t.Name).ToList();
        Assert.Equal(active, names.Contains("IkWilJe"));
        // IkWilJe is offered only while the season is active, and Kach is offered on every date
        // tested.
        Assert.Contains("Kach", names);
    }
}
