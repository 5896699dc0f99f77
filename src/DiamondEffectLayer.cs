using System.Collections;
using EvmeTo;
using UnityEngine;

/// <summary>
/// Short-lived effects: the line gem's four beams and the bomb's blast.
/// </summary>
public class DiamondEffectLayer : MonoBehaviour
{
    public GameObject beamPrefab;
    public GameObject bombEffectPrefab;

    /// <summary>
    /// Beam colour by gem id 1 to 7; index 0 is unused.
    /// </summary>
    private static Color[] colors =
    {
        Color.white,
        new Color(1f, 0.2f, 0.2f),
        new Color(1f, 0.6f, 0.1f),
        new Color(1f, 1f, 0.2f),
        new Color(0.2f, 1f, 0.3f),
        new Color(0.3f, 0.5f, 1f),
        new Color(0.8f, 0.3f, 1f),
        Color.white
    };

    /// <summary>
    /// Four beams in the gem's colour run from the centre to the four ends, then go.
    /// </summary>
    public void CreateDiamondLineEffects(Vector3 centre, Vector3 left, Vector3 right, Vector3 top, Vector3 bottom, int id, float duration)
    {
        CreateBeam(centre, left, colors[id], duration);
        CreateBeam(centre, right, colors[id], duration);
        CreateBeam(centre, top, colors[id], duration);
        CreateBeam(centre, bottom, colors[id], duration);
    }

    private void CreateBeam(Vector3 from, Vector3 to, Color color, float duration)
    {
        Vector3 diff = to - from;
        GameObject beam = Instantiate(beamPrefab) as GameObject;
        beam.transform.parent = transform;
        beam.transform.position = from;
        beam.transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg);
        beam.GetComponent<SpriteRenderer>().color = color;
        beam.GetComponent<Actor>().addAction(new ActionSequence(
            new ActionMoveBy(diff.x, diff.y, duration),
            new ActionRunnable(delegate { Destroy(beam); })));
    }

    public void CreateBombEffect(Vector3 position, float duration)
    {
        GameObject effect = Instantiate(bombEffectPrefab) as GameObject;
        effect.transform.parent = transform;
        effect.transform.position = position;
        StartCoroutine(DestroyLater(effect, duration));
    }

    private IEnumerator DestroyLater(GameObject effect, float duration)
    {
        yield return new WaitForSeconds(duration);
        Destroy(effect);
    }
}
