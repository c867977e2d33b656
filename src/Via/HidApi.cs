/*
 * Gives the game keyboard lighting control through one hidden, persistent Unity object, and runs a
 * request-reply protocol over a raw HID stream. ViaBehaviour turns Unity colours into hue,
 * saturation and value bytes and passes them, along with restore and flicker requests, to a device
 * pool and lightshow built in Awake. ViaKeyboardApi frames each command as a 33-byte report,
 * writes it, then reads one 33-byte reply and accepts it only if it echoes the request. Every
 * getter and setter therefore returns null, false or zero when a write, a read or the echo check
 * fails, and each has a blocking and a cancellable asynchronous form.
 */
using System;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;

using HidSharp;

using UnityEngine;

using static MuzikaGromche.Via.ViaCommandId;

namespace MuzikaGromche.Via;

internal class ViaBehaviour : MonoBehaviour
{
    private static ViaBehaviour? instance = null;
    /// <summary>
    /// Creates the host GameObject on first access; Unity runs Awake while the component is added,
    /// so the pool and lightshow already exist when the getter returns. The object is hidden, never
    /// saved and kept across scene loads, so one instance serves the whole session.
    /// </summary>
    public static ViaBehaviour Instance
    {
        get
        {
            if (instance == null)
            {
                var go = new GameObject(
                    "MuzikaGromche_ViaBehaviour",
                    typeof(ViaBehaviour)
                );
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.GetComponent<ViaBehaviour>();
            }
            return instance;
        }
    }

    private DevicePool<ViaDeviceDelegate>? devicePool = null;
    private DevicePoolLightshow<ViaDeviceDelegate>? lightshow = null;

    private void Awake()
    {
        devicePool = new DevicePool<ViaDeviceDelegate>(new FrameworkDeviceFactory());
        lightshow = new(devicePool);
    }

    private void OnDestroy()
    {
        devicePool!.Dispose();
    }

    public void SetColor(Color color)
    {
        // Each of h, s and v lies in 0..1 and is scaled to a byte, e.g. pure green (0,1,0) gives h
        // = 1/3, so hue 85, saturation 255, value 255.
        Color.RGBToHSV(color, out var h, out var s, out var v);
        var hue = (byte) Mathf.RoundToInt(h * 255);
        var saturation = (byte) Mathf.RoundToInt(s * 255);
        var value = (byte) Mathf.RoundToInt(v * 255);
        lightshow!.SetColor(hue, saturation, value);
    }

    public void Restore()
    {
        devicePool!.Restore();
    }

    public void Flicker()
    {
        Animations.Flicker(lightshow!);
    }
}

/// <summary>
/// Wraps one open HID stream; each command writes one report and then takes the next report read
/// from the stream as its reply.
/// </summary>
internal class ViaKeyboardApi
{
    /// Length of the HID chunk in bytes which is compatible with HID reports.
    ///
    /// See <see href="https://github.com/qmk/qmk_firmware/blob/master/docs/feature_rawhid.md"/>
    private const uint RAW_EPSIZE = 32;

    private const byte COMMAND_START = 0;

    private readonly HidStream stream;

    public ViaKeyboardApi(HidStream stream)
    {
        this.stream = stream;
    }

    /// Sends given HID command, and then waits for the response and returns it.
    ///
    /// If at any moment communication error occurs, return value is <c>null</c>.
    public byte[]? HidCommand(ViaCommandId command, byte[] input)
    {
        byte[] hid_send_buffer = [(byte) command, .. input];

        // Sends given command first
        if (!HidSend(hid_send_buffer))
        {
            return null;
        }

        // And waits for the response
        var output = HidRead();
        if (output == null)
        {
            return null;
        }

        // The reply's first byte is skipped, and the rest must start with exactly the bytes that
        // were sent; a reply [x, cmd, 3, 1, v, 0, ...] to cmd with [3, 1] passes and is returned
        // as [cmd, 3, 1, v, ...].
        if (!output.AsSpan(1).StartsWith(hid_send_buffer))
        {
            // Values must match except for the first buffer byte and tailing zeroes from a 32-byte buffer.
            return null;
        }

        // Callers index into this 32-byte echo, so the requested value sits just after the echoed
        // command and arguments.
        return output.AsSpan(1).ToArray();
    }

    public async ValueTask<byte[]?> HidCommandAsync(ViaCommandId command, byte[] input, CancellationToken cancellationToken)
    {
        byte[] hid_send_buffer = [(byte) command, .. input];

        // Sends given command first
        if (!await HidSendAsync(hid_send_buffer, cancellationToken))
        {
            return null;
        }

        // Only the read is inside this try; a cancellation raised while sending reaches the
        // caller.
        try
        {
            // And waits for the response
            var output = await HidReadAsync(cancellationToken);
            if (output is null)
            {
                return null;
            }

            if (!output.AsSpan(1).StartsWith(hid_send_buffer))
            {
                // Values must match except for the first buffer byte and tailing zeroes from a 32-byte buffer.
                return null;
            }

            return output.AsSpan(1).ToArray();
        }
        catch (TaskCanceledException)
        {
            // We must absorb this exception,
            // it has no meaning for higher-level code.
            return null;
        }   
    }

    public byte[]? HidRead()
    {
        var result = new byte[RAW_EPSIZE + 1];
        var count = stream.Read(result);
        // Anything other than a full 33-byte report, one leading byte plus the 32-byte chunk,
        // counts as a failed read.
        if (count != RAW_EPSIZE + 1)
        {
            return null;
        }
        return result;
    }

