using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Draws the colour-clearer's bolts: one from the first point to each other point. The bolt
/// sprite is one unit long along x with its pivot in the middle; it is stretched and turned.
/// </summary>
public class LightningLayer : MonoBehaviour
{
    public GameObject boltPrefab;

    private const float FINISH_DELAY = 0.5f;

    private List<Vector3> points = new List<Vector3>();
    private List<GameObject> bolts = new List<GameObject>();
    private ILightningLayerListener lightningLayerListener;

    public void addLightningLayerListener(ILightningLayerListener lightningLayerListener)
    {
        this.lightningLayerListener = lightningLayerListener;
    }

    public void addLightningPoint(Vector3 position)
    {
        points.Add(position);
    }

    public void Lightning()
    {
        for (int k = 1; k < points.Count; k++)
        {
            Vector3 diff = points[k] - points[0];
            GameObject bolt = Instantiate(boltPrefab) as GameObject;
            bolt.transform.parent = transform;
            bolt.transform.position = points[0] + diff / 2;
            bolt.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
            bolt.transform.localScale = new Vector3(diff.magnitude, 1, 1);
            bolts.Add(bolt);
        }
        StartCoroutine(Finish());
    }

    private IEnumerator Finish()
    {
        yield return new WaitForSeconds(FINISH_DELAY);
        lightningLayerListener.LightningLayer_Finish();
    }

    public void ClearLightning()
    {
        for (int k = 0; k < bolts.Count; k++)
            Destroy(bolts[k]);
        bolts.Clear();
        points.Clear();
    }

    public interface ILightningLayerListener
    {
        void LightningLayer_Finish();
    }
}
