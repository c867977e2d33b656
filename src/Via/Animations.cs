/*
 * Plays a fixed on-off flicker on a lightshow in the background, forcing full or zero brightness
 * at each frame and clearing the override when it ends. Starting a new flicker cancels the one
 * already running, and the frame list is read as frame numbers at 60 fps, which become the sleep
 * times between toggles.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using UnityEngine;

namespace MuzikaGromche.Via;

internal class Animations
{
    private static readonly int[] MansionWallLampFlicker =
    [
        0,  4,  8,
        26, 28, 32, 37, 41, 42,
        58, 60,
        71
    ];

    private static CancellationTokenSource? cts = null;

    public static void Flicker(ILightshow lightshow)
    {
        if (cts is not null)
        {
            cts.Cancel();
        }
        cts = new CancellationTokenSource();
        var token = cts.Token;
        _ = Task.Run(async () =>
        {
            await FlickerAsync(lightshow, token);
        }, token);
    }

    private static async ValueTask FlickerAsync(ILightshow lightshow, CancellationToken cancellationToken)
    {
        await foreach (var on in FlickerAnimationAsync())
        {
            if (cancellationToken.IsCancellationRequested) break;
            byte brightness = on ? byte.MaxValue : byte.MinValue;
            lightshow.SetBrightnessOverride(brightness);
        }
        lightshow.SetBrightnessOverride(null);
    }

    public static async IAsyncEnumerable<bool> FlickerAnimationAsync()
    {
        // sleep a little so that light shows only after lightning has finished
        await Task.Delay(66);

        bool on = false;
        int current = 0;
        foreach (var frame in MansionWallLampFlicker)
        {
            var delta = frame - current;
            // Frame 4 after frame 0 sleeps (int)(4 / 60f * 1000) = 66 ms, and frame 0 sleeps 0 ms;
            // toggling starts from off, so the 12 frames yield on, off and so on, ending on off.
            var sleepTime = (int)(delta / 60f * 1000); // 60 fps => 1000/60 milliseconds per frame
            on = !on;
            current = frame;
            await Task.Delay(sleepTime);
            yield return on;
        }
    }
}
