using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// Runs the disco balls of the game's scene while the music plays past the pop.
/// </summary>
internal static class DiscoBallManager
{
    private const string DiscoBallContainerName = "DiscoBallContainer";

    public static void Enable() => SetOn(true);

    public static void Disable() => SetOn(false);

    private static void SetOn(bool on)
    {
        foreach (var animator in Object.FindObjectsOfType<Animator>())
        {
            if (animator.gameObject.name == DiscoBallContainerName)
            {
                animator.SetBool("on", on);
            }
        }
    }
}
