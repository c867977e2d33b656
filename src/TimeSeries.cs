using System;
using System.Linq;

namespace MuzikaGromche;

/// <summary>
/// Values at beats, as keyframes in the order of their beats.
/// </summary>
public class TimeSeries<T>
{
    public float[] Beats { get; }
    public T[] Values { get; }
    public int Length => Beats.Length;

    /// <summary>
    /// Keeps the keyframes in the order of their beats, whatever order they are written in.
    /// </summary>
    public TimeSeries(float[] times, T[] values)
    {
        var order = Enumerable.Range(0, times.Length).OrderBy(i => times[i]).ToArray();
        Beats = order.Select(i => times[i]).ToArray();
        Values = order.Select(i => values[i]).ToArray();
    }

    public override string ToString() => $"TimeSeries[{string.Join(", ", Beats.Zip(Values, (beat, value) => $"{beat}: {value}"))}]";
}

internal static class TimeSeries
{
    /// <summary>
    /// The value at a beat, linear between keyframes; null outside the series.
    /// </summary>
    public static float? Interpolate(this TimeSeries<float> series, float beat)
    {
        if (series.Length == 0 || beat < series.Beats[0] || beat > series.Beats[^1])
        {
            return null;
        }
        var next = Array.FindIndex(series.Beats, b => b >= beat);
        if (next == 0)
        {
            return series.Values[0];
        }
        var (b0, b1) = (series.Beats[next - 1], series.Beats[next]);
        var (v0, v1) = (series.Values[next - 1], series.Values[next]);
        return b1 == b0 ? v1 : v0 + (v1 - v0) * (beat - b0) / (b1 - b0);
    }
}
