using UnityEngine;

/// <summary>
/// Plays the clips under Resources/Sounds and keeps the music setting in PlayerPrefs.
/// </summary>
public static class SoundManager
{
    /// <summary>
    /// On by default; stored as the int "music", 1 = on.
    /// </summary>
    public static bool MusicEnabled
    {
        get { return PlayerPrefs.GetInt("music", 1) == 1; }
        set
        {
            PlayerPrefs.SetInt("music", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static void PlaySound(string name)
    {
        AudioSource.PlayClipAtPoint(Resources.Load<AudioClip>("Sounds/" + name), Vector3.zero);
    }
}
