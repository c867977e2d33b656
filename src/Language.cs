namespace MuzikaGromche;

/// <summary>
/// Language of a track's lyrics.
/// </summary>
/// <param name="Short">Short code, the suffix of the track's config section.</param>
/// <param name="Full">Full name, as shown to players.</param>
public readonly record struct Language(string Short, string Full)
{
    public static readonly Language RUSSIAN = new("RU", "Russian");
    public static readonly Language ENGLISH = new("EN", "English");
    public static readonly Language KOREAN = new("KO", "Korean");
    public static readonly Language HINDI = new("HI", "Hindi");
    public static readonly Language JAPANESE = new("JP", "Japanese");
}
