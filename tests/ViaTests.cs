/*
 * Tests the keyboard lighting side: the VIA reply check, the protocol version gate in the device
 * factory, setting and restoring a colour, the device pool's plug and unplug handling, and how the
 * event processor merges notifications. ScriptedStream stands in for the HID stream. Each Write
 * queues the script's reply and each Read takes the oldest one, so replies come back in write
 * order. Lighting checks poll the virtual keyboard for up to 5 seconds, so a change that lands
 * later still passes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using HidSharp;
using MuzikaGromche.Via;
using Xunit;

namespace MuzikaGromche.Tests;

public class ViaTests : GameTest
{
    /// <summary>Answers each report written with the reply a script makes of it.</summary>
    private sealed class ScriptedStream(HidDevice device, Func<byte[], byte[]> answer) : HidStream(device)
    {
        private readonly Queue<byte[]> replies = new();
        public override int ReadTimeout { get; set; }
        public override int WriteTimeout { get; set; }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // A Read with no earlier Write finds the queue empty, and Dequeue throws.
            var reply = replies.Dequeue();
            // A reply shorter than count returns fewer bytes. This is how the short-read case is
            // produced.
            var n = Math.Min(count, reply.Length);
            Array.Copy(reply, 0, buffer, offset, n);
            return n;
        }

        /// <summary>
        /// The range makes a new array of the written bytes, so the script can change it and hand
        /// it back as the reply.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) => replies.Enqueue(answer(buffer[offset..(offset + count)]));
        public override void GetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override void SetFeature(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }

    /// <summary>A virtual keyboard answering through a script.</summary>
    private sealed class ScriptedKeyboard(Func<byte[], byte[]> answer) : VirtualFrameworkKeyboard
    {
        /// <summary>
        /// Each open returns a new stream bound to this keyboard and its script.
        /// </summary>
        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration config) => new ScriptedStream(this, answer);
    }

    /// <summary>
    /// Opened is the lighting a virtual keyboard starts with, which closing must bring back. Set is
    /// what SetColor(10, 20, 30) must leave, with the effect mode set to static.
    /// </summary>
    private static readonly (byte, byte, byte, byte) Opened = (200, 5, 150, 255), Set = (30, (byte)ViaEffectMode.Static, 10, 20);

    private static void AssertLighting((byte, byte, byte, byte) expected, VirtualFrameworkKeyboard keyboard)
    {
        // SpinUntil just returns false on timeout. The Assert that follows then fails and shows
        // both values.
        SpinWait.SpinUntil(() => keyboard.Lighting == expected, 5000);
        Assert.Equal(expected, keyboard.Lighting);
    }

    [Theory]
    [InlineData(33, 0, true)]
    [InlineData(33, 3, false)] // the first argument is not echoed
    [InlineData(32, 0, false)] // short read
    public void HidCommand_AcceptsOnlyFullReplyEchoingRequest(int length, int changed, bool accepted)
    {
        // The reply echoes the first length bytes of the request, overwrites byte 0 and puts 42 in
        // byte 4 as the brightness. If changed is set, that byte is also flipped. A full 33-byte
        // echo gives 42, while a flipped byte 3 or a 32-byte reply must give null.
        var api = new ViaKeyboardApi(new ScriptedStream(StandInGame.Keyboard, request =>
        {
            var reply = request[..length];
            (reply[0], reply[4]) = (0x55, 42); // the first byte is not compared
            if (changed > 0) reply[changed] ^= 0xFF;
            return reply;
        }));
        Assert.Equal(accepted ? (byte?)42 : null, api.GetRgbMatrixBrightness());
    }

    [Theory]
    [InlineData(0x00, 0x0C, true)]
    [InlineData(0x0C, 0x00, false)]
    [InlineData(0x00, 0x0B, false)]
    public void Create_AcceptsOnlyProtocolVersion12(byte high, byte low, bool accepted)
    {
        // Echoes every request, filling bytes 2 and 3 only for the version query. Only 0x00 0x0C
        // (version 12) is accepted, so the swapped bytes and version 11 are refused.
        var keyboard = new ScriptedKeyboard(request =>
        {
            if (request[1] == (byte)ViaCommandId.GetProtocolVersion)
            {
                (request[2], request[3]) = (high, low);
            }
            return request;
        });
        var sidecar = new FrameworkDeviceFactory().Create(keyboard);
        Assert.Equal(accepted, sidecar is not null);
        sidecar?.Dispose();
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void SetColor_ShowsStaticColour_UntilRestoreOrDisposePutsBackOpeningLighting(bool dispose)
    {
        var keyboard = new VirtualFrameworkKeyboard();
        var sidecar = Assert.IsType<ViaDeviceDelegate>(new FrameworkDeviceFactory().Create(keyboard));
        sidecar.SetColor(10, 20, 30);
        AssertLighting(Set, keyboard);
        // Dispose and Restore must each put the opening lighting back.
        if (dispose) sidecar.Dispose(); else sidecar.Restore();
        AssertLighting(Opened, keyboard);
    }

    [Fact]
    public void Pool_AddsPluggedKeyboard_DisposesItWhenUnplugged()
    {
        using var pool = new DevicePool<ViaDeviceDelegate>(new FrameworkDeviceFactory());
        var keyboard = VirtualFrameworkKeyboard.PlugIn();
        ViaDeviceDelegate? Sidecar()
        {
            ViaDeviceDelegate? found = null;
            // Picks the pool's entry whose device is this keyboard, compared by reference.
            pool.ForEach(sidecar => found = sidecar.device == keyboard ? sidecar : found);
            return found;
        }

        Assert.True(SpinWait.SpinUntil(() => Sidecar() != null, 5000));
        Thread.Sleep(200); // lets any other pool finish the same rescan before the lighting changes
        Sidecar()!.SetColor(10, 20, 30);
        AssertLighting(Set, keyboard);
        keyboard.Unplug();
        AssertLighting(Opened, keyboard);
        // After the unplug the pool must no longer list the keyboard's entry.
        Assert.Null(Sidecar());
    }

    [Fact]
    public void Processor_CoalescesNotifiesWhileBusy_AndFlagsShutdownCall()
    {
        var calls = new BlockingCollection<(int, int, bool)>();
        var busy = new SemaphoreSlim(0);
        // The handler records each call, then blocks until the test releases the semaphore. This
        // keeps the processor busy while later notifications arrive.
        var processor = new AsyncEventProcessor<int>(0, async (oldData, newData, shutdown) =>
        {
            calls.Add((oldData, newData, shutdown));
            await busy.WaitAsync();
        });
        (int, int, bool) Next()
        {
            Assert.True(calls.TryTake(out var call, 5000));
            return call;
        }

        processor.Notify(1);
        Assert.Equal((0, 1, false), Next());
        processor.Notify(2);
        processor.Notify(3);
        busy.Release();
        // 2 and 3 arrived while busy and were merged into one call. oldData is the last value
        // handled, 1, and 2 is never seen.
        Assert.Equal((1, 3, false), Next());
        processor.Notify(4, requestShutdown: true);
        processor.Notify(5);
        busy.Release();
        // The shutdown flag from Notify(4) carries into the merged call, even though the later
        // Notify(5) did not ask for it.
        Assert.Equal((3, 5, true), Next());
        busy.Release();
        processor.Notify(6);
        // After the shutdown call finished, a new Notify must produce no call within 300 ms.
        Assert.False(calls.TryTake(out _, 300));
    }
}
