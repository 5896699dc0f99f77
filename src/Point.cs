/// <summary>
/// A board cell: x is the row, y the column. id, eatid and isDragged carry a cleared gem's colour,
/// group tag and drag flag.
/// </summary>
public class Point
{
    public int x;
    public int y;
    public int id;
    public int eatid;
    public bool isDragged;

    public Point()
    {
    }

    public Point(int x, int y) : this(x, y, 0, 0, false)
    {
    }

    public Point(int x, int y, int id) : this(x, y, id, 0, false)
    {
    }

    public Point(int x, int y, int id, int eatid) : this(x, y, id, eatid, false)
    {
    }

    public Point(int x, int y, int id, int eatid, bool isDragged)
    {
        this.x = x;
        this.y = y;
        this.id = id;
        this.eatid = eatid;
        this.isDragged = isDragged;
    }

    public void set(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}
