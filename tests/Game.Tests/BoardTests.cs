/*
 * Each test builds a seeded TestGame and drives it with typed commands (wait, swipe, tap, click,
 * key) or direct mouse calls. It then checks the board through its cells, labels and printed
 * lines. A cell reads as two characters, a gem digit and a mark, and an empty cell is null. The
 * tests count 'B' for bombs, 'L' for line gems, '*' for the selected gem and '~' for hint pulses.
 * Cells are (row, column) with row 0 on top, since gems fall to higher rows. Diamond references
 * taken before a move are checked afterwards for being destroyed or moved.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The board, played through the scene with typed commands. Boards are arranged with
/// SetGems after the start; the gems that fall in afterwards come from the seed.
/// </summary>
public class BoardTests
{
    // No line; one move (the 5 at (2,5) down), so the board is not reshuffled when it settles.
    private static readonly string[] Plain = { "12341234", "34123412", "12341534", "34123455" };

    /// <summary>
    /// Waits out the start and lays Plain, then the given rows over it. A test can therefore pass
    /// only the top rows it needs. The Printed result is dropped so that later Printed checks see
    /// only what the test's own commands print.
    /// </summary>
    private static TestGame Arranged(int seed, params string[] rows)
    {
        var game = new TestGame(seed);
        game.Run("wait 3");
        game.SetGems(Plain);
        game.SetGems(rows);
        game.Printed();
        return game;
    }

    /// <summary>
    /// Reads the numbers as (row, column) pairs: Gems(game, 1, 0, 1, 1, 1, 3) gives the gems at
    /// (1,0), (1,1) and (1,3). The references are kept, so they can still be checked after those
    /// gems move.
    /// </summary>
    private static Diamond[] Gems(TestGame game, params int[] cells) =>
        Enumerable.Range(0, cells.Length / 2).Select(k => game.Gem(cells[2 * k], cells[2 * k + 1])).ToArray();

    /// <summary>
    /// Diamond is a scene Object (FindObjectsOfType accepts it), so == null is also true once a gem
    /// has been destroyed.
    /// </summary>
    private static bool Gone(params Diamond[] gems) => gems.All(g => g == null);

    /// <summary>
    /// Counts non-empty cells whose second character is the given mark.
    /// </summary>
    private static int Marked(TestGame game, char mark) =>
        game.scene.Cells().Cast<string>().Count(c => c != null && c[1] == mark);

    /// <summary>
    /// Turns an m:ss label into seconds: "1:25" gives 85.
    /// </summary>
    private static int Seconds(string time) => int.Parse(time.Split(':')[0]) * 60 + int.Parse(time.Split(':')[1]);

    [Fact]
    public void SwipeLiningUpThreeClearsThemWithMoveSoundAndGemsFallIn()
    {
        // Row 1 becomes 5 5 6 5; swiping (1,2) right swaps the 6 with the 5 at (1,3), lining up
        // (1,0) to (1,2). The fives are taken before the swipe, so the one read at (1,3) is the
        // one that moves.
        var game = Arranged(1, "12341234", "55653412");
        var fives = Gems(game, 1, 0, 1, 1, 1, 3);
        var above = game.Gem(0, 0);
        game.Run("swipe 1 2 right");
        Assert.Contains("audio: sound move", game.Printed());
        game.Run("wait 0.5");
        Assert.True(Gone(fives));
        game.Run("wait 0.5");
        // The 1 at (0,0) drops one row into the cleared (1,0).
        Assert.Same(above, game.Gem(1, 0));
        for (int i = 0; i < 4; i++)
            for (int j = 0; j < 8; j++)
                Assert.Matches("^[1-6] $", game.Cell(i, j));
    }

    [Fact]
    public void SwipeLiningUpNothingGoesBackWithMoveFail()
    {
        // On Plain, swapping (0,0) and (0,1) gives 2 1 in row 0 and no line in columns 0 or 1, so
        // the swap is undone.
        var game = Arranged(1);
        var before = game.scene.Cells();
        var pair = Gems(game, 0, 0, 0, 1);
        game.Run("swipe 0 0 right", "wait 2");
        Assert.Contains("audio: sound movefail", game.Printed());
        Assert.Equal(before, game.scene.Cells());
        Assert.Same(pair[0], game.Gem(0, 0));
        Assert.Same(pair[1], game.Gem(0, 1));
    }

    [Fact]
    public void TapThenTapOnNeighbourSwaps()
    {
        var game = Arranged(1, "12341234", "55653412");
        // A press and a release this close together count as a tap: (0,0) gets selected and
        // nothing swaps.
        Host.MouseDown(Scene.Cell(0, 0));
        Host.MouseUp(Scene.Cell(0, 0) + new Vector3(0.05f, 0.02f));
        game.Run("wait 0.5");
        Assert.Equal(("1*", "2 "), (game.Cell(0, 0), game.Cell(0, 1)));
        Assert.DoesNotContain("audio: sound move", game.Printed());
        // (1,2) is not next to the selected (0,0), so this tap moves the selection there instead
        // of swapping.
        game.Run("tap 1 2");
        Assert.Equal("1 ", game.Cell(0, 0));
        Assert.Equal("6*", game.Cell(1, 2));
        var fives = Gems(game, 1, 0, 1, 1, 1, 3);
        // (1,3) is next to the selection, so this tap swaps as the swipe in the first test does,
        // and the selection mark is gone after the clear.
        game.Run("tap 1 3");
        Assert.Contains("audio: sound move", game.Printed());
        game.Run("wait 0.5");
        Assert.True(Gone(fives));
        Assert.Equal(0, Marked(game, '*'));
    }

    [Fact]
    public void FourInALineLeaveABombThatClearsItsEightNeighbours()
    {
        // Swiping (2,2) up brings its 5 into row 1, making 5 5 5 5; the bomb is left at (1,2), the
        // cell the 5 moved into.
        var game = Arranged(2, "12341234", "55653412", "12541534");
        game.Run("swipe 2 2 up", "wait 0.5");
        Assert.Equal("5B", game.Cell(1, 2));
        game.Run("wait 5");
        Assert.Equal((1, 0), (Marked(game, 'B'), Marked(game, 'L')));
        // The new rows keep a 5 on the bomb's cell (1,2) and put 5s at (0,2) and (2,3). Swiping
        // (2,3) left then completes column 2 through the bomb, whose blast covers rows 0 to 2,
        // columns 1 to 3. (1,0) and (1,4) lie just outside it.
        game.SetGems("12541234", "34523412", "12351534");
        var around = Gems(game, 0, 1, 0, 2, 0, 3, 1, 1, 1, 2, 1, 3, 2, 1, 2, 2, 2, 3);
        var beyond = Gems(game, 1, 0, 1, 4);
        game.Printed();
        game.Run("swipe 2 3 left", "wait 0.5");
        Assert.Contains("audio: sound bomb_effect", game.Printed());
        Assert.True(Gone(around));
        Assert.DoesNotContain(beyond, g => g == null);
    }

    [Fact]
    public void AnLLeavesALineGemThatClearsItsRowAndItsColumnThroughTheLand()
    {
        // Swiping (0,3) left makes row 0 read 5 5 5 and column 2 read 5 5 5, an L of five gems
        // sharing (0,2).
        var game = Arranged(1, "55251234", "34523412", "12541534");
        game.Run("swipe 0 3 left", "wait 5");
        Assert.Equal("5L", game.Cell(2, 2));
        Assert.Equal((0, 1), (Marked(game, 'B'), Marked(game, 'L')));
        // Swiping (3,3) left moves its 5 to (3,2), completing column 2 from (1,2) through the line
        // gem at (2,2). The hit gems are row 2, the column above it and the moved 5, read at (3,3)
        // before the swipe.
        game.SetGems("12341234", "34523412", "12541534", "34153455");
        var hit = Gems(game, 2, 0, 2, 1, 2, 2, 2, 3, 2, 4, 2, 5, 2, 6, 2, 7, 0, 2, 1, 2, 3, 3);
        game.Printed();
        game.Run("swipe 3 3 left", "wait 0.5");
        Assert.Contains("audio: sound thunder", game.Printed());
        Assert.True(Gone(hit));
        game.Run("wait 0.5");
        // Rows 4 to 7 of column 2 held land before; after the dig and the fall they hold gems.
        for (int i = 4; i < 8; i++)
            Assert.Matches("^[1-7][ LB~]$", game.Cell(i, 2));
    }

    [Fact]
    public void FiveInALineLeaveAColourClearerThatSwappedSendsLightningAndClearsThatColour()
    {
        // Swiping (2,2) up puts a fifth 5 into row 1, giving 5 5 5 5 5, which leaves a gem with id
        // 7 and no mark.
        var game = Arranged(1, "12341234", "55655412", "12541534");
        game.Run("swipe 2 2 up", "wait 5");
        Assert.Equal("7 ", game.Cell(1, 2));
        Assert.Equal((0, 0), (Marked(game, 'B'), Marked(game, 'L')));
        var clearer = game.Gem(1, 2);
        // The gem above the clearer sets the colour, since swiping the clearer up swaps it with
        // (0,2).
        int colour = game.Gem(0, 2).id;
        var same = Object.FindObjectsOfType<Diamond>().Where(d => d.id == colour).ToArray();
        var bolts = Object.FindObjectsOfType<LightningLayer>()[0].transform;
        game.Run("swipe 1 2 up", "wait 0.4");
        // One bolt child exists per gem of that colour while the effect runs, and none are left
        // once it ends.
        Assert.Equal(same.Length, bolts.childCount);
        game.Run("wait 3");
        Assert.True(Gone(same) && Gone(clearer));
        Assert.Equal(0, bolts.childCount);
        // The 1 over the cleared 6 falls into a row of four: a pass of its own, which leaves a bomb.
        game = Arranged(1, "12341264", "34123472", "12541534", "11612355");
        game.Run("swipe 1 6 up", "wait 3");
        Assert.Equal((1, 0), (Marked(game, 'B'), Marked(game, 'L')));
    }

    [Fact]
    public void ClearingTheGemOverGoldRaisesTheGold()
    {
        // Swiping (3,6) left moves its 5 to (3,5), lining up column 5 from (1,5) to (3,5) over the
        // gold at (4,5).
        var game = Arranged(1, "12341234", "34123512", "12341534", "34123455");
        Assert.Equal("$$", game.Cell(4, 5));
        game.Run("swipe 3 6 left", "wait 5");
        Assert.Equal("10$", game.scene.Labels()["gold"]);
    }

    [Fact]
    public void DiggingOutRow4LiftsTheBoardAddsDepthAndTime()
    {
        // Row 4 of seed 1 is "## ## ## ## ZZ $$ $$ ##": the lightning land digs the whole row.
        var game = Arranged(1, "12341234", "34123412", "12341534", "34155455");
        int time = Seconds(game.scene.Labels()["time"]);
        // The swap turns row 3 into 3 4 1 5 5 5 4 5, clearing (3,3) to (3,5) above (4,3), the ZZ
        // at (4,4) and (4,5).
        game.Run("swipe 3 6 left", "wait 5");
        Assert.Contains("audio: sound up", game.Printed());
        Assert.Equal("50m", game.scene.Labels()["depth"]);
        Assert.InRange(Seconds(game.scene.Labels()["time"]) - time, 84, 85);
    }

    [Fact]
    public void DiggingColourLandLeavesAColourClearer()
    {
        // After seed 1's first lift, row 4 is "## ## ## CC ...": clearing the gem over it digs it.
        var game = Arranged(1, "12341234", "34123412", "12341534", "34155455");
        game.Run("swipe 3 6 left", "wait 5");
        Assert.Equal("CC", game.Cell(4, 3));
        // The 6 at (2,3) swaps down with the 1 at (3,3), making 6 6 6 from (3,2) to (3,4) over the
        // colour land at (4,3).
        game.SetGems("12341234", "34123412", "12361234", "34616412");
        game.Run("swipe 2 3 down", "wait 0.5");
        Assert.Equal("7 ", game.Cell(4, 3));
    }

    [Fact]
    public void HintMakesTwoNeighboursPulseThatMakeAMove()
    {
        var game = new TestGame(1);
        game.Run("wait 3", "click hint", "wait 0.1");
        // Cell k is row k / 8, column k % 8. The two pulsing cells must differ by 1 (side by side)
        // or by 8 (one above the other).
        var cells = Enumerable.Range(0, 64).Where(k => game.Cell(k / 8, k % 8)?[1] == '~').ToArray();
        Assert.Equal(2, cells.Length);
        Assert.Contains(cells[1] - cells[0], new[] { 1, 8 });
        game.Printed();
        // Swipes the first pulsing cell toward the second, right for a difference of 1 and down
        // for 8.
        game.Run($"swipe {cells[0] / 8} {cells[0] % 8} {(cells[1] - cells[0] == 1 ? "right" : "down")}", "wait 3");
        string printed = game.Printed();
        Assert.Contains("audio: sound move", printed);
        Assert.DoesNotContain("movefail", printed);
    }

    [Fact]
    public void BackupBoardPlaysAfterAnEdgeSwipeWithoutLandAndKeyUpLiftsItTwoRows()
    {
        var game = new TestGame(1, backup: true);
        game.Run("wait 3");
        game.SetGems("12341234", "34123412", "12341234", "34123412", "12341234", "34123412", "12341234", "55653412");
        var fives = Gems(game, 7, 0, 7, 1, 7, 3);
        // The first swipe goes up from row 0, off the board's edge. The second lines up row 7's 5
        // 5 5 by swapping (7,2) and (7,3).
        game.Run("swipe 0 0 up", "wait 1", "swipe 7 2 right", "wait 5");
        Assert.True(Gone(fives));
        var before = game.scene.Cells();
        Assert.All(before.Cast<string>(), c => Assert.Matches("^[1-6] $", c));
        game.Run("key up", "wait 2.5");
        for (int i = 0; i < 8; i++)
            for (int j = 0; j < 8; j++)
                Assert.Equal(i < 6 ? before[i + 2, j] : null, game.Cell(i, j));
    }

    [Fact]
    public void ATSharesOneTagSoLeavesOneLineGem()
    {
        // The stem, tagged first, gives its tag to the bar through the bar's middle.
        var game = Arranged(1, "12541234", "34523412", "15351534", "34523455");
        game.Run("swipe 3 2 up", "wait 0.45");
        Assert.Equal((0, 1), (Marked(game, 'B'), Marked(game, 'L')));
    }

    [Fact]
    public void BombInACornerClearsOnlyItsNeighboursOnTheBoard()
    {
        var game = Arranged(1, "55341234", "54123412", "15341534");
        var bomb = game.Gem(0, 0);
        // Makes the corner gem a bomb by setting its fields directly.
        bomb.IsSpecial = bomb.IsDiamondBomb = true;
        // The corner bomb reaches only (0,1), (1,0) and (1,1). (2,1) is the 5 that moves to (2,0).
        // The gem read at (2,0) for beyond is the 1 that moves to (2,1), next to neither.
        var hit = Gems(game, 0, 0, 0, 1, 1, 0, 1, 1, 2, 1);
        var beyond = Gems(game, 0, 2, 1, 2, 2, 0, 3, 0);
        game.Run("swipe 2 0 right", "wait 0.5");
        Assert.Contains("audio: sound bomb_effect", game.Printed());
        Assert.True(Gone(hit));
        Assert.DoesNotContain(beyond, g => g == null);
    }

    [Fact]
    public void TopLandRowAndMoveUpFollowTheDugLand()
    {
        var game = Arranged(1);
        var land = Object.FindObjectsOfType<LandItemLayer>()[0];
        // Column 0's land starts at row 4; eating (4,0) moves its top to 5. The eats in column 1
        // leave (6,1) as that column's first land.
        Assert.Equal(4, land.getTopLandRow(0));
        land.EatByBombOrLine(new List<Point> { new Point(4, 0), new Point(4, 1), new Point(5, 1), new Point(7, 1) });
        Assert.Equal(5, land.getTopLandRow(0));
        Assert.Equal(6, land.getTopLandRow(1));
        land.EatByBombOrLine(new List<Point> { new Point(6, 1) });
        // With no land left in column 1 the top row reads 8, one past the last row.
        Assert.Equal(8, land.getTopLandRow(1));
        Assert.False(land.CheckMoveUp());
        land.EatByBombOrLine(Enumerable.Range(2, 6).Select(j => new Point(4, j)).ToList());
        // CheckMoveUp is false while row 4 still has land in columns 2 to 7, and true once those
        // are eaten as well.
        Assert.True(land.CheckMoveUp());
    }
}
