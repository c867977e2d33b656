/*
 * Collapses a stream of state updates into as few calls as possible to an async handler running on
 * one background loop. Notify can be called from any thread: it overwrites the latest data and
 * completes a signal. The loop awaits that signal, swaps in a fresh one, snapshots the latest and
 * last-processed data, and then calls the handler with both, so the handler can act only on what
 * changed. Several Notify calls between two wakeups therefore become a single call carrying the
 * last data. A shutdown request makes the next call the final one, with its shutdown flag set.
 */
using System.Threading.Tasks;

namespace MuzikaGromche.Via;

/// <summary>
/// Helps with processing potentially asynchronous events that update and cause processing of a state item.
/// The processor has the ability to drop events which are redundant.
///
/// Overview of the processor's state machine:
///
/// (start)
///    |
/// >--+--------------------------<
/// |  v                          |
/// |  wait for 'Notify' <-------(new data)
/// |  |\
/// |  | \
/// |  |  ~ call 'ProcessEventAsync' with data
/// |  |   |
/// |  |  (end)
/// ^(shutdown requested)
/// |  |
/// |  ~ call 'ProcessEventAsync' with data and 'shutdown' flag
/// |  |
/// |  v
/// |  (end)
/// <
/// </summary>
/// <param name="initialData">The initial data to be processed at startup.</param>
/// <param name="processEventAsync">The delegate which processes updates.</param>
public sealed class AsyncEventProcessor<T>
    where T : struct
{
    /// <summary>
    /// oldData is whatever the previous call received as newData, or the initial data on the first
    /// call. shutdown is true only on the last call.
    /// </summary>
    public delegate ValueTask ProcessEventAsync(T oldData, T newData, bool shutdown);

    // Guarding the shared state.
    private readonly object stateLock = new();

    /// State protected by mutex.
    private T latestData;
    /// State protected by mutex.
    private T lastProcessedData;
    /// State protected by mutex.
    private TaskCompletionSource<bool> signal = new(TaskCreationOptions.RunContinuationsAsynchronously);
    /// State protected by mutex.
    private bool isShutdownRequested;

    private readonly ProcessEventAsync processEventAsync;

    public AsyncEventProcessor(T initialData, ProcessEventAsync processEventAsync)
    {
        // lock is not necessary, because task wasn't started yet.
        this.latestData = initialData;
        // Both start equal, so the first call compares against the initial data and sees only real
        // changes.
        this.lastProcessedData = initialData;
        this.processEventAsync = processEventAsync;

        // Start the loop in the background.
        Task.Run(ProcessLoopAsync);
    }

    public void Notify(T data, bool requestShutdown = false)
    {
        lock (stateLock)
        {
            // Any earlier data not yet picked up by the loop is dropped here; only the newest
            // value survives.
            latestData = data;

            if (requestShutdown)
            {
                // Never cleared once set, so the loop exits after its next processing call.
                isShutdownRequested = true;
            }

            // Wakes up the consumer if they are waiting.
            _ = signal.TrySetResult(true);
        }
    }

    private async Task ProcessLoopAsync()
    {
        var running = true;
        while (running)
        {
            // Wait for a signal.
            Task<bool> nextSignal;
            lock (stateLock)
            {
                // The task is read under the lock because the loop replaces the signal object.
                nextSignal = signal.Task;
            }

            // ConfigureAwait(false) keeps the rest of the loop on the thread pool rather than on
            // the caller's context.
            await nextSignal.ConfigureAwait(false);

            T newData;
            T oldData;
            // The signal is replaced in the same lock as the snapshot. A Notify arriving after
            // this point completes the new signal and forces another cycle, so no update is lost
            // between the snapshot and the next wait.
            lock (stateLock)
            {
                // Reset the signal for the next cycle.
                signal = new(TaskCreationOptions.RunContinuationsAsynchronously);

                // Exit check (Graceful Shutdown).
                if (isShutdownRequested)
                {
                    running = false;
                }

                newData = latestData;
                oldData = lastProcessedData;
                lastProcessedData = newData;
            }

            // The handler is awaited outside the lock, so Notify never blocks on slow device I/O.
            await processEventAsync(oldData, newData, !running);
        }
    }
}
