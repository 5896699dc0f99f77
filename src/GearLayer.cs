/*
 * Wires a hint button and a pause button to one listener and spins the gears. Start gives each
 * button its index and registers this object, so PKButton_Clicked can tell the buttons apart and
 * call Gear_Hint or Gear_Pause. A listener must be set through addGearLayerListener before the
 * first click.
 */
using EvmeTo;
using UnityEngine;

public class GearLayer : MonoBehaviour, PKButton.IPKButtonListener
{
    private const int HINT = 0;
    private const int PAUSE = 1;

    public PKButton hintButton;
    public PKButton pauseButton;
    public Actor[] gears;

    private IGearLayerListener gearLayerListener;

    public interface IGearLayerListener
    {
        void Gear_Hint();
        void Gear_Pause();
    }

    public void addGearLayerListener(IGearLayerListener gearLayerListener)
    {
        this.gearLayerListener = gearLayerListener;
    }

    void Start()
    {
        hintButton.buttonIndex = HINT;
        pauseButton.buttonIndex = PAUSE;
        hintButton.addPKButtonListener(this);
        pauseButton.addPKButtonListener(this);
    }

    /// <summary>
    /// Each gear makes one full turn from its current angle over the duration.
    /// </summary>
    public void Rotation(float duration)
    {
        foreach (Actor gear in gears)
        {
            // The target is the current angle plus 360, so each gear ends one turn further on,
            // wherever it started.
            gear.addAction(new ActionRotateTo(gear.transform.localEulerAngles.z + 360, duration));
        }
    }

    public void PKButton_Clicked(int buttonIndex)
    {
        if (buttonIndex == HINT)
        {
            gearLayerListener.Gear_Hint();
        }
        else if (buttonIndex == PAUSE)
        {
            gearLayerListener.Gear_Pause();
        }
    }
}
