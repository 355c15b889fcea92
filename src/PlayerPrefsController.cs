using System.Linq;
using UnityEngine;

/// <summary>
/// The player's saved progress. The properties read and write PlayerPrefs directly; the arrays are
/// loaded once and saved on demand.
/// </summary>
public static class PlayerPrefsController
{
    public static int playerWave
    {
        get { return PlayerPrefs.GetInt("playerWave", 0); }
        set { PlayerPrefs.SetInt("playerWave", value); }
    }

    public static int WallLvl
    {
        get { return PlayerPrefs.GetInt("WallLvl", 0); }
        set { PlayerPrefs.SetInt("WallLvl", value); }
    }

    public static int playerGems
    {
        get { return PlayerPrefs.GetInt("playerGems", 0); }
        set { PlayerPrefs.SetInt("playerGems", value); }
    }

    public static int[] heroeLvl = Enumerable.Range(0, 7).Select(i => PlayerPrefs.GetInt("heroeLvl" + i, 0)).ToArray();

    public static bool[] tutorialSteps = Enumerable.Range(0, 28).Select(i => PlayerPrefs.GetInt("tutorialSteps" + i, 0) == 1).ToArray();

    public static void SaveJustCharacters()
    {
        for (int i = 0; i < heroeLvl.Length; i++)
        {
            PlayerPrefs.SetInt("heroeLvl" + i, heroeLvl[i]);
        }
        PlayerPrefs.Save();
    }
}
