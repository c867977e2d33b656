/*
 * Switches the death-screen game-over text between the vanilla line and custom text, widening the
 * text box for longer messages. SetTextAndClear is a coroutine that shows the text for five
 * seconds and then restores the vanilla line.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace MuzikaGromche;

internal static class DeathScreenGameOverTextManager
{
    const string GameOverTextVanilla = "[LIFE SUPPORT: OFFLINE]";
    public const string GameOverTextModdedDefault = "[ MUZIKA: GROMCHE ]";


    public static void Clear()
    {
        SetTextImpl(GameOverTextVanilla);
    }

    public static void SetText(string text)
    {
        // A null text selects the modded default.
        SetTextImpl(text ?? GameOverTextModdedDefault);
    }

    public static IEnumerator SetTextAndClear(string text)
    {
        SetText(text);
        yield return new WaitForSeconds(5);
        Clear();
    }

    static void SetTextImpl(string text)
    {
        // should be: Systems/UI/Canvas/DeathScreen/GameOverText
        var gameOverText = GameObject.Find("Systems/UI/Canvas/DeathScreen/GameOverText");
        // A missing object, text component or RectTransform ends the call silently, leaving the
        // text unchanged.
        if (gameOverText == null)
        {
            return;
        }

        var gameOverTextComponent = gameOverText.GetComponent<TextMeshProUGUI>();
        if (gameOverTextComponent == null)
        {
            return;
        }

        // correction width for long message
        var rectTransform = gameOverText.GetComponent<RectTransform>();
        if (rectTransform == null)
        {
            return;
        }

        var sizeDelta = rectTransform.sizeDelta;
        // Widens only while the width is still 645.8: the first call makes it 745.8, later calls
        // see 745.8 and skip. Clear does not narrow it back.
        if (Mathf.Approximately(sizeDelta.x, 645.8f))
        {
            sizeDelta.x += 100;
            rectTransform.sizeDelta = sizeDelta;
        }

        gameOverTextComponent.text = text;
    }
}
