using System;
using System.Linq;
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// The colours that the lights play in turn, one per beat.
/// </summary>
public class Palette
{
    public static readonly Palette DEFAULT = new(Color.white);

    public Color[] Colors { get; }

    public Palette(params Color[] colors)
    {
        Colors = colors;
    }

    /// <summary>
    /// Parses colours written as HTML hex strings, such as <c>#FF00B3</c>.
    /// </summary>
    public static Palette Parse(string[] hexColors)
    {
        return new(hexColors
            .Select(hex => ColorUtility.TryParseHtmlString(hex, out var color) ? color : throw new FormatException($"Invalid color: '{hex}'"))
            .ToArray());
    }

    /// <summary>
    /// One palette after the other.
    /// </summary>
    public static Palette operator +(Palette first, Palette second) => new([.. first.Colors, .. second.Colors]);

    /// <summary>
    /// The palette n times over.
    /// </summary>
    public static Palette operator *(Palette palette, int times) => new(Enumerable.Repeat(palette.Colors, times).SelectMany(colors => colors).ToArray());

    /// <summary>
    /// Each colour n times in place, so that it lasts n beats.
    /// </summary>
    public Palette Stretch(int times) => new(Colors.SelectMany(color => Enumerable.Repeat(color, times)).ToArray());

    /// <summary>
    /// Applies a function to this palette, so that a palette can be built in one expression.
    /// </summary>
    public Palette Use(Func<Palette, Palette> function) => function(this);
}
