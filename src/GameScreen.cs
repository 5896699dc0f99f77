/*
 * Ties the game screen's layers together and keeps its score state: met grows with each board lift
 * and gold with each score report. Start registers this screen as listener on the diamond, gear,
 * timer and pause layers. Time-out freezes the board, plays the time-up animation and then shows
 * the high score layer with both values.
 */
using EvmeTo;
using UnityEngine;

public class GameScreen : MonoBehaviour, DiamondLayer.IDiamondLayerListener, GearLayer.IGearLayerListener, PauseLayer.IPauseLayerListener, Timer.ITimerListener {

    public DiamondLayer diamondLayer;
    public GearLayer gearLayer;
    public Timer timer;
    public Metter meter;
    public LabelGui goldLabel;
    public PauseLayer pauseLayer;
    public Actor timeupActor;
    public HightscoreLayer highscoreLayer;
    public AudioSource bgMusic;

    private int met;
    private int gold;

    void Awake()
    {
        HightscoreLayer.Init();
        // Calls BridgeHelper.setAdVisibility twice with different flag pairs; Timer_TimeOut makes
        // the same two calls with the values swapped.
        BridgeHelper.setAdVisibility(true, true);
        BridgeHelper.setAdVisibility(false, false);
    }

    void Start()
    {
        diamondLayer.addDiamondLayerListener(this);
        gearLayer.addGearLayerListener(this);
        timer.addTimerListener(this);
        pauseLayer.addPauseLayerListener(this);

        if (SoundManager.MusicEnabled)
        {
            bgMusic.Play();
        }
    }
    
    /// <summary>
    /// Each lift turns the gear, adds 90 to the timer and adds ten met per row; e.g. a two-row lift
    /// gives +20.
    /// </summary>
    public void DiamondLayer_MoveDiamondUp(int row, float duration)
    {
        gearLayer.Rotation(duration);
        timer.addTime(90);
        met += row * 10;
        meter.setMeter(met);
    }

    public void DiamondLayer_AddScore(int score)
    {
        gold += score;
        goldLabel.setText(gold + "$");
        goldLabel.Build();
    }
    
    public void Timer_TimeOut()
    {
        BridgeHelper.setAdVisibility(true, false);
        BridgeHelper.setAdVisibility(false, true);

        if (bgMusic.isPlaying)
        {
            bgMusic.Stop();
        }
        
        // This flag is what Gear_Pause checks, so the game cannot be paused after time runs out.
        diamondLayer.timeout = true;
        timeupActor.addAction(
            new ActionSequence(
                new ActionMoveTo(0, 0, 1, Interpolation.bounceOut),
                new ActionRunnable(
                    delegate
                    {
                        timeupActor.gameObject.SetActive(false);
                        highscoreLayer.Show(gold, met);
                        print(met + " , " + gold);
                    }
                )
            )
        );
    }

    public void Gear_Hint()
    {
        diamondLayer.Hint();
    }

    public void Gear_Pause()
    {
        if (!diamondLayer.timeout)
        {
            // A time scale of 0 stops scaled time, which freezes Update logic that uses deltaTime
            // and the timers that rely on it.
            Time.timeScale = 0;        
            pauseLayer.gameObject.SetActive(true);
        }
    }

    public void PauseLayer_MusicEnabled(bool isEnabled)
    {
        if (isEnabled)
        {
            bgMusic.Play();
        }
        else
        {
            bgMusic.Pause();
        }
    }
}
