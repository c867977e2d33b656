namespace MuzikaGromche.Via;

/// <summary>
/// HSV Color.
/// </summary>
/// <remarks>
/// Why not use Color32?
/// No, really.
/// </remarks>
/// <param name="Hue">Hue: 0 to 255 stretched over 0° to 360°.</param>
/// <param name="Saturation">Saturation: 0 to 255 from 0% to 100%.</param>
/// <param name="Value">Value: 0 to 255 from 0% to 100%.</param>
internal record struct ColorHSV(
    byte Hue, // 0..255 ~ 0°..360°
    byte Saturation, // 0..255 ~ 0%..100%
    byte Value // 0..255 ~ 0%..100% 
);
