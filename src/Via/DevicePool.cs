/*
 * Keeps one sidecar for each supported HID device and keeps the set in step with what is plugged
 * in. A factory decides which devices get a sidecar, and the pool stores each pair by device path.
 * Every change to the local device list triggers a delayed rescan. The rescan adds sidecars for
 * new devices and disposes the sidecars of devices that are gone. A binary semaphore ensures that
 * scanning, iterating, restoring and clearing never overlap. ForEach and Restore skip sidecars
 * that fail with I/O or timeout errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using HidSharp;

namespace MuzikaGromche.Via;

interface IDevicePoolDelegate : IDisposable
{
    /// <summary>
    /// Puts a device back to its original lighting without releasing it; Dispose releases it.
    /// </summary>
    void Restore();
}

interface IDevicePoolFactory<T>
    where T : IDevicePoolDelegate
{
    /// <summary>
    /// Returns null for unsupported devices, and the pool then ignores that device until the next
    /// scan.
    /// </summary>
    T? Create(HidDevice hidDevice);
}

/// <summary>
/// A pool of HID devices, which are manipulated through the use of HID sidecars.
/// If a device is no longer available, it is disposed.
/// Similarly, if a sidecar ends up unavailable, it is disposed,
/// and its device - added back to the pool if still available.
/// </summary>
/// <typeparam name="T">The type of HID sidecar potentially paired with HID devices.</typeparam>
/// <param name="sidecarFactory">The factory which produces compatible HID sidecars for a given HID device.</param>
internal class DevicePool<T> : IDisposable
    where T : IDevicePoolDelegate
{
    /// <summary>
    /// Guards state for <c>existing</c>.
    /// </summary>
    private readonly SemaphoreSlim semaphore;

    /// <summary>
    /// The delegate which produces compatible HID sidecars for a given HID device.
    /// </summary>
    private readonly IDevicePoolFactory<T> sidecarFactory;

    /// <summary>
    /// State guarded by semaphore.
    /// </summary>
    private readonly Dictionary<string, (HidDevice, T)> existing = [];

    /// <summary>
    /// State guarded by semaphore.
    /// </summary>
    private bool updating = false;

    /// <summary>
    /// The handler of the local device list's changes, taken off the list at Dispose.
    /// </summary>
    private readonly EventHandler<DeviceListChangedEventArgs> changed;

    public DevicePool(IDevicePoolFactory<T> sidecarFactory)
    {
        // An initial and maximum count of 1 makes the semaphore a plain mutual-exclusion lock
        // around existing.
        semaphore = new(1, 1);
        this.sidecarFactory = sidecarFactory;

        changed = (_sender, _args) =>
        {
            Console.WriteLine("Pool Changed");
            // Disclaimer: this event is raised on UI thread.
            _ = Task.Run(async () =>
            {
                // Waits 300 ms before rescanning, so a burst of change events arriving in that
                // time leads to fewer rescans.
                await Task.Delay(300);

                // Prevent concurrent update
                if (!updating)
                {
                    // The flag skips a rescan while another one is running; the semaphore inside
                    // UpdateConnections still serializes it with other operations.
                    updating = true;
                    UpdateConnections();
                    updating = false;
                }
            });
        };
        DeviceList.Local.Changed += changed;
        // The first scan runs synchronously, so devices already connected are paired before the
        // constructor returns.
        UpdateConnections();
    }

    private void WithSemaphore(Action action)
    {
        semaphore.Wait();

        try
        {
            action();
        }
        finally
        {
            // Released in finally, so an exception from the action cannot leave the lock held.
            _ = semaphore.Release();
        }
    }

    public void Dispose()
    {
        Console.WriteLine("Pool Dispose");
        DeviceList.Local.Changed -= changed;
        Clear();
    }

    private void Clear()
    {
        WithSemaphore(ClearUnsafe);
    }

    private void ClearUnsafe()
    {
        Console.WriteLine("Pool Clear");
        // Dispose failures from I/O or timeouts are skipped, so one broken device does not stop
        // the others from being disposed.
        ForEachUnsafe(sidecar => sidecar.Dispose());
        existing.Clear();
    }

    private void ClearUnsafe(string path)
    {
        if (existing.Remove(path, out var pair))
        {
            var (_, sidecar) = pair;
            sidecar.Dispose();
        }
    }

    public void Restore()
    {
        Console.WriteLine("Pool Restore");
        ForEach(sidecar => sidecar.Restore());
    }

    private void UpdateConnections()
    {
        WithSemaphore(() =>
        {
            // Starts with every known path. Paths still seen in the scan are taken out, so
            // whatever remains belongs to devices that have disappeared.
            var pathsToRemove = existing.Keys.ToHashSet();

            foreach (var device in DeviceList.Local.GetHidDevices())
            {
                try
                {
                    var path = device.DevicePath;
                    // A known device keeps its existing sidecar and is not recreated.
                    if (existing.ContainsKey(path))
                    {
                        // Device already in pool, no further action is needed.
                        _ = pathsToRemove.Remove(path);
                    }
                    else if (sidecarFactory.Create(device) is { } sidecar)
                    {
                        Console.WriteLine("Pool Added " + path);
                        // Only devices for which the factory produced a sidecar are stored, so
                        // rejected devices are offered to the factory again on every rescan.
                        existing[path] = (device, sidecar);
                    }
                }
                catch (Exception)
                {
                    // Ignore device if it cannot be used.
                }
            }

            foreach (var path in pathsToRemove)
            {
                try
                {
                    // Removes the entry and disposes its sidecar, which for VIA devices sends
                    // their original lighting back before closing the stream.
                    ClearUnsafe(path);
                }
                catch (Exception)
                {
                    // Like, what do you even do at this point?...
                }
            }
        });
    }

    /// <summary>
    /// Applies action to each available sidecar.
    /// If an I/O or timeout exception occurs when running the delegate (e.g. device removed), that sidecar is skipped.
    /// </summary>
    public void ForEach(Action<T> action)
    {
        // Exceptions other than I/O or timeout propagate to the caller after the semaphore is
        // released.
        WithSemaphore(() => ForEachUnsafe(action));
    }

    private void ForEachUnsafe(Action<T> action)
    {
        foreach (var pair in existing.Values)
        {
            var (_, sidecar) = pair;
            try
            {
                action(sidecar);
            }
            catch (System.IO.IOException)
            {
                // A failing sidecar is skipped rather than removed; it is only removed when a
                // rescan no longer finds its path.
                continue;
            }
            catch (TimeoutException)
            {
                continue;
            }
        }
    }
}
