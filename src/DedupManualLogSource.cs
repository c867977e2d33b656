using BepInEx.Logging;

namespace MuzikaGromche;

/// <remarks>
///  Reason: avoid spam in the logs.
/// </remarks>
internal class DedupManualLogSource
{
    /// <summary>
    /// Logging source
    /// </summary>
    public ManualLogSource Source;

    /// <summary>
    /// Last logged data
    /// </summary>
    private object lastData = null;

    /// <summary>
    /// Constructor to wrap an existing logging source
    /// </summary>
    /// <param name="source"></param>
    public DedupManualLogSource(ManualLogSource source)
    {
        Source = source;
    }

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.Log.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void Log(LogLevel level, object data)
    {
        // only log a message if it's different than the last time we logged one
        if (lastData != data)
        {
            lastData = data;
            Source.Log(level, data);
        }
    }

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogFatal.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogFatal(object data) => Log(LogLevel.Fatal, data);

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogError.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogError(object data) => Log(LogLevel.Error, data);

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogWarning.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogWarning(object data) => Log(LogLevel.Warning, data);

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogMessage.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogMessage(object data) => Log(LogLevel.Message, data);

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogInfo.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogInfo(object data) => Log(LogLevel.Info, data);

    /// <summary>
    /// "Deduplicating" wrapper for ManualLogSource.LogDebug.
    /// The message is only logged if the data argument is different from the last time it was logged.
    /// </summary>
    public void LogDebug(object data) => Log(LogLevel.Debug, data);

    /// <summary>
    /// Stops deduplication and re-logs the last message. If the system was showing a static message
    /// that warranted a deduplication, this lets it display the true message again.
    /// </summary>
    public void Clear()
    {
        lastData = null;
    }

    /// <summary>
    /// Not intended to be consumed - just a compatibility method to replace ManualLogSource
    /// </summary>
    public void Dispose()
    {}
}
