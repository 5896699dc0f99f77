using EvmeTo;
using UnityEngine;

public class Timer : MonoBehaviour
{
    public float time;
    public LabelGui label;

    private ITimerListener timerListener;
    private bool timeOut = false;
    private string shown;

    public interface ITimerListener
    {
        void Timer_TimeOut();
    }

    public void addTimerListener(ITimerListener timerListener)
    {
        this.timerListener = timerListener;
    }

    public void addTime(int seconds)
    {
        time += seconds;
    }

    /// <summary>
    /// Counts down in scaled time, so it stands still while the game is paused. At zero it stops
    /// and reports the time-out once.
    /// </summary>
    void Update()
    {
        if (timeOut)
        {
            return;
        }
        time -= Time.deltaTime;
        if (time <= 0)
        {
            time = 0;
            timeOut = true;
        }
        Show();
        if (timeOut)
        {
            timerListener.Timer_TimeOut();
        }
    }

    /// <summary>
    /// Shows the seconds left, rounded up, as minutes:seconds; the label is rebuilt only when the
    /// text changes.
    /// </summary>
    private void Show()
    {
        int seconds = (int)System.Math.Ceiling(time);
        string text = seconds / 60 + ":" + (seconds % 60).ToString("00");
        if (text != shown)
        {
            shown = text;
            label.setText(text);
            label.Build();
        }
    }
}
