using System;

namespace MuzikaGromche;

/// <summary>
/// Content that is only available in its season; null means all year round.
/// </summary>
public interface ISeasonalContent
{
    Season? Season { get; }
}

/// <summary>
/// Whether a season is active at the given date.
/// </summary>
public delegate bool SeasonalContentPredicate(DateTime dateTime);
