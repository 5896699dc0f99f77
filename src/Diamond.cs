using EvmeTo;
using UnityEngine;

/// <summary>
/// One gem. Moves take the new cell at once and animate by the cell difference through the Actor,
/// so moves that overlap add up. Throwaway effect gems have no listener and ignore presses.
/// </summary>
public class Diamond : MonoBehaviour
{
    /// <summary>
    /// 1 to 6 are colours, 7 is the colour-clearer.
    /// </summary>
    public int id;
    public int imatrix;
    public int jmatrix;

    public bool CanEat { get; set; }
    public int EatId { get; set; }
    public bool IsDragged { get; set; }
    public bool IsSpecial { get; set; }
    public bool IsDiamondBomb { get; set; }
    public bool IsDiamondLine { get; set; }

    public enum Direct
    {
        TOP,
        BOTTOM,
        LEFT,
        RIGHT
    }

    private const float SWAP_TIME = 0.3f;
    private const float EFFECT_TIME = 0.3f;
    private const float ROTATION_SPEED = 180f;

    private IDiamondListener diamondListener;
    private Vector3 mouseDownPosition;
    private bool rotating = false;
    private float angle = 0;

    public void addDiamondListener(IDiamondListener diamondListener)
    {
        this.diamondListener = diamondListener;
    }

    public static Vector3 CalculatePosition(int imatrix, int jmatrix)
    {
        return new Vector3(Constants.LEFT + (jmatrix + 0.5f) * Constants.SIZE, Constants.TOP - (imatrix + 0.5f) * Constants.SIZE, 0);
    }

    public void setPosition(int imatrix, int jmatrix)
    {
        this.imatrix = imatrix;
        this.jmatrix = jmatrix;
        transform.position = CalculatePosition(imatrix, jmatrix);
    }

    /// <summary>
    /// Takes the new cell now and returns the move by the cell difference.
    /// </summary>
    private Action MoveToCell(int imatrix, int jmatrix, float duration)
    {
        int di = imatrix - this.imatrix;
        int dj = jmatrix - this.jmatrix;
        this.imatrix = imatrix;
        this.jmatrix = jmatrix;
        return new ActionMoveBy(dj * Constants.SIZE, -di * Constants.SIZE, duration);
    }

    public void FallTo(int imatrix, int jmatrix, float duration)
    {
        GetComponent<Actor>().addAction(MoveToCell(imatrix, jmatrix, duration));
    }

    public void SortTo(int imatrix, int jmatrix, float duration)
    {
        GetComponent<Actor>().addAction(MoveToCell(imatrix, jmatrix, duration));
    }

    /// <summary>
    /// A gem sent above row 0 has left the board and is destroyed when the move ends.
    /// </summary>
    public void MoveUp(int imatrix, int jmatrix, float duration)
    {
        Action move = MoveToCell(imatrix, jmatrix, duration);
        if (imatrix < 0)
            move = new ActionSequence(move, new ActionRunnable(delegate { Destroy(gameObject); }));
        GetComponent<Actor>().addAction(move);
    }

    public void SwapTo(int imatrix, int jmatrix, int number)
    {
        GetComponent<Actor>().addAction(new ActionSequence(
            MoveToCell(imatrix, jmatrix, SWAP_TIME),
            new ActionRunnable(delegate { diamondListener.Diamond_SwapFinish(number); })));
    }

    /// <summary>
    /// The colour-clearer's swap; at the end it reports its cell and the partner's id.
    /// </summary>
    public void SwapTo(int imatrix, int jmatrix, bool byColor, int idOther)
    {
        GetComponent<Actor>().addAction(new ActionSequence(
            MoveToCell(imatrix, jmatrix, SWAP_TIME),
            new ActionRunnable(delegate { diamondListener.Diamond_SwapByColorFinish(this.imatrix, this.jmatrix, idOther); })));
    }

    public void EatAnimation()
    {
        GetComponent<Actor>().addAction(new ActionSequence(
            new ActionScaleTo(0, 0, EFFECT_TIME),
            new ActionRunnable(delegate { Destroy(gameObject); })));
    }

    public void CreateSpecialAnimation(int imatrix, int jmatrix)
    {
        Vector3 offset = CalculatePosition(imatrix, jmatrix) - transform.position;
        GetComponent<Actor>().addAction(new ActionSequence(
            new ActionMoveBy(offset.x, offset.y, EFFECT_TIME),
            new ActionRunnable(delegate { Destroy(gameObject); })));
    }

    public void Hint()
    {
        GetComponent<HintEffect>().Hint();
    }

    /// <summary>
    /// True turns the selected gem; false stops it upright.
    /// </summary>
    public void setRotationState(bool rotating)
    {
        this.rotating = rotating;
        if (!rotating)
        {
            angle = 0;
            transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// When the chosen cell is beside this gem, asks for the swap from the chosen cell toward this
    /// gem and answers true.
    /// </summary>
    public bool CheckSwapByClick(int ichoose, int jchoose)
    {
        if (System.Math.Abs(ichoose - imatrix) + System.Math.Abs(jchoose - jmatrix) != 1)
            return false;
        Direct direct;
        if (imatrix < ichoose)
            direct = Direct.TOP;
        else if (imatrix > ichoose)
            direct = Direct.BOTTOM;
        else if (jmatrix < jchoose)
            direct = Direct.LEFT;
        else
            direct = Direct.RIGHT;
        diamondListener.Diamond_MouseUp(ichoose, jchoose, direct);
        return true;
    }

    void Update()
    {
        if (rotating)
        {
            angle += ROTATION_SPEED * Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }

    void OnMouseDown()
    {
        if (diamondListener == null)
            return;
        mouseDownPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        diamondListener.Diamond_MouseDown(imatrix, jmatrix);
    }

    /// <summary>
    /// A drag of half a cell or more along its main axis gives the direction; y grows upward.
    /// </summary>
    void OnMouseUp()
    {
        if (diamondListener == null)
            return;
        Vector3 drag = Camera.main.ScreenToWorldPoint(Input.mousePosition) - mouseDownPosition;
        float half = Constants.SIZE / 2;
        if (Mathf.Abs(drag.x) >= Mathf.Abs(drag.y))
        {
            if (Mathf.Abs(drag.x) >= half)
                diamondListener.Diamond_MouseUp(imatrix, jmatrix, drag.x > 0 ? Direct.RIGHT : Direct.LEFT);
        }
        else if (Mathf.Abs(drag.y) >= half)
        {
            diamondListener.Diamond_MouseUp(imatrix, jmatrix, drag.y > 0 ? Direct.TOP : Direct.BOTTOM);
        }
    }

    public interface IDiamondListener
    {
        void Diamond_MouseUp(int imatrix, int jmatrix, Direct direct);
        void Diamond_MouseDown(int imatrix, int jmatrix);
        void Diamond_SwapFinish(int number);
        void Diamond_SwapByColorFinish(int icolor, int jcolor, int idOther);
    }
}
