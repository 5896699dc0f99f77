/*
 * Board geometry: the top-left origin, the cell size in world units and an 8 by 8 grid.
 */
using UnityEngine;

public class Constants {    
    public const float LEFT = -3.84f;
    public const float TOP = 5.48f;
    public const float SIZE = 0.96f;
    public const int ROWS = 8;
    public const int COLS = 8;
}
