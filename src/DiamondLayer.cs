/*
 * Runs a match-three board of Diamond objects: it fills the grid, takes player swaps by drag or by
 * two clicks, finds runs of three, removes them while creating special diamonds, refills, and
 * shuffles when no move is left. A finished swap or spawn pass marks runs with CheckEatOne,
 * EatDiamonds removes them and sets off bomb and line chains through EatDiamondBombOrLine, and
 * FillDiamonds drops and spawns, looping back through CheckEatAfterSpawns while anything spawned.
 * Once the board settles, a swap that ate nothing is reverted, and then the board is either raised
 * when the land layer asks or checked for a possible move and shuffled. The diamonds grid is the
 * shared state, inputEnabled holds the player off between phases, and timeout blocks input
 * completely. A color diamond (id 7) instead marks every diamond of the swapped color and waits
 * for the lightning layer to call back before anything is eaten.
 */
using System.Collections;
using System.Collections.Generic;
using EvmeTo;
using UnityEngine;

public class DiamondLayer : MonoBehaviour, Diamond.IDiamondListener, LandItemLayer.ILandItemLayerListener, LightningLayer.ILightningLayerListener
{
    public GameObject[] diamondPrefabs;
    public GameObject diamondColorPrefab;
    public GameObject fireParticlePrefab;
    public GameObject lineParticlePrefab;
    public GameObject colorEffectPrefab;
    public Transform chooser;
    public LightningLayer lightningLayer;
    public DiamondEffectLayer diamondEffectLayer;
    public LandItemLayer landItemLayer;
    public Animator lightbar;

    /// <summary>
    /// Board grid indexed [row, column]. Row indices grow in the falling direction: new diamonds
    /// start at negative rows and fall to higher ones. Null marks an empty cell between an eat and
    /// the next fill.
    /// </summary>
    private Diamond[,] diamonds;
    private int rows;
    private int cols;
    /// <summary>
    /// Number of diamonds created by the latest SpawnDiamondOneCol pass. FillDiamonds reads it to
    /// choose between another cascade check and settling the board.
    /// </summary>
    private int spawnedCount = 0;

    /// <summary>
    /// True from a player swap until EatDiamonds removes any diamond. If it is still true when the
    /// board settles, FillDiamonds swaps the pair stored in id1..jd2 back.
    /// </summary>
    private bool Swaped = false;
    /// <summary>
    /// Set to false while a swap, cascade or board raise is running, and set back to true only when
    /// the board settles and timeout is not set.
    /// </summary>
    private bool inputEnabled = false;
    private bool oneSelected = false;
    /// <summary>
    /// Cell of the diamond picked by the first click of a two-click swap. Only meaningful while
    /// oneSelected is true.
    /// </summary>
    private int ichoose;
    private int jchoose;
    /// <summary>
    /// Set by LightningLayer_Finish so that the next EatDiamonds clears the lightning and skips
    /// combo counting and special-diamond creation.
    /// </summary>
    private bool eateByColor = false;
    /// <summary>
    /// combo counts consecutive eats and comboTime is the time since the last one. Update resets
    /// combo once two seconds pass without an eat.
    /// </summary>
    private int combo;
    private float comboTime;

    /// <summary>
    /// Pool of fresh group ids for CheckEatOne. CheckEatAfterSpawns refills it with 1..14 and each
    /// new group removes one, so ids stay distinct within a pass and 0 can mean "no group".
    /// </summary>
    private List<int> EattenIds = new List<int>();
    /// <summary>
    /// Cells of the current player swap, kept so that an unproductive swap can be undone. They are
    /// -1 when no swap is pending.
    /// </summary>
    private int id1 = -1;
    private int jd1 = -1;
    private int id2 = -1;
    private int jd2 = -1;

    /// <summary>
    /// The two cells of the last possible move found by CheckEatDiamondOne. Hint() highlights them.
    /// </summary>
    private Point hint1 = new Point();
    private Point hint2 = new Point();

    private IDiamondLayerListener diamondLayerListener;

    /// <summary>
    /// While true, no drag or click is accepted, and the places that would turn input back on leave
    /// it off.
    /// </summary>
    public bool timeout {
        get;
        set;
    }

    public void addDiamondLayerListener(IDiamondLayerListener diamondLayerListener)
    {
        this.diamondLayerListener = diamondLayerListener;
    }

