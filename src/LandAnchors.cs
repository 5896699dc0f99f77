/*
 * Shows or hides the three anchors, and mirrors the top one by flipping its x scale to -1 when
 * even is false.
 */
using UnityEngine;

public class LandAnchors : MonoBehaviour {

    public GameObject top;
    public GameObject left;
    public GameObject right;

    public void setAnchors(bool isTop, bool isLeft, bool isRight, bool even)
    {
        top.SetActive(isTop);
        left.SetActive(isLeft);
        right.SetActive(isRight);
        
        top.transform.localScale = new Vector3(even? 1 : -1, 1, 1);
    }
}
