/*
 * Adapts one Framework VIA device to the lightshow and pool interfaces. Brightness, color and
 * effect overrides are combined with the lighting captured at open time to form a full target
 * state. That state goes to an AsyncEventProcessor, which writes only the fields that changed to
 * the device on a background task. Restore drops the overrides and returns to the captured
 * lighting. Dispose sends the captured state one last time with shutdown set, and the stream is
 * closed after that write.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;

namespace MuzikaGromche.Via;

internal class ViaDeviceDelegate : IDevicePoolDelegate, ILightshow
{
    public readonly HidDevice device;
    public readonly HidStream stream;
    public readonly ViaKeyboardApi via;

    private readonly AsyncEventProcessor<ViaDeviceState> asyncEventProcessor;
    /// <summary>
    /// The lighting captured when the device was opened; every field falls back to it when no
    /// override is set.
    /// </summary>
    private readonly ViaDeviceState initialState;

    /// <summary>
    /// Static Effect Mode.
    /// </summary>
    /// <remarks>
    /// The Framework LED matrix is a single-color 9x5 matrix.
    /// Static mode lets us do the only meaningful lighting, which is a single color.
    /// Other effects, e.g. rainbow, wouldn't be discernible.
    /// </remarks>
    private const ViaEffectMode EFFECT = ViaEffectMode.Static;

    /// <summary>
    /// A null field means no override, so Notify falls back to the captured value.
    /// </summary>
    private byte? brightnessOverride = null;
    private byte? effectOverride = null;
    private ColorHSV? color = null;

    public ViaDeviceDelegate(
        HidDevice device,
        HidStream stream,
        ViaKeyboardApi via,
        byte brightness,
        byte effect,
        byte hue,
        byte saturation
    )
    {
        this.device = device;
        this.stream = stream;
        this.via = via;

        initialState = new()
        {
            Brightness = brightness,
            Effect = effect,
            Hue = hue,
            Saturation = saturation,
        };

        // Maybe the device was plugged in dark,
        // so process it with a 'local' update.
        asyncEventProcessor = new(
            initialState,
            ProcessDataAsync
        );
        // With no overrides yet, the computed state equals initialState, so the processor compares
        // two equal states and writes nothing.
        Notify();
    }

    public void Restore()
    {
        // Clearing all overrides makes Notify compute initialState again, and only the fields that
        // differ are written back.
        brightnessOverride = null;
        effectOverride = null;
        color = null;
        Notify();
    }

    public void Dispose()
    {
        brightnessOverride = null;
        effectOverride = null;
        color = null;
        // initialState is sent directly with a shutdown request, so the final processing call
        // writes back the original lighting and then closes the stream.
        asyncEventProcessor.Notify(initialState, requestShutdown: true);
    }

    /// <summary>
    /// Overrides the brightness of the device; null falls back to the color value or the initial brightness.
    /// </summary>
    public void SetBrightnessOverride(byte? brightness)
    {
        brightnessOverride = brightness;
        // An override switches the device to the static effect, so a single color is shown; clearing it
        // leaves the static effect only while a color is set.
        effectOverride = brightness is null && color is null ? null : (byte?) EFFECT;
        Notify();
    }

    public void SetColor(byte hue, byte saturation, byte value)
    {
        // The color's Value also serves as brightness whenever no explicit brightness override is
        // set.
        color = new(hue, saturation, value);
        effectOverride = (byte?) EFFECT;
        Notify();
    }

    /// <summary>
    /// As the state is created based on implied intent of whatever we do *now*, instead of commiting
    /// to a scheme of such states so that we could infer effective state at any given time,
    /// we always re-create a new state out of the same state variables.
    /// 
    /// When the state was finally created, we send it for processing on the background task.
    /// </summary>
    private void Notify()
    {
        // Brightness precedence, traced: an override of 50 wins; without it, a color with value
        // 200 gives 200; with neither, the captured brightness is used.
        asyncEventProcessor.Notify(new()
        {
            Brightness = brightnessOverride ?? color?.Value ?? initialState.Brightness,
            Effect = effectOverride ?? initialState.Effect,
            Hue = color?.Hue ?? initialState.Hue,
            Saturation = color?.Saturation ?? initialState.Saturation,
        });
    }

    private async ValueTask ProcessDataAsync(ViaDeviceState oldData, ViaDeviceState newData, bool shutdown)
    {
        // CancellationToken.None means a write is never cancelled; it only stops on an I/O error
        // or a timeout.
        var cancellationToken = CancellationToken.None;
        try
        {
            // Only changed fields are written, so repeated identical notifications cause no device
            // traffic.
            if (oldData.Brightness != newData.Brightness)
            {
                _ = await via.SetRgbMatrixBrightnessAsync(newData.Brightness, cancellationToken);
            }
            if (oldData.Effect != newData.Effect)
            {
                _ = await via.SetRgbMatrixEffectAsync(newData.Effect, cancellationToken);
            }
            // Hue and saturation are sent in one command, so a change to either one rewrites both.
            if (oldData.Hue != newData.Hue || oldData.Saturation != newData.Saturation)
            {
                _ = await via.SetRgbMatrixColorAsync(newData.Hue, newData.Saturation, cancellationToken);
            }
        }
        catch (System.IO.IOException)
        {
            // Ignore failures, because there's not much we can do.
            // The key point to make it more robust is to handle
            // the device going missing and getting re-attached.
        }
        catch (TimeoutException)
        {
            // The device did not respond in time; ignore.
        }
        finally
        {
            // Cleanup after the loop..
            if (shutdown)
            {
                // The stream is closed in finally on shutdown, so it is closed even when the last
                // write failed.
                stream.Close();
            }
        }
    }

}
