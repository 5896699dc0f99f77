/*
 * Shows a depth on its label with an m suffix, so 12 reads "12m".
 */
using EvmeTo;
using UnityEngine;

public class Metter : MonoBehaviour
{
    public LabelGui label;

    public void setMeter(int depth)
    {
        label.setText(depth + "m");
        label.Build();
    }
}
