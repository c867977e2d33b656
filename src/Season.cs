/*
 * Holds the seasons that gate seasonal content, each one a name, a description and a date
 * predicate. Currently New Year is the only season, and All lists it for code that needs to check
 * every season.
 */
namespace MuzikaGromche;

/// <summary>
/// Seasons are what determines whether certain game content should be visible or otherwise accessible.
/// As such, it is a marriage between useful holiday and event definitions and how those work within the game as it stands,
/// with the idea that all seasonal content should primarily be content which does not impart gameplay advantages.
/// </summary>
/// <param name="Name">The name of the season.</param>
/// <param name="Description">A short description of the season.</param>
/// <param name="IsActive">The function which determines if the season should be active at runtime.</param>
public readonly record struct Season(
    string Name,
    string Description,
    SeasonalContentPredicate IsActive
)
{
    /// <summary>
    /// The name alone is used wherever a season is shown as text.
    /// </summary>
    public override string ToString() => Name;

    public static readonly Season NewYear = new(
        "New Year",
        "New Year and Christmas holiday season",
        dateTime =>
        {
            var month = dateTime.Month;
            var day = dateTime.Day;
            // && binds tighter than ||, so the window runs from December 10 through the end of
            // February, and day <= 29 covers leap years. For example, December 9 and March 1 are
            // false, while January 15 is true.
            return month == 12 && day >= 10 || month == 1 || month == 2 && day <= 29;
        }
    );

    public static readonly Season[] All =
    [
        NewYear,
    ];
}
