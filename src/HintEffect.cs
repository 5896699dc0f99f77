/*
 * While IsHint is true, pulses the object's x and y scale between 1 and 1.1, swapping direction
 * every 0.3 seconds and keeping z. Hint starts the pulse on the upward half.
 */
using UnityEngine;

public class HintEffect : MonoBehaviour {

    public bool IsHint { get; set; }

    private float startS, endS, percent;
    private bool complete;
    private float time;
    private float duration = 0.3f;

    #region function    
    public void Hint()
    {
        IsHint = true;
        startS = 1;
        endS = 1.1f;
        time = 0;
    }
    #endregion

    #region lifecircle
    void Update()
    {
        if (IsHint)
        {   
            time += Time.deltaTime;
            complete = time >= duration;
            percent = time / duration;
            if(complete)
            {
                percent = 1;
                time = 0;
            }
            
            transform.localScale = new Vector3(startS + (endS-startS) * percent, startS + (endS-startS)*percent, transform.localScale.z);
            
            if (complete)
            {   
                // The exact comparison holds because startS is only ever set to the literals 1 or
                // 1.1.
                if (startS - 1 == 0)
                {
                    startS = 1.1f;
                    endS = 1f;
                }
                else
                {
                    startS = 1;
                    endS = 1.1f;
                }                
            }
        }
    }
    #endregion
}
