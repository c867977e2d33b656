/*
 * Creates, on first access, one hidden GameObject carrying this behaviour that survives scene
 * loads, and returns the cached component after that.
 */
using UnityEngine;

namespace MuzikaGromche;

/// <summary>
/// One hidden, persistent behaviour that hosts the plug-in's coroutines.
/// </summary>
internal class GlobalBehaviour : MonoBehaviour
{
    private static GlobalBehaviour? instance = null;

    public static GlobalBehaviour Instance
    {
        get
        {
            // Unity's == treats a destroyed object as null, so a destroyed host gets recreated.
            if (instance == null)
            {
                var go = new GameObject("MuzikaGromche_GlobalBehaviour", typeof(GlobalBehaviour));
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.GetComponent<GlobalBehaviour>();
            }
            return instance;
        }
    }
}
