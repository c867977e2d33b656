/*
 * Decides whether a HID device is a supported Framework VIA interface, and if so builds a sidecar
 * for it. The device must match the vendor ID and one of the product IDs, and its report
 * descriptor must start with the raw-HID usage page and usage. The factory then opens the device,
 * checks the VIA protocol version, and reads the current brightness, effect and color. Those
 * values become the state the sidecar restores later, and any failed step returns null so the pool
 * skips the device.
 */
using System;
using System.Linq;
using HidSharp;

namespace MuzikaGromche.Via;

/// <summary>
/// VIA configuration for Framework devices.
/// </summary>
internal class FrameworkDeviceFactory : IDevicePoolFactory<ViaDeviceDelegate>
{
    /// <summary>
    /// Product IDs of supported Framework devices.
    /// </summary>
    internal static readonly int[] PIDs =
    [
        0x12,
        0x13,
    ];

    private const int VID = 0x32AC;
    private const ushort UsagePage = 0xFF60;
    private const byte Usage = 0x61;

    /// <summary>
    /// Start of the report descriptor: Usage Page (0xFF60), Usage (0x61).
    /// </summary>
    private static readonly byte[] UsagePageAndUsageEncoded = [0x06, 0x60, 0xFF, 0x09, 0x61];

    /// <summary>
    /// The protocol version expected by the implementation.
    /// Checked by the VIA delegate for data safety.
    /// </summary>
    private const byte ExpectedVersion = 0x0C;

    /// <summary>
    /// The cheap ID checks run before the report descriptor is read from the device.
    /// </summary>
    private static bool DevicePredicate(HidDevice device)
    {
        if (VID != device.VendorID)
        {
            return false;
        }

        if (!PIDs.Contains(device.ProductID))
        {
            return false;
        }

        var report = device.GetRawReportDescriptor();
        if (report == null)
        {
            return false;
        }

        var desc = report.AsSpan();
        // A keyboard exposes several HID interfaces, and only the one whose descriptor begins with
        // the encoded usage page and usage is accepted.
        if (!desc.StartsWith(UsagePageAndUsageEncoded))
        {
            return false;
        }

        return true;
    }

    public ViaDeviceDelegate? Create(HidDevice hidDevice)
    {
        if (!DevicePredicate(hidDevice))
        {
            return null;
        }

        if (!hidDevice.TryOpen(out var stream))
        {
            return null;
        }

        var via = new ViaKeyboardApi(stream);

        var version = via.GetProtocolVersion();
        // Devices that report any other protocol version are rejected before any lighting query is
        // sent.
        if (version != ExpectedVersion)
        {
            stream.Dispose();
            return null;
        }

        // here we know that the device actually supports VIA,
        // however some queries may not be supported at runtime.
        if (via.GetRgbMatrixBrightness() is not { } brightness)
        {
            stream.Dispose();
            return null;
        }
        if (via.GetRgbMatrixEffect() is not { } effect)
        {
            stream.Dispose();
            return null;
        }
        if (via.GetRgbMatrixColor() is not { } color)
        {
            stream.Dispose();
            return null;
        }

        // The color query yields a hue and a saturation; the brightness is read separately.
        var (hue, sat) = color;

        // The values read here become the sidecar's initial state, which Restore and Dispose send
        // back to the device.
        return new(
            hidDevice, stream, via,
            brightness,
            effect,
            hue,
            sat
        );
    }
}
