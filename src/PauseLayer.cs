/*
 * Handles the pause screen's two buttons. Resume hides the layer and sets Time.timeScale back to
 * 1. Music flips the stored music setting and passes the new value to the listener, which must be
 * set before that button is clicked.
 */
using EvmeTo;
using UnityEngine;

public class PauseLayer : MonoBehaviour, PKButton.IPKButtonListener
{
    private const int RESUME = 0;
    private const int MUSIC = 1;

    public PKButton resumeButton;
    public PKButton musicButton;

    private IPauseLayerListener pauseLayerListener;

    public interface IPauseLayerListener
    {
        void PauseLayer_MusicEnabled(bool isEnabled);
    }

    public void addPauseLayerListener(IPauseLayerListener pauseLayerListener)
    {
        this.pauseLayerListener = pauseLayerListener;
    }

    /// <summary>
    /// The layer starts hidden, so this runs the first time it is shown.
    /// </summary>
    void Start()
    {
        resumeButton.buttonIndex = RESUME;
        musicButton.buttonIndex = MUSIC;
        resumeButton.addPKButtonListener(this);
        musicButton.addPKButtonListener(this);
    }

    public void PKButton_Clicked(int buttonIndex)
    {
        if (buttonIndex == RESUME)
        {
            gameObject.SetActive(false);
            // Scaled-time code such as Timer's countdown stands still until this is set back to 1.
            Time.timeScale = 1;
        }
        else if (buttonIndex == MUSIC)
        {
            SoundManager.MusicEnabled = !SoundManager.MusicEnabled;
            // MusicEnabled is read back from PlayerPrefs after the set, so the listener gets the
            // value just saved.
            pauseLayerListener.PauseLayer_MusicEnabled(SoundManager.MusicEnabled);
        }
    }
}
