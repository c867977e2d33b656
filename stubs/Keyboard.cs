/*
 * Stand-in for the keyboard: a virtual Framework laptop keyboard that speaks VIA over HID. It answers the
 * protocol version and the get and set of its RGB matrix lighting in 33-byte reports, and it sits in
 * HidSharp's own device list (DeviceList.Local), from which it can be unplugged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using HidSharp;

public class VirtualFrameworkKeyboard : HidDevice
{
    private const int ReportLength = 33;
    private const byte CommandGetProtocolVersion = 0x01;
    private const byte CommandCustomSetValue = 0x07;
    private const byte CommandCustomGetValue = 0x08;
    private const byte CommandUnhandled = 0xFF;
    private const byte ChannelRgbMatrix = 3;
    private const byte ValueBrightness = 1, ValueEffect = 2, ValueColor = 4;
    private const ushort ProtocolVersion = 0x0C;

    /// <summary>A raw HID interface: usage page 0xFF60, usage 0x61, 32-byte input and output reports.</summary>
    private static readonly byte[] ReportDescriptor =
    [
        0x06, 0x60, 0xFF, 0x09, 0x61, 0xA1, 0x01,
        0x09, 0x62, 0x15, 0x00, 0x26, 0xFF, 0x00, 0x95, 0x20, 0x75, 0x08, 0x81, 0x02,
        0x09, 0x63, 0x15, 0x00, 0x26, 0xFF, 0x00, 0x95, 0x20, 0x75, 0x08, 0x91, 0x02,
        0xC0,
    ];

    private static int plugged;
    private readonly string devicePath = $"virtual://framework-laptop-keyboard/{Interlocked.Increment(ref plugged)}";
    private readonly object stateLock = new();
    private byte brightness = 200, effect = 5, hue = 150, saturation = 255;
    private VirtualDeviceList list;

    /// <summary>The lighting it shows now.</summary>
    public (byte Brightness, byte Effect, byte Hue, byte Saturation) Lighting
    {
        get { lock (stateLock) { return (brightness, effect, hue, saturation); } }
    }

    public override string DevicePath => devicePath;
    public override int VendorID => 0x32AC;
    public override int ProductID => 0x12;
    public override int ReleaseNumberBcd => 0x0100;
    public override string GetFileSystemName() => DevicePath;
    public override int GetMaxInputReportLength() => ReportLength;
    public override int GetMaxOutputReportLength() => ReportLength;
    public override int GetMaxFeatureReportLength() => 0;
    public override byte[] GetRawReportDescriptor() => (byte[])ReportDescriptor.Clone();

    protected override DeviceStream OpenDeviceDirectly(OpenConfiguration openConfig) => new VirtualHidStream(this);

    /// <summary>
    /// Puts a new keyboard into HidSharp's device list.
    /// </summary>
    public static VirtualFrameworkKeyboard PlugIn()
    {
        if (DeviceList.Local is not VirtualDeviceList list)
        {
            list = new VirtualDeviceList();
            typeof(DeviceList).GetProperty(nameof(DeviceList.Local)).SetValue(null, list);
        }
        var keyboard = new VirtualFrameworkKeyboard { list = list };
        list.Add(keyboard);
        return keyboard;
    }

    /// <summary>
    /// Takes the keyboard out of the device list, which raises Changed; streams already open stay usable.
    /// </summary>
    public void Unplug() => list.Remove(this);

    /// <summary>
    /// The reply to one report: the request echoed, with the values asked for filled in.
    /// </summary>
    internal byte[] Answer(byte[] request)
    {
        var reply = new byte[ReportLength];
        Array.Copy(request, reply, Math.Min(request.Length, ReportLength));
        var (command, channel, value) = (reply[1], reply[2], reply[3]);
        lock (stateLock)
        {
            if (command == CommandGetProtocolVersion)
            {
                (reply[2], reply[3]) = ((byte)(ProtocolVersion >> 8), (byte)ProtocolVersion);
            }
            else if (command == CommandCustomGetValue && channel == ChannelRgbMatrix && value is ValueBrightness or ValueEffect or ValueColor)
            {
                (reply[4], reply[5]) = value switch
                {
                    ValueBrightness => (brightness, (byte)0),
                    ValueEffect => (effect, (byte)0),
                    _ => (hue, saturation),
                };
            }
            else if (command == CommandCustomSetValue && channel == ChannelRgbMatrix && value is ValueBrightness or ValueEffect or ValueColor)
            {
                switch (value)
                {
                    case ValueBrightness: brightness = reply[4]; break;
                    case ValueEffect: effect = reply[4]; break;
                    default: (hue, saturation) = (reply[4], reply[5]); break;
                }
            }
            else
            {
                reply[1] = CommandUnhandled;
            }
        }
        return reply;
    }
}

/// <summary>
/// An open stream to the virtual keyboard: every report written gets one reply to read.
/// </summary>
internal class VirtualHidStream : HidStream
{
    private readonly VirtualFrameworkKeyboard keyboard;
    private readonly BlockingCollection<byte[]> replies = new();

    public VirtualHidStream(VirtualFrameworkKeyboard keyboard) : base(keyboard)
    {
        this.keyboard = keyboard;
        ReadTimeout = 3000;
        WriteTimeout = 3000;
    }

    public override int ReadTimeout { get; set; }
    public override int WriteTimeout { get; set; }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (!replies.TryTake(out var reply, ReadTimeout))
        {
            throw new TimeoutException("No reply from the keyboard");
        }
        var n = Math.Min(count, reply.Length);
        Array.Copy(reply, 0, buffer, offset, n);
        return n;
    }

    public override void Write(byte[] buffer, int offset, int count) => replies.Add(keyboard.Answer(buffer[offset..(offset + count)]));

    public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();

    public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
}

/// <summary>
/// The device list that HidSharp's DeviceList.Local hands out here.
/// </summary>
internal class VirtualDeviceList : DeviceList
{
    private readonly List<Device> devices = new();

    public override bool AreDriversBeingInstalled => false;

    public override IEnumerable<Device> GetAllDevices()
    {
        lock (devices)
        {
            return devices.ToArray();
        }
    }

    public void Add(Device device)
    {
        lock (devices) { devices.Add(device); }
        RaiseChanged();
    }

    public void Remove(Device device)
    {
        lock (devices) { devices.Remove(device); }
        RaiseChanged();
    }
}
