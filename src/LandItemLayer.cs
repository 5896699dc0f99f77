using System.Collections.Generic;
using EvmeTo;
using UnityEngine;

/// <summary>
/// The land under the gems, in the same cells. It starts empty; each rise fills the bottom rows
/// with new random land coming up from below the board.
/// </summary>
public class LandItemLayer : MonoBehaviour
{
    public GameObject dirtPrefab;
    public GameObject goldPrefab;
    public GameObject colorLandPrefab;
    public GameObject lightningLandPrefab;

    private enum Kind
    {
        Dirt,
        Gold,
        ColorLand,
        LightningLand
    }

    private const int GOLD_SCORE = 10;
    private const int rows = Constants.ROWS;
    private const int cols = Constants.COLS;

    private GameObject[,] lands = new GameObject[rows, cols];
    private Kind[,] kinds = new Kind[rows, cols];

    private ILandItemLayerListener landItemLayerListener;

    public void addLandItemLayerListener(ILandItemLayerListener landItemLayerListener)
    {
        this.landItemLayerListener = landItemLayerListener;
    }

    /// <summary>
    /// Moves all land up by row cells over the duration; the bottom row rows get new land that
    /// starts below the board and rises with the rest.
    /// </summary>
    public void MoveLandUp(int row, float duration)
    {
        GameObject[,] newLands = new GameObject[rows, cols];
        Kind[,] newKinds = new Kind[rows, cols];
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (lands[i, j] == null)
                    continue;
                if (i - row < 0)
                {
                    Destroy(lands[i, j]);
                    continue;
                }
                Rise(lands[i, j], row, duration);
                newLands[i - row, j] = lands[i, j];
                newKinds[i - row, j] = kinds[i, j];
            }
        for (int i = rows - row; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                Kind kind = RandomKind();
                GameObject land = Instantiate(PrefabOf(kind)) as GameObject;
                land.transform.parent = transform;
                land.transform.position = Diamond.CalculatePosition(i + row, j);
                Rise(land, row, duration);
                newLands[i, j] = land;
                newKinds[i, j] = kind;
            }
        lands = newLands;
        kinds = newKinds;
        UpdateAnchors();
    }

    private void Rise(GameObject land, int row, float duration)
    {
        land.GetComponent<Actor>().addAction(new ActionMoveBy(0, row * Constants.SIZE, duration));
    }

    /// <summary>
    /// Mostly dirt, some gold, rarely colour or lightning land.
    /// </summary>
    private Kind RandomKind()
    {
        int r = Random.Range(0, 100);
        if (r < 75)
            return Kind.Dirt;
        if (r < 92)
            return Kind.Gold;
        if (r < 96)
            return Kind.ColorLand;
        return Kind.LightningLand;
    }

    private GameObject PrefabOf(Kind kind)
    {
        switch (kind)
        {
            case Kind.Gold:
                return goldPrefab;
            case Kind.ColorLand:
                return colorLandPrefab;
            case Kind.LightningLand:
                return lightningLandPrefab;
            default:
                return dirtPrefab;
        }
    }

    /// <summary>
    /// A gem cleared at (i, j) digs the four cells beside it.
    /// </summary>
    public void DiamondEatten(int imatrix, int jmatrix)
    {
        Dig(imatrix - 1, jmatrix);
        Dig(imatrix + 1, jmatrix);
        Dig(imatrix, jmatrix - 1);
        Dig(imatrix, jmatrix + 1);
    }

    public void EatByBombOrLine(List<Point> points)
    {
        for (int k = 0; k < points.Count; k++)
            Dig(points[k].x, points[k].y);
    }

    /// <summary>
    /// The piece is gone from the grid before its kind's callback runs, so chains end.
    /// </summary>
    private void Dig(int imatrix, int jmatrix)
    {
        if (withoutLand(imatrix, jmatrix))
            return;
        Kind kind = kinds[imatrix, jmatrix];
        Destroy(lands[imatrix, jmatrix]);
        lands[imatrix, jmatrix] = null;
        UpdateAnchors();
        switch (kind)
        {
            case Kind.Gold:
                landItemLayerListener.LandItemLayer_AddScore(GOLD_SCORE);
                break;
            case Kind.ColorLand:
                landItemLayerListener.LandItemLayer_EatColorLand(imatrix, jmatrix);
                break;
            case Kind.LightningLand:
                landItemLayerListener.LandItemLayer_EatLightningLand(imatrix, jmatrix);
                break;
        }
    }

    /// <summary>
    /// Cells off the board count as having no land.
    /// </summary>
    public bool withoutLand(int imatrix, int jmatrix)
    {
        return imatrix < 0 || imatrix >= rows || jmatrix < 0 || jmatrix >= cols || lands[imatrix, jmatrix] == null;
    }

    /// <summary>
    /// The highest land row of the column, or rows when it has none.
    /// </summary>
    public int getTopLandRow(int jmatrix)
    {
        for (int i = 0; i < rows; i++)
            if (lands[i, jmatrix] != null)
                return i;
        return rows;
    }

    /// <summary>
    /// True once row 4 has no land in any column.
    /// </summary>
    public bool CheckMoveUp()
    {
        for (int j = 0; j < cols; j++)
            if (lands[4, j] != null)
                return false;
        return true;
    }

    private void UpdateAnchors()
    {
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
                if (lands[i, j] != null)
                    lands[i, j].GetComponent<LandAnchors>().setAnchors(withoutLand(i - 1, j), withoutLand(i, j - 1), withoutLand(i, j + 1), j % 2 == 0);
    }

    public interface ILandItemLayerListener
    {
        void LandItemLayer_EatColorLand(int imatrix, int jmatrix);
        void LandItemLayer_EatLightningLand(int imatrix, int jmatrix);
        void LandItemLayer_AddScore(int score);
    }
}
