/*
 * Runs a match-three board of Diamond objects: it builds the grid, takes swaps by drag or tap,
 * finds and removes matches, makes special gems and refills the board by gravity. Start builds the
 * board and schedules CheckEatAfterSpawns; that and Diamond_SwapFinish tag matching gems through
 * CheckEatOne. EatDiamonds then destroys the tagged gems, sets off bomb and line chains and
 * creates specials, and FillDiamonds drops and spawns gems. The cycle repeats until a fill spawns
 * nothing; then input comes back, and a player swap that matched nothing is reversed. A swap with
 * the color gem goes through the lightning layer first and returns through LightningLayer_Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EvmeTo;

public class DiamondLayerBackup : MonoBehaviour, Diamond.IDiamondListener, LightningLayer.ILightningLayerListener {

    /// <summary>
    /// Indexed by diamond id minus one, so slot 0 holds id 1; id 7 uses diamondColorPrefab instead.
    /// </summary>
    public GameObject[] diamondPrefabs;
    public GameObject diamondColorPrefab;
    public GameObject fireParticlePrefab;
    public GameObject lineParticlePrefab;
    public GameObject colorEffectPrefab;
    public Transform chooser;
    public LightningLayer lightningLayer;
    public DiamondEffectLayer diamondEffectLayer;
    
    /// <summary>
    /// Indexed [row, column], with row 0 at the top and rows-1 at the bottom, where falling gems
    /// settle. A null cell is a gap left by eating until FillDiamonds closes it.
    /// </summary>
    private Diamond[,] diamonds;
    private int rows;
    private int cols;
    /// <summary>
    /// Gems created by the latest fill pass; FillDiamonds reads it to decide whether another match
    /// check is needed.
    /// </summary>
    private int spawnedCount;
    /// <summary>
    /// True from a player swap until any gem is eaten; if still true when the cascade settles, the
    /// swap made no match and is reversed using id1..jd2.
    /// </summary>
    private bool Swaped;
    /// <summary>
    /// Starts false, so no input counts until the opening fill and checks have settled.
    /// </summary>
    private bool inputEnabled;
    private bool oneSelected;
    /// <summary>
    /// Cell of the tapped selection, -1 when cleared.
    /// </summary>
    private int ichoose;
    private int jchoose;
    /// <summary>
    /// Set by LightningLayer_Finish so the next EatDiamonds clears the lightning and creates no
    /// special gems; EatDiamonds and SetStandStateDiamonds reset it.
    /// </summary>
    private bool eateByColor;
    /// <summary>
    /// Pool of unused group tags, refilled with 1 to 14 by CheckEatAfterSpawns; each new match
    /// group takes one. An EatId of 0 means the gem is not tagged yet.
    /// </summary>
    private List<int> EattenIds = new List<int>();

    /// <summary>
    /// Cells of the last player swap, kept so FillDiamonds can swap them back; -1 when there are
    /// none.
    /// </summary>
    private int id1 = -1, jd1 = -1, id2 = -1, jd2 = -1;

    public void Init()
    {
        rows = Constants.ROWS;
        cols = Constants.COLS;

        diamonds = new Diamond[rows, cols];
        
        // Row i is created at row -(i+1), above the board, and falls to row i over 0.6 seconds;
        // e.g. row 0 starts at -1 and row 2 at -3.
        int offset = -1;

        for (int i = 0; i < rows; i++)
        {   
            for (int j = 0; j < cols; j++)
            {
                // Unity's integer Random.Range excludes the upper bound, so ids are 1 to 6, and id
                // 7 stays reserved for the color gem. The starting board can contain matches; the
                // check scheduled in Start clears them.
                int id = Random.Range(1, 7);                
                Diamond d = CreateDiamond(offset, j, id);                
                d.FallTo(i, j, 0.6f);                
                diamonds[i, j] = d;
            }
            offset -= 1;            
        }
    }

    /// <summary>
    /// Places a new gem at (imatrix, jmatrix), which may be above the board, and registers this
    /// class as its listener; callers write it into diamonds themselves.
    /// </summary>
    private Diamond CreateDiamond(int imatrix, int jmatrix, int id)
    {
        GameObject diamondGO = (GameObject)Instantiate(this.diamondPrefabs[id-1]);
        diamondGO.name = "Diamond";        
        diamondGO.transform.parent = transform;
        Diamond d = diamondGO.GetComponent<Diamond>();
        d.id = id;
        d.setPosition(imatrix, jmatrix);
        d.addDiamondListener(this);
        return d;
    }

    /// <summary>
    /// Computes the ends of a cross through the cell: the row ends are pushed 0.8 units outward on
    /// x and the column ends 0.8 units outward on y, so the beams reach past the outer gems. It
    /// reads diamonds[imatrix, jmatrix], so call it before that cell is destroyed.
    /// </summary>
    private void CreateDiamondLineEffect(int imatrix, int jmatrix, float duration)
    {
        Vector3 v1 = new Vector3(0.8f, 0, 0);
        Vector3 v2 = new Vector3(0, 0.8f, 0);

        Vector3 v = diamonds[imatrix, jmatrix].transform.position;
        Vector3 left = Diamond.CalculatePosition(imatrix, 0) - v1;
        Vector3 right = Diamond.CalculatePosition(imatrix, cols - 1) + v1;

        Vector3 top = Diamond.CalculatePosition(0, jmatrix) + v2;
        Vector3 bottom = Diamond.CalculatePosition(rows - 1, jmatrix) - v2;

        diamondEffectLayer.CreateDiamondLineEffects(v, left, right, top, bottom, diamonds[imatrix, jmatrix].id, duration);
    }
	
	void Start () {
        // The chooser marker pulses between scale 1 and 1.1, taking 0.3 seconds each way.
        chooser.gameObject.GetComponent<Actor>().addAction(
            new ActionRepeat(-1, 
                new ActionSequence(
                    new ActionScaleTo(1.1f, 1.1f, 0.3f, Interpolation.sine),
                    new ActionScaleTo(1f, 1f, 0.3f, Interpolation.sine)
                   )
               )
            );

        // Listeners are registered before Init creates any gems; the delayed check starts the
        // first cascade, which ends by enabling input.
        lightningLayer.addLightningLayerListener(this);
        
        Init();
        StartCoroutine(CheckEatAfterSpawns(0.5f));
	}
        
    /// <summary>
    /// A drag is one move: input is switched off right away and comes back only after the cascade
    /// settles in FillDiamonds. A drag off the board edge does no swap and turns input back on.
    /// </summary>
    public void Diamond_MouseUp(int imatrix, int jmatrix, Diamond.Direct direct)
    {
        if (!inputEnabled)
        {
            return;
        }

        inputEnabled = false;
        // TOP means row minus one, since row 0 is the top row.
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
    /// Tap selection. The first tap marks a gem and moves the chooser onto it; a second tap asks
    /// the tapped gem whether it can swap with the marked one. Unlike Diamond_MouseUp, it does not
    /// switch input off.
    /// </summary>
    public void Diamond_MouseDown(int imatrix, int jmatrix)
    {
        if (!inputEnabled)
        {
            return;
        }

        if (!oneSelected)
        {
            oneSelected = true;
            ichoose = imatrix;
            jchoose = jmatrix;
            diamonds[imatrix, jmatrix].setRotationState(true);
            chooser.position = diamonds[imatrix, jmatrix].gameObject.transform.position;
            chooser.gameObject.SetActive(true);
        }
        else
        {
            // When CheckSwapByClick returns true the selection is cleared; otherwise the selection
            // moves to the tapped gem.
            if (diamonds[imatrix, jmatrix].CheckSwapByClick(ichoose, jchoose))
            {
                chooser.gameObject.SetActive(false);
                diamonds[imatrix, jmatrix].setRotationState(false);
                diamonds[ichoose, jchoose].setRotationState(false);
                oneSelected = false;
                ichoose = -1;
                jchoose = -1;
            }
            else
            {
                diamonds[ichoose, jchoose].setRotationState(false);
                diamonds[imatrix, jmatrix].setRotationState(true);
                chooser.position = diamonds[imatrix, jmatrix].gameObject.transform.position;
                chooser.gameObject.SetActive(true);
                oneSelected = true;
                ichoose = imatrix;
                jchoose = jmatrix;
            }
        }        
    }

    /// <summary>
    /// Acts only for number &gt; 0; in a plain swap only the second SwapTo gets 1. It tags every
    /// cell through CheckEatOne, then EatDiamonds runs after 0.15 seconds. If nothing matched, the
    /// run falls through to FillDiamonds, which reverses the swap.
    /// </summary>
    public void Diamond_SwapFinish(int number)
    {       
        if (number > 0)
        {
            spawnedCount = 0;
            
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CheckEatOne(diamonds[i, j]);                    
                }
            }
            StartCoroutine(EatDiamonds(0.15f));
        }        
    }

    /// <summary>
    /// Marks the color gem and every gem with id idOther as eatable and queues a lightning point at
    /// each. The actual eating waits for LightningLayer_Finish.
    /// </summary>
    public void Diamond_SwapByColorFinish(int icolor, int jcolor, int idOther)
    {
        diamonds[icolor, jcolor].CanEat = true;
        lightningLayer.addLightningPoint(diamonds[icolor, jcolor].gameObject.transform.position);

        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                if (diamonds[i, j].id == idOther)
                {
                    diamonds[i, j].CanEat = true;
                    lightningLayer.addLightningPoint(diamonds[i, j].gameObject.transform.position);
                }
            }
        }

        lightningLayer.Lightning();
    }

    /// <summary>
    /// Returns the board to its idle look: no selection, hidden chooser, no rotating gems.
    /// </summary>
    private void SetStandStateDiamonds()
    {
        eateByColor = false;
        oneSelected = false;
        chooser.gameObject.SetActive(false);       
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                diamonds[i, j].setRotationState(false);
            }
        }
    }

    /// <summary>
    /// Moves both gems and then swaps their grid entries. It serves a player swap (swaped true,
    /// cells saved for a possible revert) and the revert itself (swaped false, saved cells
    /// cleared). When exactly one gem is the color gem (id 7), that gem's SwapTo receives true and
    /// the other gem's id.
    /// </summary>
    private void SwapDiamonds(int i1, int j1, int i2, int j2, bool swaped)
    {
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
            if (diamonds[i1, j1].id == 7 && diamonds[i2, j2].id != 7)
            {                
                diamonds[i1, j1].SwapTo(i2, j2, true, diamonds[i2, j2].id);
                diamonds[i2, j2].SwapTo(i1, j1, 0);            
            }
            else if (diamonds[i1, j1].id != 7 && diamonds[i2, j2].id == 7)
            {
                diamonds[i1, j1].SwapTo(i2, j2, 0);
                diamonds[i2, j2].SwapTo(i1, j1, true, diamonds[i1, j1].id);
            }
            else
            {   
                // Only the second call passes 1. Both gems are flagged IsDragged so that a bomb
                // made from this match lands on a swapped cell.
                diamonds[i1, j1].SwapTo(i2, j2, 0);
                diamonds[i2, j2].SwapTo(i1, j1, 1);
                diamonds[i1, j1].IsDragged = true;
                diamonds[i2, j2].IsDragged = true;
                diamonds[i1, j1].setRotationState(false);
                diamonds[i2, j2].setRotationState(false);
                chooser.gameObject.SetActive(false);
            }
        }
        else
        {
            diamonds[i1, j1].SwapTo(i2, j2, 0);
            diamonds[i2, j2].SwapTo(i1, j1, 0);
        }
        
        // The array swap comes after the SwapTo calls, which read each gem at its old cell.
        Diamond d = diamonds[i1, j1];
        diamonds[i1, j1] = diamonds[i2, j2];
        diamonds[i2, j2] = d;
    }

    /// <summary>
    /// Looks only at triples centred on this gem: first both row neighbours, then both column
    /// neighbours. Longer runs are still found because overlapping triples share cells and pass on
    /// their EatId. Example: four equal ids in columns 0-3 of a row; the cell at column 1 finds all
    /// three untagged and gives tag t to columns 0-2. Then column 2 already has t and passes it to
    /// column 3, so all four form one group.
    /// </summary>
    private void CheckEatOne(Diamond diamond)
    {   
        if (diamond == null)
            return;
        
        int i = diamond.imatrix;
        int j = diamond.jmatrix;
        int id = diamond.id;
              
        int count = 0;
        if (j > 0 && diamonds[i, j-1] != null && diamonds[i, j-1].id == id)        
            count += 1;
        if (j < cols - 1 && diamonds[i, j + 1] != null && diamonds[i, j + 1].id == id)        
            count += 1;
        
        if (count == 2)
        {
            // An existing tag on any of the three wins, so a triple that overlaps a tagged run
            // joins that group instead of starting a new one.
            if (diamonds[i, j].EatId != 0)
            {
                int eatid = diamonds[i, j].EatId;
                diamonds[i, j - 1].EatId = eatid;
                diamonds[i, j + 1].EatId = eatid;
            }
            else if (diamonds[i, j - 1].EatId != 0)
            {
                int eatid = diamonds[i, j - 1].EatId;
                diamonds[i, j].EatId = eatid;
                diamonds[i, j + 1].EatId = eatid;
            }
            else if (diamonds[i, j+1].EatId != 0)
            {
                int eatid = diamonds[i, j + 1].EatId;
                diamonds[i, j - 1].EatId = eatid;
                diamonds[i, j].EatId = eatid;
            }
            else
            {
                // Tags are drawn without replacement, so two new groups in one pass do not share a
                // tag.
                int index = Random.Range(0, EattenIds.Count);
                int eatid = EattenIds[index];
                EattenIds.RemoveAt(index);

                diamonds[i, j].EatId = eatid;
                diamonds[i, j - 1].EatId = eatid;
                diamonds[i, j + 1].EatId = eatid;
            }    

            diamonds[i, j].CanEat = true;
            diamonds[i, j-1].CanEat = true;
            diamonds[i, j+1].CanEat = true;
        }

        // Same rules for the column; a cell in both a horizontal and a vertical triple can carry
        // one tag into both, which joins L and T shapes into one group.
        count = 0;
        if (i > 0 && diamonds[i-1, j] != null && diamonds[i-1, j].id == id)
            count += 1;
        if (i < rows - 1 && diamonds[i+1, j] != null && diamonds[i + 1, j].id == id)
            count += 1;
        
        if (count == 2)
        {
            if (diamonds[i, j].EatId != 0)
            {
                int eatid = diamonds[i, j].EatId;
                diamonds[i-1, j].EatId = eatid;
                diamonds[i+1, j].EatId = eatid;
            }
            else if (diamonds[i - 1, j].EatId != 0)
            {
                int eatid = diamonds[i - 1, j].EatId;
                diamonds[i, j].EatId = eatid;
                diamonds[i + 1, j].EatId = eatid;
            }
            else if (diamonds[i+1, j].EatId != 0)
            {
                int eatid = diamonds[i + 1, j].EatId;
                diamonds[i-1, j].EatId = eatid;
                diamonds[i, j].EatId = eatid;
            }
            else
            {
                int index = Random.Range(0, EattenIds.Count);
                int eatid = EattenIds[index];
                EattenIds.RemoveAt(index);

                diamonds[i, j].EatId = eatid;
                diamonds[i - 1, j].EatId = eatid;
                diamonds[i + 1, j].EatId = eatid;
            }            

            diamonds[i, j].CanEat = true;
            diamonds[i-1, j].CanEat = true;
            diamonds[i + 1, j].CanEat = true;
        }
    }

    /// <summary>
    /// Destroys every CanEat gem and sorts them into buckets, one per distinct EatId. A gem goes
    /// into the first bucket that is empty or whose first entry has the same id and EatId. Specials
    /// among them queue blast cells: a bomb its eight neighbours, a line gem its whole row and
    /// column. After the loop those cells are eaten, the buckets become special gems unless this
    /// eat came from lightning, and FillDiamonds runs.
    /// </summary>
    private IEnumerator EatDiamonds(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        if (eateByColor)
        {
            lightningLayer.ClearLightning();
        }
        
        List<int> idList = new List<int>();
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                // IndexOf keeps each EatId once, so the list length sets how many buckets exist.
                if (diamonds[i, j] != null && diamonds[i, j].CanEat && idList.IndexOf(diamonds[i,j].EatId) == -1)
                {
                    idList.Add(diamonds[i, j].EatId);
                }
            }
        }
        
        List<List<Point>> eattens = new List<List<Point>>();
        for (int i = 0; i < idList.Count; i++)
        {
            eattens.Add(new List<Point>());
        }

        List<Point> eattenBombs = new List<Point>();
        List<Point> eattenLines = new List<Point>();       
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {                
                if (diamonds[i, j] != null && diamonds[i, j].CanEat)
                {
                    int id = diamonds[i, j].id;
                    bool drag = diamonds[i, j].IsDragged;
                    int eatid = diamonds[i, j].EatId;

                    if (diamonds[i, j].IsSpecial)
                    {
                        if (diamonds[i, j].IsDiamondBomb)
                        {   
                            diamondEffectLayer.CreateBombEffect(Diamond.CalculatePosition(i, j), 0.3f);
                            eattenBombs.Add(new Point(i, j - 1, id, 1));
                            eattenBombs.Add(new Point(i - 1, j - 1, id, 1));
                            eattenBombs.Add(new Point(i + 1, j - 1, id, 1));
                            eattenBombs.Add(new Point(i - 1, j, id, 1));
                            eattenBombs.Add(new Point(i+1, j, id, 1));
                            eattenBombs.Add(new Point(i, j+1, id, 1));
                            eattenBombs.Add(new Point(i - 1, j + 1, id, 1));
                            eattenBombs.Add(new Point(i+1, j + 1, id, 1));
                        }
                        else if (diamonds[i, j].IsDiamondLine)
                        {
                            CreateDiamondLineEffect(i, j, 0.3f);
                            for (int k = 0; k < cols; k++)
                                eattenLines.Add(new Point(i, k, id, 1));
                            for (int k = 0; k < rows; k++)
                                eattenLines.Add(new Point(k, j, id, 1));
                        }
                    }                    
                    
                    Destroy(diamonds[i, j].gameObject);
                    diamonds[i, j] = null;
                    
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

                    // Any eaten gem clears Swaped, so a swap that made a match is not reversed.
                    Swaped = false;
                }
                else
                {
                    // Surviving gems lose IsDragged, so an old swap flag does not pick the cell of
                    // a later bomb.
                    diamonds[i, j].IsDragged = false;
                }
            }
        }

        // Bomb cells are handled before line cells. Both run after the matched gems are already
        // null, so those cells are skipped.
        if (eattenBombs.Count > 0)
        {
            EatDiamondBombOrLine(eattenBombs);
        }

        if (eattenLines.Count > 0)
        {
            EatDiamondBombOrLine(eattenLines);
        }

        if (!eateByColor)
        {            
            for (int i = 0; i < eattens.Count; i++)
            {
                CreateSpecialDiamonds(eattens[i]);
            }
        }
        eateByColor = false;
        
        // With Swaped still true nothing was eaten, so the fill starts at once and ends in the
        // revert; otherwise it waits 0.3 seconds.
        StartCoroutine(FillDiamonds(Swaped ? 0 : 0.3f));
    }

    /// <summary>
    /// Chain reaction. Each non-null cell on the board is destroyed and replaced by an eat
    /// animation, and any bomb or line gem among them queues its own blast for a recursive call.
    /// Each processed cell is nulled first, so a special expands at most once and the recursion
    /// ends.
    /// </summary>
    private void EatDiamondBombOrLine(List<Point> eatten)
    {        
        List<Point> eattenBombs = new List<Point>();
        List<Point> eattenLines = new List<Point>();
        for (int c = 0; c < eatten.Count; c++)
        {
            Point p = eatten[c];
            // Points off the board, such as a bomb's neighbours at an edge, are skipped.
            if (p.x >= 0 && p.x < cols && p.y >= 0 && p.y < rows)
            {
                
                if (diamonds[p.x, p.y] != null)
                {
                    int id = diamonds[p.x, p.y].id;

                    if (diamonds[p.x, p.y].IsSpecial)
                    {
                        if (diamonds[p.x, p.y].IsDiamondBomb)
                        {
                            diamondEffectLayer.CreateBombEffect(Diamond.CalculatePosition(p.x, p.y), 0.3f);
                            eattenBombs.Add(new Point(p.x, p.y - 1, id));
                            eattenBombs.Add(new Point(p.x - 1, p.y - 1, id));
                            eattenBombs.Add(new Point(p.x + 1, p.y - 1, id));
                            eattenBombs.Add(new Point(p.x - 1, p.y, id));
                            eattenBombs.Add(new Point(p.x + 1, p.y, id));
                            eattenBombs.Add(new Point(p.x, p.y + 1, id));
                            eattenBombs.Add(new Point(p.x - 1, p.y + 1, id));
                            eattenBombs.Add(new Point(p.x + 1, p.y + 1, id));
                        }
                        else if (diamonds[p.x, p.y].IsDiamondLine)
                        {
                            CreateDiamondLineEffect(p.x, p.y, 0.3f);
                            for (int i = 0; i < cols; i++)
                                eattenLines.Add(new Point(p.x, i, id));
                            for (int i = 0; i < rows; i++)
                                eattenLines.Add(new Point(i, p.y, id));
                        }
                    }

                    Destroy(diamonds[p.x, p.y].gameObject);
                    diamonds[p.x, p.y] = null;
                    
                    CreateDiamondEffect(p.x, p.y, id);                    
                }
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
    /// Spawns a stand-alone copy that only plays the eat animation; it gets no listener and is not
    /// stored in diamonds.
    /// </summary>
    private void CreateDiamondEffect(int i, int j, int id)
    {
        GameObject diamondGO = (GameObject)Instantiate(id != 7 ? this.diamondPrefabs[id - 1] : this.diamondColorPrefab);
        diamondGO.name = "Diamond";
        diamondGO.transform.parent = transform;
        Diamond d = diamondGO.GetComponent<Diamond>();
        d.id = id;
        d.setPosition(i, j);
        d.EatAnimation();
    }

    /// <summary>
    /// Chooses by group size: 4 gives a bomb, 5 or more in a single row or column a color gem, 5 or
    /// more in any other shape a line gem. A group of 3 only plays the eat animation on each cell,
    /// and other sizes produce nothing.
    /// </summary>
    private void CreateSpecialDiamonds(List<Point> eatten)
    {
        if (eatten.Count == 4)
        {
            CreateBombDiamond(eatten);
        }
        else if (eatten.Count >= 5)
        {   
            // x holds the row index, so sameRow means a horizontal run.
            bool sameRow = true;            
            for (int i = 1; i < eatten.Count; i++)
            {
                if (eatten[0].x != eatten[i].x)
                {
                    sameRow = false;
                    break;
                }
            }
            if (sameRow)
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
                if (sameColumn)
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
    /// The bomb lands on a swapped cell if one was in the group, else on the group's second cell in
    /// row-major order. Example: a horizontal four at columns 2-5 with no swapped cell puts it at
    /// column 3.
    /// </summary>
    private void CreateBombDiamond(List<Point> eatten)
    {
        bool hasMarked = false;
        Point dstPoint = new Point();
        for (int i = 0; i < eatten.Count; i++)
        {
            if (eatten[i].isDragged)
            {
                dstPoint = eatten[i];
                hasMarked = true;
                break;
            }
        }
        if (!hasMarked)
        {
            dstPoint = eatten[1];
        }

        CreateEatDiamondSpecialEffect(eatten, dstPoint);
        Diamond d = CreateDiamond(dstPoint.x, dstPoint.y, dstPoint.id);
        d.IsDiamondBomb = true;
        d.IsSpecial = true;
        diamonds[dstPoint.x, dstPoint.y] = d;
        GameObject particleGO = (GameObject)GameObject.Instantiate(fireParticlePrefab);
        particleGO.transform.parent = d.gameObject.transform;
        particleGO.transform.localPosition = Vector3.zero;

    }

    /// <summary>
    /// Placed at index Count / 2, which for a straight five is entry 2, the middle cell. It is
    /// built here rather than by CreateDiamond because id 7 has no slot in diamondPrefabs.
    /// </summary>
    private void CreateColorDiamond(List<Point> eatten)
    {
        int index = eatten.Count / 2;
        
        CreateEatDiamondSpecialEffect(eatten, eatten[index]);
        
        GameObject diamondGO = (GameObject)Instantiate(diamondColorPrefab);
        diamondGO.name = "Diamond";
        diamondGO.transform.parent = transform;
        Diamond d = diamondGO.GetComponent<Diamond>();
        d.id = 7;
        d.setPosition(eatten[index].x, eatten[index].y);
        d.addDiamondListener(this);
        diamonds[eatten[index].x, eatten[index].y] = d;

        GameObject effectGO = (GameObject)Instantiate(colorEffectPrefab);
        effectGO.transform.parent = diamondGO.transform;
        effectGO.transform.localPosition = new Vector3(0, 0, 2);
    }

    /// <summary>
    /// Looks for a cell that shares its row with one group member and its column with another, the
    /// corner or junction of an L or T shape. Example: (2,0), (2,1), (2,2), (3,2), (4,2); (2,0) and
    /// (2,1) have no column mate, while (2,2) pairs with (2,0) by row and with (3,2) by column, so
    /// the line gem goes at (2,2).
    /// </summary>
    private void CreateLineDiamond(List<Point> eatten)
    {   
        Point dstPoint = new Point();
        bool found = false;
        for (int i = 0; i < eatten.Count && !found; i++)
        {
            Point p = eatten[i];
            for (int j = 0; j < eatten.Count && !found; j++)
            {
                if (i != j)
                {
                    Point p1 = eatten[j];
                    if (p.x == p1.x)
                    {
                        for (int k = 0; k < eatten.Count; k++)
                        {
                            if (k != i && k != j)
                            {
                                Point p3 = eatten[k];
                                if (p.y == p3.y)
                                {
                                    dstPoint = p;
                                    found = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }    
        
        CreateEatDiamondSpecialEffect(eatten, dstPoint);
        
        Diamond d = CreateDiamond(dstPoint.x, dstPoint.y, dstPoint.id);
        d.IsDiamondLine = true;
        d.IsSpecial = true;
        diamonds[dstPoint.x, dstPoint.y] = d;
        GameObject particleGO = (GameObject)GameObject.Instantiate(lineParticlePrefab);
        particleGO.transform.parent = d.gameObject.transform;
        particleGO.transform.localPosition = new Vector3(0, 0, -2);
    }

    /// <summary>
    /// Makes one throwaway copy per eaten cell, each animated toward the cell where the special gem
    /// appears; none is stored in diamonds.
    /// </summary>
    private void CreateEatDiamondSpecialEffect(List<Point> eatten, Point dstPoint)
    {
        for (int i = 0; i < eatten.Count; i++)
        {
            Point p = eatten[i];
            GameObject diamondGO = (GameObject)Instantiate(p.id != 7 ? this.diamondPrefabs[p.id - 1] : this.diamondColorPrefab);
            diamondGO.name = "Diamond";
            diamondGO.transform.parent = transform;
            Diamond d = diamondGO.GetComponent<Diamond>();
            d.id = p.id;
            d.setPosition(p.x, p.y);
            d.CreateSpecialAnimation(dstPoint.x, dstPoint.y);
        }
    }

    private IEnumerator FillDiamonds(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        float fallTime = 0.4f;
        // Every column is compacted before any is refilled, because spawning expects all gaps to
        // sit at the top of each column.
        for (int j = 0; j < cols; j++)
        {   
            MoveDownOneCol(j, fallTime);         
        }
        
        for (int j = 0; j < cols; j++)
        {
            SpawnDiamondOneCol(j, fallTime);
        }

        // Any spawned gem may form new matches, so input returns only once a pass spawns nothing.
        if (spawnedCount > 0)
        {
            StartCoroutine(CheckEatAfterSpawns(fallTime + 0.1f));
        }
        else
        {
            inputEnabled = true;
            SetStandStateDiamonds();
            if (Swaped)
            {
                SwapDiamonds(id1, jd1, id2, jd2, false);
            }
        }
    }

    /// <summary>
    /// Resets the spawn counter and refills the tag pool with 1 to 14 before tagging, then hands
    /// off to EatDiamonds. FillDiamonds, CheckEatAfterSpawns and EatDiamonds loop until a fill
    /// spawns nothing.
    /// </summary>
    private IEnumerator CheckEatAfterSpawns(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        spawnedCount = 0;
        EattenIds.Clear();
        for (int i = 1; i < 15; i++)
        {
            EattenIds.Add(i);
        }
        
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
               CheckEatOne(diamonds[i, j]);                    
            }
        }
        
        StartCoroutine(EatDiamonds(0.1f));
    }

    /// <summary>
    /// Collects the occupied rows bottom-up and reassigns them from the bottom, so gems keep their
    /// order and gaps rise to the top. Example on a four-row board with row 2 empty: indices
    /// [3,1,0] fill rows 3, 2 and 1, and row 0 becomes null.
    /// </summary>
    private void MoveDownOneCol(int jmatrix, float duration)
    {
        List<int> indices = new List<int>();
        for (int d = rows - 1; d >= 0; d--)
        {
            if (diamonds[d, jmatrix] != null)
            {
                indices.Add(d);
            }
        }

        for (int i = rows - 1; i >= 0; i--)
        {
            if (indices.Count > 0)
            {
                diamonds[i, jmatrix] = diamonds[indices[0], jmatrix];
                diamonds[indices[0], jmatrix].FallTo(i, jmatrix, duration);
                indices.RemoveAt(0);
            }
            else
            {
                diamonds[i, jmatrix] = null;
            }
        }
    }

    /// <summary>
    /// Scans bottom-up and starts each new gem one row higher above the board. The lowest gap gets
    /// a gem from row -1 and the next from -2, so the new gems fall as a stacked column; each spawn
    /// raises spawnedCount.
    /// </summary>
    private void SpawnDiamondOneCol(int jmatrix, float duration)
    {
        int imatrix = -1;
        for (int i = rows - 1; i >= 0; i--)
        {            
            if (diamonds[i, jmatrix] == null)
            {
                Diamond d = CreateDiamond(imatrix, jmatrix, getDiamondIdRandom());
                d.FallTo(i, jmatrix, duration);
                diamonds[i, jmatrix] = d;
                imatrix -= 1;
                spawnedCount += 1;
            }
        }
    }

    /// <summary>
    /// Same 1 to 6 range as Init, so the color gem never spawns at random.
    /// </summary>
    private int getDiamondIdRandom()
    {
        return Random.Range(1, 7);
    }

    /// <summary>
    /// Callback when the lightning ends; the flag makes EatDiamonds clear the lightning and skip
    /// special gems for the cells marked by Diamond_SwapByColorFinish.
    /// </summary>
    public void LightningLayer_Finish()
    {
        eateByColor = true;
        StartCoroutine(EatDiamonds(0.15f));
    }
    
    /// <summary>
    /// Moves every gem toward the row offset by -row over 2 seconds; the diamonds array keeps its
    /// indexing.
    /// </summary>
    public void MoveDiamondUp(int row)
    {
        float duration = 2;
        for (int i = 0; i < rows; i++)
        {
            for (int j = 0; j < cols; j++)
            {
                diamonds[i, j].MoveUp(i - row, j, duration);
            }
        }
    }

    void Update()
    {
        // The up arrow key lifts the board by two rows.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            MoveDiamondUp(2);
        }
    }
}
