/*
 * Shows a finished game's gold and depth beside the best of each. The bests are static and stored
 * in PlayerPrefs under "bestGold" and "bestDepth". Init must run before the first Show; otherwise
 * the bests start at 0 and any positive score replaces the stored record, even a lower one.
 */
using EvmeTo;
using UnityEngine;

public class HightscoreLayer : MonoBehaviour
{
    public LabelGui goldLabel;
    public LabelGui depthLabel;
    public LabelGui bestGoldLabel;
    public LabelGui bestDepthLabel;

    private static int bestGold;
    private static int bestDepth;

    public static void Init()
    {
        bestGold = PlayerPrefs.GetInt("bestGold", 0);
        bestDepth = PlayerPrefs.GetInt("bestDepth", 0);
    }

    /// <summary>
    /// Shows the layer with this game's gold and depth and the bests, keeping any new best.
    /// </summary>
    public void Show(int gold, int depth)
    {
        gameObject.SetActive(true);
        if (gold > bestGold)
        {
            bestGold = gold;
            PlayerPrefs.SetInt("bestGold", bestGold);
        }
        if (depth > bestDepth)
        {
            bestDepth = depth;
            PlayerPrefs.SetInt("bestDepth", bestDepth);
        }
        // Writes the prefs to disk on every Show, including when no best changed.
        PlayerPrefs.Save();
        SetLabel(goldLabel, gold + "$");
        SetLabel(depthLabel, depth + "m");
        SetLabel(bestGoldLabel, bestGold + "$");
        SetLabel(bestDepthLabel, bestDepth + "m");
    }

    private void SetLabel(LabelGui label, string text)
    {
        label.setText(text);
        label.Build();
    }
}
