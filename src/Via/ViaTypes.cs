/*
 * The types that the VIA code is written against: a lightshow that sets colours and brightness,
 * the VIA protocol's command ids, the RGB matrix effect modes, and the lighting state of a device.
 */
namespace MuzikaGromche.Via;

/// <summary>
/// Something whose lighting follows the music.
/// </summary>
interface ILightshow
{
    /// <summary>
    /// Forces a brightness; null falls back to the colour's value.
    /// </summary>
    void SetBrightnessOverride(byte? brightness);

    void SetColor(byte hue, byte saturation, byte value);
}

/// <summary>
/// VIA protocol command ids.
/// </summary>
enum ViaCommandId : byte
{
    GetProtocolVersion = 0x01,
    CustomSetValue = 0x07,
    CustomGetValue = 0x08,
}

/// <summary>
/// RGB matrix effects.
/// </summary>
enum ViaEffectMode : byte
{
    /// <summary>
    /// One solid colour.
    /// </summary>
    Static = 0x01,
}

/// <summary>
/// The RGB matrix lighting of a VIA device.
/// </summary>
internal struct ViaDeviceState
{
    public byte Brightness;
    public byte Effect;
    public byte Hue;
    public byte Saturation;
}
