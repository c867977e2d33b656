/*
 * Pairs a hue byte and a saturation byte as one value.
 */
namespace MuzikaGromche.Via;

public record struct HueSaturationColor(byte Hue, byte Saturation);