    /// <summary>
    /// Builds a full rows x cols grid with random ids 1..6 (the int Random.Range upper bound is
    /// exclusive). Every diamond is created at a negative row and falls to its cell in 0.6 seconds.
    /// </summary>
    public void Init()
    {
        this.rows = Constants.ROWS;
        this.cols = Constants.COLS;
        this.diamonds = new Diamond[rows, cols];
        int imatrix = -1;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                int id = Random.Range(1, 7);
                Diamond diamond = CreateDiamond(imatrix, j, id);
                diamond.FallTo(i, j, 0.6f);

                this.diamonds[i, j] = diamond;
            }
            // Each grid row starts one row higher than the previous one: row 0 starts at -1, row 1
            // at -2, and so on. This keeps each column's stacking order while the pieces fall.
            imatrix--;
        }
    }

    /// <summary>
    /// Instantiates the prefab for an id from 1 to diamondPrefabs.Length, places it at the given
    /// cell, and registers this layer as its listener. The caller stores the result in the grid. Id
    /// 7 is not valid here; color diamonds go through CreateColorDiamond.
    /// </summary>
    private Diamond CreateDiamond(int imatrix, int jmatrix, int id)
    {
        GameObject diamondObj = Instantiate(diamondPrefabs[id - 1]) as GameObject;
        diamondObj.name = "Diamond";

        diamondObj.transform.parent = this.gameObject.transform;

        Diamond diamond = diamondObj.GetComponent<Diamond>();
        diamond.id = id;
        diamond.setPosition(imatrix, jmatrix);
        diamond.addDiamondListener(this);

        return diamond;
    }

    private void CreateDiamondLineEffect(int imatrix, int jmatrix, float duration)
    {
        CreateDiamondLineEffect(imatrix, jmatrix, diamonds[imatrix, jmatrix].id, duration);
    }

    /// <summary>
    /// Computes the cell position and the four ends of its row and column for the beam effect. The
    /// row ends sit 0.8 beyond the first and last column in x. The column ends sit 0.8 beyond row 0
    /// (+y) and the last row (-y).
    /// </summary>
    private void CreateDiamondLineEffect(int imatrix, int jmatrix, int id, float duration)
    {
        Vector3 tempv = new Vector3(0.8f, 0, 0);

        Vector3 tempvh = new Vector3(0, 0.8f, 0);

        Vector3 p1 = Diamond.CalculatePosition(imatrix, jmatrix);
        Vector3 p2 = Diamond.CalculatePosition(imatrix, 0) - tempv;
        Vector3 p3 = Diamond.CalculatePosition(imatrix, cols - 1) + tempv;
        Vector3 p4 = Diamond.CalculatePosition(0, jmatrix) + tempvh;
        Vector3 p5 = Diamond.CalculatePosition(rows - 1, jmatrix) - tempvh;

        diamondEffectLayer.CreateDiamondLineEffects(p1, p2, p3, p4, p5, id, duration);
    }

    /// <summary>
    /// Starts the selector's endless pulse and registers for land and lightning callbacks before
    /// Init, so that callbacks raised during the first cascade reach this layer. MoveDiamondUp(4,
    /// 0) then shifts the fresh board up by four rows at once. The delayed check waits for the
    /// falls before looking for runs.
    /// </summary>
    void Start()
    {
        this.chooser.gameObject.GetComponent<Actor>().addAction(new ActionRepeat(-1,
                new ActionSequence(
                    new ActionScaleTo(1.1f, 1.1f, 0.3f, Interpolation.sine),
                    new ActionScaleTo(1.0f, 1.0f, 0.3f, Interpolation.sine)
                    ))
        );
        lightningLayer.addLightningLayerListener(this);
        landItemLayer.addLandItemLayerListener(this);
        Init();
        MoveDiamondUp(4, 0f);
        StartCoroutine(CheckEatAfterSpawns(0.5f));
    }

    /// <summary>
    /// Handles a drag from a diamond. The swap goes to the neighbor in the drag direction. A drag
    /// off the board edge does nothing except give input back.
    /// </summary>
    public void Diamond_MouseUp(int imatrix, int jmatrix, Diamond.Direct direct)
    {
        if (timeout)
            return;
        if (!inputEnabled)
            return;
        // Input is taken away before the switch so that no other gesture can start while the swap
        // animates. Every branch that does not swap restores it.
        inputEnabled = false;
        switch (direct)
        {
            case Diamond.Direct.TOP:
                if (imatrix > 0)
                    SwapDiamonds(imatrix, jmatrix, imatrix - 1, jmatrix, true);
                else
                    inputEnabled = true;
                break;
            case Diamond.Direct.BOTTOM:
                if (imatrix < rows - 1)
                    SwapDiamonds(imatrix, jmatrix, imatrix + 1, jmatrix, true);
                else
                    inputEnabled = true;
                break;
            case Diamond.Direct.LEFT:
                if (jmatrix > 0)
                    SwapDiamonds(imatrix, jmatrix, imatrix, jmatrix - 1, true);
                else
                    inputEnabled = true;
                break;
            case Diamond.Direct.RIGHT:
                if (jmatrix < cols - 1)
                    SwapDiamonds(imatrix, jmatrix, imatrix, jmatrix + 1, true);
                else
                    inputEnabled = true;
                break;
        }
    }

    /// <summary>
    /// Two-click selection. The first click marks a diamond and shows the chooser over it. A second
    /// click on a diamond for which CheckSwapByClick(previous cell) returns true clears the
    /// selection. Any other second click moves the selection to the newly clicked diamond.
    /// </summary>
    public void Diamond_MouseDown(int imatrix, int jmatrix)
    {
        if (timeout)
            return;
        
        if (!inputEnabled)
            return;
        if (!oneSelected)
        {
            oneSelected = true;
            ichoose = imatrix;
            jchoose = jmatrix;
            this.diamonds[imatrix, jmatrix].setRotationState(true);
            chooser.position = this.diamonds[imatrix, jmatrix].gameObject.transform.position;
            chooser.gameObject.SetActive(true);
        }
        else
        {
            if (diamonds[imatrix, jmatrix].CheckSwapByClick(ichoose, jchoose))
            {
                chooser.gameObject.SetActive(false);
                this.diamonds[imatrix, jmatrix].setRotationState(false);
                this.diamonds[ichoose, jchoose].setRotationState(false);
                oneSelected = false;
                ichoose = -1;
                jchoose = -1;
            }
            else
            {
                this.diamonds[ichoose, jchoose].setRotationState(false);
                this.diamonds[imatrix, jmatrix].setRotationState(true);
                chooser.position = this.diamonds[imatrix, jmatrix].gameObject.transform.position;
                chooser.gameObject.SetActive(true);
                oneSelected = true;
                ichoose = imatrix;
                jchoose = jmatrix;
            }
        }
    }

    /// <summary>
    /// Called when swap animations finish. Only a positive number triggers the scan. In a plain
    /// swap, SwapDiamonds passes 0 to one diamond and 1 to the other. The scan marks runs across
    /// the whole board and then eats them at once.
    /// </summary>
    public void Diamond_SwapFinish(int number)
    {
        if (number > 0)
        {
            spawnedCount = 0;
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                {
                    CheckEatOne(diamonds[i, j]);
                }
            StartCoroutine(EatDiamonds(0));
        }
    }

    /// <summary>
    /// Finish of a color-diamond swap. It marks the color diamond and every diamond whose id equals
    /// idOther as eatable and adds a lightning point at each. Eating is put off until the lightning
    /// layer calls LightningLayer_Finish.
    /// </summary>
    public void Diamond_SwapByColorFinish(int icolor, int jcolor, int idOther)
    {
        diamonds[icolor, jcolor].CanEat = true;
        lightningLayer.addLightningPoint(diamonds[icolor, jcolor].gameObject.transform.position);

        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (diamonds[i, j] != null && diamonds[i, j].id == idOther)
                {
                    diamonds[i, j].CanEat = true;
                    lightningLayer.addLightningPoint(diamonds[i, j].gameObject.transform.position);
                }
            }
        lightningLayer.Lightning();
    }

    /// <summary>
    /// Returns the board to its idle look: no selection, no chooser, no rotating diamonds. It also
    /// clears the color-eat flag.
    /// </summary>
    private void SetStandStateDiamonds()
    {
        eateByColor = false;
        oneSelected = false;
        chooser.gameObject.SetActive(false);
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
                if( this.diamonds[i, j] != null)
                    this.diamonds[i, j].setRotationState(false);
    }

    /// <summary>
    /// Swaps two grid cells, both visually and in the array. With swaped true it is a player move,
    /// recorded for a possible revert. With swaped false it is the revert itself, which plays the
    /// fail sound. An empty cell cancels the swap and gives input back.
    /// </summary>
    private void SwapDiamonds(int i1, int j1, int i2, int j2, bool swaped)
    {
        if (diamonds[i1, j1] == null || diamonds[i2, j2] == null)
        {
            if (!timeout)
                inputEnabled = true;
            return;
        }
		Swaped = swaped;
		if (swaped)
        {
			id1 = i1;
			jd1 = j1;
			id2 = i2;
			jd2 = j2;
		}
        else
        {
			id1 = -1;
			jd1 = -1;
			id2 = -1;
			jd2 = -1;
		}
		if (swaped)
        {
		// When exactly one side is a color diamond (id 7), that side gets SwapTo with the other
		// diamond's id, which leads to the color-clear path. The other side gets 0. If both or
		// neither are id 7, it is a plain swap.
		if (diamonds[i1, j1].id == 7  &&  diamonds[i2, j2].id != 7)
				{
					diamonds[i1, j1].SwapTo(i2, j2, true, diamonds[i2, j2].id);
					diamonds[i2, j2].SwapTo(i1, j1, 0);
				}
				else if (diamonds[i1, j1].id != 7  &&  diamonds[i2, j2].id == 7)
				{
					diamonds[i1, j1].SwapTo(i2, j2, 0);
					diamonds[i2, j2].SwapTo(i1, j1, true, diamonds[i1, j1].id);
				}
				else
				{
					// In a plain swap, only the second diamond gets 1 as its finish number, and
					// both are flagged as dragged. CreateBombDiamond uses the dragged flag to put
					// a new bomb where the player moved.
					diamonds[i1, j1].SwapTo(i2, j2, 0);
					diamonds[i2, j2].SwapTo(i1, j1, 1);
					diamonds[i1, j1].IsDragged = true;
					diamonds[i2, j2].IsDragged = true;
					diamonds[i1, j1].setRotationState(false);
					diamonds[i2, j2].setRotationState(false);
					chooser.gameObject.SetActive(false);
				}

			SoundManager.PlaySound("move");

		}
        else
        {
SoundManager.PlaySound("movefail");
			diamonds[i1, j1].SwapTo(i2, j2, 0);
			diamonds[i2, j2].SwapTo(i1, j1, 0);
		}
		// The array swap comes after the SwapTo calls because those calls read both diamonds from
		// their old cells.
		Diamond temp = diamonds[i1, j1];
		diamonds[i1, j1] = diamonds[i2, j2];
		diamonds[i2, j2] = temp;
    }

    /// <summary>
    /// Marks the diamond as the middle of a horizontal and/or vertical run of three and gives the
    /// run a group id (EatId). If any of the three already carries a group id, that id spreads to
    /// the others, so overlapping runs merge. For example, a row run across columns 2..5 is marked
    /// from centre 3 and then from centre 4, and both share one id. A vertical run crossing it
    /// joins the same group.
    /// </summary>
    private void CheckEatOne(Diamond diamond)
    {
        if (diamond == null)
            return;
        int imatrix = diamond.imatrix;
        int jmatrix = diamond.jmatrix;
        int id = diamond.id;

        int count = 0;
        if (jmatrix > 0 && this.diamonds[imatrix, jmatrix - 1] != null && this.diamonds[imatrix, jmatrix - 1].id == id)
            count++;
        if (jmatrix < cols - 1 && this.diamonds[imatrix, jmatrix + 1] != null && this.diamonds[imatrix, jmatrix + 1].id == id)
            count++;
        // Both horizontal neighbors match, so this cell is the centre of three. When the run's
        // cells carry different ids, the first non-zero id in the order centre, left, right wins.
        if (count == 2)
        {
            if (diamonds[imatrix, jmatrix].EatId != 0)
            {
                int eatid = diamonds[imatrix, jmatrix].EatId;
                diamonds[imatrix, jmatrix - 1].EatId = eatid;
                diamonds[imatrix, jmatrix + 1].EatId = eatid;
            }
            else if (diamonds[imatrix, jmatrix - 1].EatId != 0)
            {
                int eatid = diamonds[imatrix, jmatrix - 1].EatId;
                diamonds[imatrix, jmatrix].EatId = eatid;
                diamonds[imatrix, jmatrix + 1].EatId = eatid;
            }
            else if (diamonds[imatrix, jmatrix + 1].EatId != 0)
            {
                int eatid = diamonds[imatrix, jmatrix + 1].EatId;
                diamonds[imatrix, jmatrix - 1].EatId = eatid;
                diamonds[imatrix, jmatrix].EatId = eatid;
            }
            else
            {
                // None of the three is in a group yet, so a fresh id is drawn at random from the
                // pool and removed from it. The pool holds 14 ids per refill.
                int randomIndex = Random.Range(0, EattenIds.Count);
                int eatid = EattenIds[randomIndex];
                EattenIds.RemoveAt(randomIndex);
                diamonds[imatrix, jmatrix].EatId = eatid;
                diamonds[imatrix, jmatrix - 1].EatId = eatid;
                diamonds[imatrix, jmatrix + 1].EatId = eatid;
            }
            diamonds[imatrix, jmatrix].CanEat = true;
            diamonds[imatrix, jmatrix - 1].CanEat = true;
            diamonds[imatrix, jmatrix + 1].CanEat = true;
        }
        // The same test along the column, reusing count. A cell can be the centre of both a row
        // run and a column run.
        count = 0;
        if (imatrix > 0 && this.diamonds[imatrix - 1, jmatrix] != null && this.diamonds[imatrix - 1, jmatrix].id == id)
            count++;
        if (imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix] != null && this.diamonds[imatrix + 1, jmatrix].id == id)
            count++;
        if (count == 2)
        {
            if (diamonds[imatrix, jmatrix].EatId != 0)
            {
                int eatid = diamonds[imatrix, jmatrix].EatId;
                diamonds[imatrix - 1, jmatrix].EatId = eatid;
                diamonds[imatrix + 1, jmatrix].EatId = eatid;
            }
            else if (diamonds[imatrix - 1, jmatrix].EatId != 0)
            {
                int eatid = diamonds[imatrix - 1, jmatrix].EatId;
                diamonds[imatrix, jmatrix].EatId = eatid;
                diamonds[imatrix + 1, jmatrix].EatId = eatid;
            }
            else if (diamonds[imatrix + 1, jmatrix].EatId != 0)
            {
                int eatid = diamonds[imatrix + 1, jmatrix].EatId;
                diamonds[imatrix - 1, jmatrix].EatId = eatid;
                diamonds[imatrix, jmatrix].EatId = eatid;
            }
            else
            {
                int randomIndex = Random.Range(0, EattenIds.Count);
                int eatid = EattenIds[randomIndex];
                EattenIds.RemoveAt(randomIndex);
                diamonds[imatrix, jmatrix].EatId = eatid;
                diamonds[imatrix - 1, jmatrix].EatId = eatid;
                diamonds[imatrix + 1, jmatrix].EatId = eatid;
            }
            diamonds[imatrix, jmatrix].CanEat = true;
            diamonds[imatrix - 1, jmatrix].CanEat = true;
            diamonds[imatrix + 1, jmatrix].CanEat = true;
        }
    }

    /// <summary>
    /// Eats every diamond marked CanEat. It groups them by (id, group id), handles bombs and lines,
    /// counts combos, turns groups of four or more into special diamonds, and then starts
    /// FillDiamonds. The delay lets the lightning or swap animation play first.
    /// </summary>
    private IEnumerator EatDiamonds(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        if (eateByColor)
            lightningLayer.ClearLightning();
        List<int> idList = new List<int>();
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                // The first pass only counts the distinct group ids, to know how many group lists
                // to create.
                if (this.diamonds[i, j] != null && this.diamonds[i, j].CanEat)
                {
                    if (idList.IndexOf(this.diamonds[i, j].EatId) == -1)
                        idList.Add(this.diamonds[i, j].EatId);
                }
            }
        // One list per distinct group id. A diamond goes into the first list whose first point has
        // the same color and group id, or else into the first empty list.
        List<List<Point>> eattens = new List<List<Point>>();
        for (int i = 0; i < idList.Count; i++)
            eattens.Add(new List<Point>());
        List<Point> eattenBombs = new List<Point>();
        List<Point> eattenLines = new List<Point>();
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (this.diamonds[i, j] != null && this.diamonds[i, j].CanEat)
                {
                    int id = this.diamonds[i, j].id;
                    bool drag = this.diamonds[i, j].IsDragged;
                    int eatid = this.diamonds[i, j].EatId;
                    // A special diamond that is eaten queues extra cells: a bomb queues its 8
                    // neighbors and a line queues its whole row and column. The queued cells are
                    // eaten after this pass, through EatDiamondBombOrLine.
                    if (this.diamonds[i, j].IsSpecial == true)
                    {
                        if (this.diamonds[i, j].IsDiamondBomb == true)
                        {
                            this.diamondEffectLayer.CreateBombEffect(Diamond.CalculatePosition(i, j), 0.3f);
SoundManager.PlaySound("bomb_effect");
							// Neighbor points can fall outside the board at an edge.
							// EatDiamondBombOrLine filters them.
							eattenBombs.Add(new Point(i, j - 1, id, 1));
                            eattenBombs.Add(new Point(i - 1, j - 1, id, 1));
                            eattenBombs.Add(new Point(i + 1, j - 1, id, 1));

                            eattenBombs.Add(new Point(i - 1, j, id, 1));
                            eattenBombs.Add(new Point(i + 1, j, id, 1));

                            eattenBombs.Add(new Point(i, j + 1, id, 1));
                            eattenBombs.Add(new Point(i - 1, j + 1, id, 1));
                            eattenBombs.Add(new Point(i + 1, j + 1, id, 1));
                        }
                        else if (this.diamonds[i, j].IsDiamondLine == true)
                        {
                            CreateDiamondLineEffect(i, j, 0.3f);
SoundManager.PlaySound("thunder");
                            for (int k = 0; k < cols; k++)
                                eattenLines.Add(new Point(i, k, id, 1));
                            for (int k = 0; k < rows; k++)
                                eattenLines.Add(new Point(k, j, id, 1));
                        }
                    }
                    // The cell is destroyed and emptied before grouping. Cells that are still null
                    // after the special diamonds are placed get refilled by FillDiamonds.
                    Destroy(this.diamonds[i, j].gameObject);
                    this.diamonds[i, j] = null;
                    landItemLayer.DiamondEatten(i, j);

                    for (int k = 0; k < eattens.Count; k++)
                    {
                        if (eattens[k].Count == 0)
                        {
                            eattens[k].Add(new Point(i, j, id, eatid, drag));
                            break;
                        }
                        else if (eattens[k][0].id == id && eattens[k][0].eatid == eatid)
                        {
                            eattens[k].Add(new Point(i, j, id, eatid, drag));
                            break;
                        }
                    }
                    // Any eat means the swap worked, so it must not be reverted.
                    Swaped = false;
                }
                else if (this.diamonds[i, j] != null)
                    this.diamonds[i, j].IsDragged = false;
            }

        // Chains run after the main pass. Cells already emptied here are skipped, so each diamond
        // is destroyed only once.
        if (eattenBombs.Count > 0)
        {
            EatDiamondBombOrLine(eattenBombs);
        }
        if (eattenLines.Count > 0)
        {
            EatDiamondBombOrLine(eattenLines);
        }
        // Combo sounds play from the second consecutive eat, with combo capped at 8. For example,
        // a third eat within two seconds gives combo 3 and plays "combos/combo2". The cap means
        // the highest sound is combo7.
        if (!eateByColor)
        {
            if (eattens.Count > 0)
            {
                comboTime = 0;
                combo++;
                if (combo >= 2)
                {
                    if (combo >= 8)
                        combo = 8;
                    SoundManager.PlaySound("combos/combo" + (combo - 1));
                }
            }
            // Special diamonds are created after the chains. A bomb or line set off in this step
            // therefore cannot destroy the new diamond.
            for (int i = 0; i < eattens.Count; i++)
                CreateSpecialDiamonds(eattens[i]);
        }
        eateByColor = false;
        if (landItemLayer.CheckMoveUp())
            lightbar.Play("LightBar");
        // If the swap ate nothing, the fill starts at once, so the revert is not delayed. After a
        // real eat, the fill waits 0.3 seconds.
        StartCoroutine(FillDiamonds(Swaped ? 0 : 0.3f));
    }

    /// <summary>
    /// Destroys the diamonds at the given points and plays an eat animation copy for each. Bombs or
    /// lines hit along the way queue their own areas, and those are handled by a recursive call.
    /// Each destroyed cell becomes null and is skipped later, so the recursion ends once no
    /// unexploded special is hit.
    /// </summary>
    private void EatDiamondBombOrLine(List<Point> eatten)
    {
        // The land layer is told about the whole point list, including empty or off-board points.
        // Only the diamond pass filters them.
        landItemLayer.EatByBombOrLine(eatten);
        List<Point> eattenBombs = new List<Point>();
        List<Point> eattenLines = new List<Point>();
        for (int i = 0; i < eatten.Count; i++)
        {
            Point point = eatten[i];
            // Out-of-range points and empty cells are skipped. This also covers the blasted
            // special itself when its own row or column includes it.
            if (point.x >= 0 && point.x < cols && point.y >= 0 && point.y < rows &&
                this.diamonds[point.x, point.y] != null)
            {
                int id = this.diamonds[point.x, point.y].id;
                if (this.diamonds[point.x, point.y].IsSpecial == true)
                {
                    if (this.diamonds[point.x, point.y].IsDiamondBomb == true)
                    {
                        this.diamondEffectLayer.CreateBombEffect(Diamond.CalculatePosition(point.x, point.y), 0.3f);
                        SoundManager.PlaySound("bomb_effect");
                        eattenBombs.Add(new Point(point.x, point.y - 1, id));
                        eattenBombs.Add(new Point(point.x - 1, point.y - 1, id));
                        eattenBombs.Add(new Point(point.x + 1, point.y - 1, id));

                        eattenBombs.Add(new Point(point.x - 1, point.y, id));
                        eattenBombs.Add(new Point(point.x + 1, point.y, id));

                        eattenBombs.Add(new Point(point.x, point.y + 1, id));
                        eattenBombs.Add(new Point(point.x - 1, point.y + 1, id));
                        eattenBombs.Add(new Point(point.x + 1, point.y + 1, id));
                    }
                    else if (this.diamonds[point.x, point.y].IsDiamondLine == true)
                    {
                        CreateDiamondLineEffect(point.x, point.y, 0.3f);
                        SoundManager.PlaySound("thunder");
                        for (int k = 0; k < cols; k++)
                            eattenLines.Add(new Point(point.x, k, id));
                        for (int k = 0; k < rows; k++)
                            eattenLines.Add(new Point(k, point.y, id));
                    }
                }
                Destroy(this.diamonds[point.x, point.y].gameObject);
                this.diamonds[point.x, point.y] = null;
                landItemLayer.DiamondEatten(point.x, point.y);
                // The grid object is already destroyed. A separate copy, not registered and not
                // stored, plays the eat animation at the same cell.
                CreateDiamondEffect(point.x, point.y, id);
            }
        }
        if (eattenBombs.Count > 0)
        {
            EatDiamondBombOrLine(eattenBombs);
        }
        if (eattenLines.Count > 0)
        {
            EatDiamondBombOrLine(eattenLines);
        }
    }

    /// <summary>
    /// Creates a display-only diamond at a cell and starts its eat animation. It is not placed in
    /// the grid and gets no listener. Id 7 uses the color prefab.
    /// </summary>
    private void CreateDiamondEffect(int i, int j, int id)
    {
        GameObject diamondObj = Instantiate((id == 7) ? diamondColorPrefab : diamondPrefabs[id - 1]) as GameObject;
        diamondObj.name = "Diamond";

        diamondObj.transform.parent = this.gameObject.transform;

        Diamond diamond = diamondObj.GetComponent<Diamond>();
        diamond.id = id;
        diamond.setPosition(i, j);
        diamond.EatAnimation();
    }

    /// <summary>
    /// Chooses the reward from the size and shape of a group. Four cells give a bomb. Five or more
    /// in one row or one column give a color diamond. Five or more in any other shape (L or T) give
    /// a line diamond. Exactly three cells only play eat effects. Other sizes produce nothing.
    /// </summary>
    private void CreateSpecialDiamonds(List<Point> eatten)
    {
        if (eatten.Count == 4)
        {
            CreateBombDiamond(eatten);
        }
        else if (eatten.Count >= 5)
        {
            // x is the row index in these points, so equal x across all points means one
            // horizontal run.
            bool sameRow = true;
            for (int i = 1; i < eatten.Count; i++)
            {
                if (eatten[0].x != eatten[i].x)
                {
                    sameRow = false;
                    break;
                }
            }
            if (sameRow == true)
            {
                CreateColorDiamond(eatten);
            }
            else
            {
                bool sameColumn = true;
                for (int i = 1; i < eatten.Count; i++)
                {
                    if (eatten[0].y != eatten[i].y)
                    {
                        sameColumn = false;
                        break;
                    }
                }
                if (sameColumn == true)
                {
                    CreateColorDiamond(eatten);
                }
                else
                {
                    CreateLineDiamond(eatten);
                }
            }
        }
        else if (eatten.Count == 3)
        {
            for (int i = 0; i < eatten.Count; i++)
            {
                Point point = eatten[i];
                CreateDiamondEffect(point.x, point.y, point.id);
            }
        }
    }

    /// <summary>
    /// The bomb goes to the first dragged cell in the group, the cell the player swapped into. If
    /// no cell was dragged, as in a cascade, it goes to the group's second point. It keeps that
    /// point's color.
    /// </summary>
    private void CreateBombDiamond(List<Point> eatten)
    {
        bool drag = false;
        Point point = new Point();
        for (int i = 0; i < eatten.Count; i++)
            if (eatten[i].isDragged == true)
            {
                point = eatten[i];
                drag = true;
                break;
            }
        if (drag == false)
        {
            point = eatten[1];
        }
        CreateEatDiamondSpecialEffect(eatten, point);
        Diamond diamond = CreateDiamond(point.x, point.y, point.id);
        diamond.IsDiamondBomb = true;
        diamond.IsSpecial = true;

        this.diamonds[point.x, point.y] = diamond;
        GameObject fireParticle = Instantiate(fireParticlePrefab) as GameObject;
        fireParticle.transform.parent = diamond.gameObject.transform;
        fireParticle.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Uses the middle point of the group. Points are collected in row-major order, so for a
    /// straight run of 5 (index 2) this is the centre cell, for example column 3 of a run across
    /// columns 1..5.
    /// </summary>
    private void CreateColorDiamond(List<Point> eatten)
    {
        int index = eatten.Count / 2;
        Point point = eatten[index];
        CreateEatDiamondSpecialEffect(eatten, point);
        CreateColorDiamond(point.x, point.y);
    }

    /// <summary>
    /// Places a color diamond (id 7) at the cell, overwriting the grid entry, with a listener and a
    /// color effect child in front. It is also used when the land layer reports a color land being
    /// eaten.
    /// </summary>
    private void CreateColorDiamond(int imatrix, int jmatrix)
    {
        GameObject diamondObj = Instantiate(diamondColorPrefab) as GameObject;
        diamondObj.name = "Diamond";

        diamondObj.transform.parent = this.gameObject.transform;

        Diamond diamond = diamondObj.GetComponent<Diamond>();
        diamond.id = 7;
        diamond.setPosition(imatrix, jmatrix);
        diamond.addDiamondListener(this);

        this.diamonds[imatrix, jmatrix] = diamond;
        GameObject colorEffect = Instantiate(colorEffectPrefab) as GameObject;
        colorEffect.transform.parent = diamondObj.transform;
        colorEffect.transform.localPosition = new Vector3(0, 0, 2);
    }

    /// <summary>
    /// Looks for the corner of an L or T: a point that shares its row with one other point and its
    /// column with a third. For the points (2,1),(2,2),(2,3),(3,2),(4,2), the scan picks (2,2). The
    /// found flag stops the outer loops once the inner break has ended the innermost loop.
    /// </summary>
    private void CreateLineDiamond(List<Point> eatten)
    {
        Point point = new Point();
        bool found = false;
        for (int i = 0; i < eatten.Count && !found; i++)
        {
            Point point1 = eatten[i];
            for (int j = 0; j < eatten.Count && !found; j++)
            {
                if (i != j)
                {
                    Point point2 = eatten[j];
                    if (point1.x == point2.x)
                    {
                        for (int k = 0; k < eatten.Count; k++)
                        {
                            if (k != i && k != j)
                            {
                                Point point3 = eatten[k];
                                if (point1.y == point3.y)
                                {
                                    point = point1;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        CreateEatDiamondSpecialEffect(eatten, point);
        Diamond diamond = CreateDiamond(point.x, point.y, point.id);
        diamond.IsDiamondLine = true;
        diamond.IsSpecial = true;
        this.diamonds[point.x, point.y] = diamond;
        GameObject lineParticle = Instantiate(lineParticlePrefab) as GameObject;
        lineParticle.transform.parent = diamond.gameObject.transform;
        lineParticle.transform.localPosition = new Vector3(0, 0, -2);
       
    }

    /// <summary>
    /// For every eaten cell, creates a throwaway diamond that runs the merge animation toward the
    /// cell where the special diamond is created.
    /// </summary>
    private void CreateEatDiamondSpecialEffect(List<Point> eatten, Point dstPoint)
    {
        for (int i = 0; i < eatten.Count; i++)
        {
            Point srcPoint = eatten[i];

            GameObject diamondObj = Instantiate((srcPoint.id == 7) ? diamondColorPrefab : diamondPrefabs[srcPoint.id - 1]) as GameObject;
            diamondObj.name = "Diamond";

            diamondObj.transform.parent = this.gameObject.transform;

            Diamond diamond = diamondObj.GetComponent<Diamond>();
            diamond.id = srcPoint.id;
            diamond.setPosition(srcPoint.x, srcPoint.y);
            diamond.CreateSpecialAnimation(dstPoint.x, dstPoint.y);
        }
    }

    /// <summary>
    /// After the delay, all columns fall and refill. If anything spawned, the board is checked
    /// again after the fall, which is how cascades continue. Otherwise the board is settled: input
    /// returns, an unproductive swap is undone, and then either the board rises or a possible move
    /// is made sure of.
    /// </summary>
    private IEnumerator FillDiamonds(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        float fallTime = 0.3f;
        // All columns are compacted before any spawning, because SpawnDiamondOneCol fills exactly
        // the cells that are still null afterwards.
        for (int j = 0; j < cols; j++)
            MoveDownOneCol(j, fallTime);
        for (int j = 0; j < cols; j++)
            SpawnDiamondOneCol(j, fallTime);
        if (spawnedCount > 0)
        {
            StartCoroutine(CheckEatAfterSpawns(fallTime + 0.1f));
        }
        else
        {
            if (!timeout)
                inputEnabled = true;
            SetStandStateDiamonds();
            // Swaped is still true only if the preceding EatDiamonds removed nothing. The call
            // with false swaps the pair back, clears Swaped and clears the stored cells.
            if (Swaped == true)
                SwapDiamonds(id1, jd1, id2, jd2, false);
            if (landItemLayer.CheckMoveUp())
            {
                inputEnabled = false;
                // Finds the smallest top land row over all columns. rowup = mint - 4 raises the
                // board so that the cell just above that land moves to row 3. For example, tops of
                // 9, 8 and 10 give mint 8 and rowup 4.
                int mint = landItemLayer.getTopLandRow(0);
                for (int j = 1; j < cols; j++)
                {
                    int tj = landItemLayer.getTopLandRow(j);
                    if (mint > tj)
                        mint = tj;
                }

                int rowup = mint - 4;
                MoveDiamondUp(rowup, 2f);
                StartCoroutine(MoveUpFinish(2f));
            }
            else
            {
                CheckAndSortDiamonds();
            }
        }

    }

    /// <summary>
    /// Refills the group-id pool with 1..14 and marks all runs on the settled board. It then eats
    /// them after 0.1 seconds. If none were marked, EatDiamonds still starts FillDiamonds, which
    /// settles the board.
    /// </summary>
    private IEnumerator CheckEatAfterSpawns(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        spawnedCount = 0;
        EattenIds.Clear();
        for (int i = 1; i < 15; i++)
            EattenIds.Add(i);
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                CheckEatOne(diamonds[i, j]);
            }
        StartCoroutine(EatDiamonds(0.1f));
    }

    /// <summary>
    /// True as soon as any cell offers a move. The hint cells are left pointing at the move that
    /// was found.
    /// </summary>
    private bool CheckEatDiamonds()
    {
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (CheckEatDiamondOne(i, j))
                    return true;
            }
        return false;
    }

    /// <summary>
    /// Tests whether one swap would make a run through this cell's color. If so, it sets hint1 to
    /// the cell to swap out and hint2 to the matching diamond to bring in. A color diamond counts
    /// as a move right away and does not change the hint cells. The cell swapped out must pass
    /// landItemLayer.withoutLand.
    /// </summary>
    private bool CheckEatDiamondOne(int imatrix, int jmatrix)
    {
        if (diamonds[imatrix, jmatrix] == null)
            return false;
        int color = this.diamonds[imatrix, jmatrix].id;
        if (color == 7)
            return true;

        // Pattern: the left neighbor matches and the right cell can be swapped. A matching diamond
        // to the right of it, above it or below it completes the run.
        if (jmatrix > 0 && this.diamonds[imatrix, jmatrix - 1] != null && this.diamonds[imatrix, jmatrix - 1].id == color &&
           jmatrix < cols - 1 && this.diamonds[imatrix, jmatrix + 1] != null && landItemLayer.withoutLand(imatrix, jmatrix + 1))
        {
            if (jmatrix < cols - 2 && this.diamonds[imatrix, jmatrix + 2] != null && this.diamonds[imatrix, jmatrix + 2].id == color)
            {
                hint1.set(imatrix, jmatrix + 1);
                hint2.set(imatrix, jmatrix + 2);
                return true;
            }
            else if (imatrix > 0 && this.diamonds[imatrix - 1, jmatrix + 1] != null && this.diamonds[imatrix - 1, jmatrix + 1].id == color)
            {
                hint1.set(imatrix, jmatrix + 1);
                hint2.set(imatrix - 1, jmatrix + 1);
                return true;
            }
            else if (imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix + 1] != null && this.diamonds[imatrix + 1, jmatrix + 1].id == color)
            {
                hint1.set(imatrix, jmatrix + 1);
                hint2.set(imatrix + 1, jmatrix + 1);
                return true;
            }
        }

        // Mirror of the previous pattern: the right neighbor matches and the left cell is the one
        // swapped.
        if (jmatrix < cols - 1 && this.diamonds[imatrix, jmatrix + 1] != null && this.diamonds[imatrix, jmatrix + 1].id == color &&
           jmatrix > 0 && this.diamonds[imatrix, jmatrix - 1] != null && landItemLayer.withoutLand(imatrix, jmatrix - 1))
        {
            if (jmatrix > 1 && this.diamonds[imatrix, jmatrix - 2] != null && this.diamonds[imatrix, jmatrix - 2].id == color)
            {
                hint1.set(imatrix, jmatrix - 1);
                hint2.set(imatrix, jmatrix - 2);
                return true;
            }
            else if (imatrix > 0 && this.diamonds[imatrix - 1, jmatrix - 1] != null && this.diamonds[imatrix - 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix, jmatrix - 1);
                hint2.set(imatrix - 1, jmatrix - 1);
                return true;
            }
            else if (imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix - 1] != null && this.diamonds[imatrix + 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix, jmatrix - 1);
                hint2.set(imatrix + 1, jmatrix - 1);
                return true;
            }
        }

        // Vertical form: the cell above matches and the cell below is swapped with a match two
        // below it or beside it.
        if (imatrix > 0 && this.diamonds[imatrix - 1, jmatrix] != null && this.diamonds[imatrix - 1, jmatrix].id == color &&
            imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix] != null && landItemLayer.withoutLand(imatrix + 1, jmatrix))
        {
            if (imatrix < rows - 2 && this.diamonds[imatrix + 2, jmatrix] != null && this.diamonds[imatrix + 2, jmatrix].id == color)
            {
                hint1.set(imatrix + 1, jmatrix);
                hint2.set(imatrix + 2, jmatrix);
                return true;
            }
            else if (jmatrix > 0 && this.diamonds[imatrix + 1, jmatrix - 1] != null && this.diamonds[imatrix + 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix + 1, jmatrix);
                hint2.set(imatrix + 1, jmatrix - 1);
                return true;
            }
            else if (jmatrix < cols - 1 && this.diamonds[imatrix + 1, jmatrix + 1] != null && this.diamonds[imatrix + 1, jmatrix + 1].id == color)
            {
                hint1.set(imatrix + 1, jmatrix);
                hint2.set(imatrix + 1, jmatrix + 1);
                return true;
            }
        }
        
        // Mirror: the cell below matches and the cell above is swapped.
        if (imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix] != null && this.diamonds[imatrix + 1, jmatrix].id == color &&
            imatrix > 0 && this.diamonds[imatrix - 1, jmatrix] != null && landItemLayer.withoutLand(imatrix - 1, jmatrix))
        {
            if (imatrix > 1 && this.diamonds[imatrix - 2, jmatrix] != null && this.diamonds[imatrix - 2, jmatrix].id == color)
            {
                hint1.set(imatrix - 1, jmatrix);
                hint2.set(imatrix - 2, jmatrix);
                return true;
            }
            else if (jmatrix > 0 && this.diamonds[imatrix - 1, jmatrix - 1] != null && this.diamonds[imatrix - 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix - 1, jmatrix);
                hint2.set(imatrix - 1, jmatrix - 1);
                return true;
            }
            else if (jmatrix < cols - 1 && this.diamonds[imatrix - 1, jmatrix + 1] != null && this.diamonds[imatrix - 1, jmatrix + 1].id == color)
            {
                hint1.set(imatrix - 1, jmatrix);
                hint2.set(imatrix - 1, jmatrix + 1);
                return true;
            }

        }

        // Gap pattern: this cell and the one two to the left match. The cell between them is
        // swapped with a match above or below it. For example, red at (3,0) and (3,2) with red at
        // (2,1) gives the hint (3,1)/(2,1).
        if (jmatrix > 1 && this.diamonds[imatrix, jmatrix - 2] != null && this.diamonds[imatrix, jmatrix - 2].id == color &&
            this.diamonds[imatrix, jmatrix - 1] != null && landItemLayer.withoutLand(imatrix, jmatrix - 1))
        {
            if (imatrix > 0 && this.diamonds[imatrix - 1, jmatrix - 1] != null && this.diamonds[imatrix - 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix, jmatrix - 1);
                hint2.set(imatrix - 1, jmatrix - 1);
                return true;
            }
            else if (imatrix < rows - 1 && this.diamonds[imatrix + 1, jmatrix - 1] != null && this.diamonds[imatrix + 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix, jmatrix - 1);
                hint2.set(imatrix + 1, jmatrix - 1);
                return true;
            }
        }
        // Vertical gap pattern: this cell and the one two rows up match, and the cell between them
        // is swapped with a match to its left or right.
        if (imatrix > 1 && this.diamonds[imatrix - 2, jmatrix] != null && this.diamonds[imatrix - 2, jmatrix].id == color &&
            this.diamonds[imatrix - 1, jmatrix] != null && landItemLayer.withoutLand(imatrix - 1, jmatrix))
        {
            if (jmatrix > 0 && this.diamonds[imatrix - 1, jmatrix - 1] != null && this.diamonds[imatrix - 1, jmatrix - 1].id == color)
            {
                hint1.set(imatrix - 1, jmatrix);
                hint2.set(imatrix - 1, jmatrix - 1);
                return true;
            }
            else if (jmatrix < cols - 1 && this.diamonds[imatrix - 1, jmatrix + 1] != null && this.diamonds[imatrix - 1, jmatrix + 1].id == color)
            {
                hint1.set(imatrix - 1, jmatrix);
                hint2.set(imatrix - 1, jmatrix + 1);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reorders the board by pairing the occupied cells at random and swapping each pair, in the
    /// animation and in the grid. Each diamond moves at most once. With an odd count, the last
    /// diamond animates back into its own cell.
    /// </summary>
    private void SortDiamonds()
    {
        List<Point> points = new List<Point>();
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (this.diamonds[i, j] != null)
                    points.Add(new Point(i, j));
            }
        while (true)
        {
            int index = Random.Range(0, points.Count);
            Point point = points[index];
            points.RemoveAt(index);
            if (points.Count > 0)
            {
                int index1 = Random.Range(0, points.Count);
                Point point1 = points[index1];
                points.RemoveAt(index1);
                this.diamonds[point.x, point.y].SortTo(point1.x, point1.y,0.4f);
                this.diamonds[point1.x, point1.y].SortTo(point.x, point.y, 0.4f);
                Diamond temp = this.diamonds[point.x, point.y];
                this.diamonds[point.x, point.y] = this.diamonds[point1.x, point1.y];
                this.diamonds[point1.x, point1.y] = temp;
            }
            else
            {
                this.diamonds[point.x, point.y].SortTo(point.x, point.y,0.4f);
            }
            if (points.Count == 0)
                break;
        }
    }

    /// <summary>
    /// Shuffles until CheckEatDiamonds finds a move. A shuffle can also create runs by chance, so
    /// after any shuffle the board goes back through CheckEatAfterSpawns.
    /// </summary>
    private void CheckAndSortDiamonds()
    {
        int count = 0;
        while (true)
        {
            if (CheckEatDiamonds())
                break;
            count++;
            SortDiamonds();
        }
        if (count > 0)
            StartCoroutine(CheckEatAfterSpawns(0.4f));
    }

    /// <summary>
    /// Compacts one column toward the land top. Occupied rows are gathered from the bottom (top -
    /// 1) upward and packed downward in that order. For example, with top 8 and diamonds at rows 7,
    /// 5 and 2, rows 7, 6 and 5 get them and rows 4..0 become null.
    /// </summary>
    private void MoveDownOneCol(int jmatrix, float duration)
    {
        List<int> imatrixFalls = new List<int>();

        int top = landItemLayer.getTopLandRow(jmatrix);


        for (int i = top - 1; i >= 0; i--)
        {
            if (this.diamonds[i, jmatrix] != null)
                imatrixFalls.Add(i);
        }
        for (int i = top - 1; i >= 0; i--)
        {
            if (imatrixFalls.Count > 0)
            {
                // A source row is never below its destination and the loop runs from the bottom,
                // so each read happens before that cell is overwritten.
                this.diamonds[i, jmatrix] = this.diamonds[imatrixFalls[0], jmatrix];
                this.diamonds[imatrixFalls[0], jmatrix].FallTo(i, jmatrix, duration);
                imatrixFalls.RemoveAt(0);
            }
            else
            {
                this.diamonds[i, jmatrix] = null;
            }
        }
    }

    /// <summary>
    /// Creates a random diamond for every empty cell above the column's land top, counting each in
    /// spawnedCount.
    /// </summary>
    private void SpawnDiamondOneCol(int jmatrix, float duration)
    {
        int imatrix = -1;
        int top = landItemLayer.getTopLandRow(jmatrix);
        for (int i = top - 1; i >= 0; i--)
        {
            if (this.diamonds[i, jmatrix] == null)
            {
                int id = getDiamondIdRandom();
                Diamond diamond = CreateDiamond(imatrix, jmatrix, id);
                diamond.FallTo(i, jmatrix, duration);

                this.diamonds[i, jmatrix] = diamond;
                // Spawn rows go up from -1 in the order the cells are filled, starting with the
                // lowest empty cell. The new pieces therefore fall in as a stack, without
                // crossing.
                imatrix--;

                spawnedCount++;
            }
        }
    }

    /// <summary>
    /// Ids 1 to 6 only. Special and color diamonds are never spawned at random.
    /// </summary>
    private int getDiamondIdRandom()
    {
        return Random.Range(1, 7);
    }

    /// <summary>
    /// The lightning from a color swap has finished, so the marked diamonds are eaten as a color
    /// eat, without combo counting or special rewards.
    /// </summary>
    public void LightningLayer_Finish()
    {
        eateByColor = true;
        StartCoroutine(EatDiamonds(0.15f));
    }

    /// <summary>
    /// Shifts every diamond up by row cells, animated over duration, then moves the land layer and
    /// notifies the listener. Cells are read from i + row before that row is written, because the
    /// loop goes upward through increasing i.
    /// </summary>
    public void MoveDiamondUp(int row, float duration)
    {
        for (int i = 0; i < rows; i++)
            for (int j = 0; j < cols; j++)
            {
                if (this.diamonds[i, j] != null)
                {
                    this.diamonds[i, j].MoveUp(i - row, j, duration);
                    // Rows within row of the bottom have nothing below to pull from and are
                    // emptied in the grid.
                    if (i + row < rows)
                    {
                        this.diamonds[i, j] = this.diamonds[i + row, j];
                    }
                    else
                    {
                        this.diamonds[i, j] = null;
                    }
                }
            }
        landItemLayer.MoveLandUp(row, duration);
        SoundManager.PlaySound("up");
        if (this.diamondLayerListener != null)
        {
            this.diamondLayerListener.DiamondLayer_MoveDiamondUp(row, duration);
        }
    }

    /// <summary>
    /// Waits for the rise animation, resets the light bar, makes sure a move exists, and gives
    /// input back unless timeout is set.
    /// </summary>
    private IEnumerator MoveUpFinish(float delay)
    {
        yield return new WaitForSeconds(delay);
        lightbar.Play("LightBarStand");
        CheckAndSortDiamonds();
        if (!timeout)
            inputEnabled = true;
    }

    public void LandItemLayer_EatColorLand(int imatrix, int jmatrix)
    {
        CreateColorDiamond(imatrix, jmatrix);
    }

    /// <summary>
    /// A lightning land clears its whole row and column. The effect uses the fixed id 5. Empty
    /// cells are listed too, with id -1, and are passed to landItemLayer.EatByBombOrLine. The
    /// diamond pass ignores them because it reads ids from the grid and skips null cells.
    /// </summary>
    public void LandItemLayer_EatLightningLand(int imatrix, int jmatrix)
    {
        List<Point> eattenLines = new List<Point>();
        CreateDiamondLineEffect(imatrix, jmatrix, 5, 0.3f);

        for (int k = 0; k < cols; k++)
        {
            if (this.diamonds[imatrix, k] != null)
                eattenLines.Add(new Point(imatrix, k, diamonds[imatrix, k].id, 1));
            else
                eattenLines.Add(new Point(imatrix, k, -1, 1));
        }
        for (int k = 0; k < rows; k++)
        {
            if (this.diamonds[k, jmatrix] != null)
                eattenLines.Add(new Point(k, jmatrix, diamonds[k, jmatrix].id, 1));
            else
                eattenLines.Add(new Point(k, jmatrix, -1, 1));
        }
        if (eattenLines.Count > 0)
        {
            EatDiamondBombOrLine(eattenLines);
        }
    }

    public void LandItemLayer_AddScore(int score)
    {
        if (this.diamondLayerListener != null)
        {
            diamondLayerListener.DiamondLayer_AddScore(score);
        }
    }

    /// <summary>
    /// Highlights the last move found by CheckEatDiamonds, only while the player may act.
    /// </summary>
    public void Hint()
    {
        if (inputEnabled && !timeout)
        {
            this.diamonds[hint1.x, hint1.y].Hint();
            this.diamonds[hint2.x, hint2.y].Hint();
        }
    }
	/// <summary>
	/// Advances the combo timer every frame. Two seconds without an eat reset the combo count that
	/// EatDiamonds uses for combo sounds.
	/// </summary>
	void Update()
	{
		comboTime += Time.deltaTime;
		if (comboTime >= 2)
			combo = 0;
	}

    /// <summary>
    /// Lets a parent react when the board rises and receive score reported by the land layer.
    /// </summary>
    public interface IDiamondLayerListener 
    {
        void DiamondLayer_MoveDiamondUp(int row, float duration);
        void DiamondLayer_AddScore(int score);
    }
}