    public async ValueTask<byte[]?> HidReadAsync(CancellationToken cancellationToken)
    {
        var buffer = new byte[RAW_EPSIZE + 1];
        var count = await stream.ReadAsync(buffer, cancellationToken);
        if (count != RAW_EPSIZE + 1)
        {
            return null;
        }
        return buffer;
    }

    public bool HidSend(byte[] bytes)
    {
        // The command byte plus its arguments must fit in the 32-byte chunk; a longer payload is
        // refused before anything is written.
        if (bytes.Length > RAW_EPSIZE)
        {
            return false;
        }
        // A zero byte goes in front and the message is zero-padded to 33 bytes, so a 3-byte
        // payload is written as 0, b0, b1, b2 followed by 29 zeros.
        byte[] buffer = [0x00, .. bytes];
        var message = new byte[RAW_EPSIZE + 1];
        buffer.AsSpan().CopyTo(message);
        stream.Write(message);
        return true;
    }

    public async ValueTask<bool> HidSendAsync(byte[] bytes, CancellationToken cancellationToken)
    {
        if (bytes.Length > RAW_EPSIZE)
        {
            return false;
        }
        byte[] buffer = [0x00, .. bytes];
        var message = new byte[RAW_EPSIZE + 1];
        buffer.AsSpan().CopyTo(message);
        await stream.WriteAsync(message, cancellationToken);
        return true;
    }

    public ushort GetProtocolVersion()
    {
        var output = HidCommand(ViaCommandId.GetProtocolVersion, []);
        if (output == null)
        {
            return 0;
        }
        // Indexes 1 and 2 of the echo form a big-endian number, e.g. 0x00, 0x0C gives 12; a failed
        // exchange also yields 0.
        return (ushort) ((output[1] << 8) | output[2]);
    }

    public async ValueTask<ushort> GetProtocolVersionAsync(CancellationToken cancellationToken)
    {
        var output = await HidCommandAsync(ViaCommandId.GetProtocolVersion, [], cancellationToken);
        if (output == null)
        {
            return 0;
        }
        return (ushort) ((output[1] << 8) | output[2]);
    }

    public byte? GetRgbMatrixBrightness()
    {
        var output = HidCommand(CustomGetValue, [3, 1]);
        if (output == null)
        {
            return null;
        }
        // Index 3 is the first byte after the echoed command and its two argument bytes.
        return output[3];
    }

    public async ValueTask<byte?> GetRgbMatrixBrightnessAsync(CancellationToken cancellationToken)
    {
        var output = await HidCommandAsync(CustomGetValue, [3, 1], cancellationToken);
        if (output == null)
        {
            return null;
        }
        return output[3];
    }

    public bool SetRgbMatrixBrightness(byte brightness)
    {
        return HidCommand(CustomSetValue, [3, 1, brightness]) != null;
    }

    public async ValueTask<bool> SetRgbMatrixBrightnessAsync(byte brightness, CancellationToken cancellationToken)
    {
        return await HidCommandAsync(CustomSetValue, [3, 1, brightness], cancellationToken) != null;
    }

    public byte? GetRgbMatrixEffect()
    {
        var output = HidCommand(CustomGetValue, [3, 2]);
        if (output == null)
        {
            return null;
        }
        return output[3];
    }

    public async ValueTask<byte?> GetRgbMatrixEffectAsync(CancellationToken cancellationToken)
    {
        var output = await HidCommandAsync(CustomGetValue, [3, 2], cancellationToken);
        if (output == null)
        {
            return null;
        }
        return output[3];
    }

    public bool SetRgbMatrixEffect(ViaEffectMode effect)
    {
        return SetRgbMatrixEffect((byte) effect);
    }

    public bool SetRgbMatrixEffect(byte effect)
    {
        // Succeeds when the device echoes the request; reply bytes beyond the echo are not
        // examined.
        return HidCommand(CustomSetValue, [3, 2, effect]) != null;
    }

    public ValueTask<bool> SetRgbMatrixEffectAsync(ViaEffectMode effect, CancellationToken cancellationToken)
    {
        return SetRgbMatrixEffectAsync((byte) effect, cancellationToken);
    }

    public async ValueTask<bool> SetRgbMatrixEffectAsync(byte effect, CancellationToken cancellationToken)
    {
        return await HidCommandAsync(CustomSetValue, [3, 2, effect], cancellationToken) != null;
    }

    public (byte hue, byte saturation)? GetRgbMatrixColor()
    {
        var output = HidCommand(CustomGetValue, [3, 4]);
        if (output == null)
        {
            return null;
        }
        // The two bytes after the echoed command and arguments are returned as the hue and
        // saturation pair.
        var hue = output[3];
        var saturation = output[4];
        return (hue, saturation);
    }

    public async ValueTask<(byte hue, byte saturation)?> GetRgbMatrixColorAsync(CancellationToken cancellationToken)
    {
        var output = await HidCommandAsync(CustomGetValue, [3, 4], cancellationToken);
        if (output == null)
        {
            return null;
        }
        var hue = output[3];
        var saturation = output[4];
        return (hue, saturation);
    }

    public bool SetRgbMatrixColor(byte hue, byte saturation)
    {
        return HidCommand(CustomSetValue, [3, 4, hue, saturation]) != null;
    }

    public async ValueTask<bool> SetRgbMatrixColorAsync(byte hue, byte saturation, CancellationToken cancellationToken)
    {
        return await HidCommandAsync(CustomSetValue, [3, 4, hue, saturation], cancellationToken) != null;
    }
}
