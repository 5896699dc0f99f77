/*
 * Runs the game through Program.Main and TestGame with scripted commands, then checks printed
 * lines, scene layers, rendered boards and labels. Each test points PlayerPrefs at a temp file.
 * The second and third tests reuse that file for a second game, so the second game sees what the
 * first one stored. Printed() clears the captured text, so calling it first leaves only the next
 * step's output.
 */
using System.IO;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void StartPrintsBoardOverLandLabelsAndAdCalls()
    {
        var output = new StringWriter();
        System.Console.SetOut(output);
        // Main's console input and output are replaced so the single command "wait 3" drives the
        // run and its printing can be read back.
        System.Console.SetIn(new StringReader("wait 3\n"));
        UnityEngine.PlayerPrefs.FilePath = Path.GetTempFileName();
        Assert.Equal(0, Program.Main(new[] { "--seed", "1" }));
        string[] lines = output.ToString().Split('\n');
        Assert.Equal("android: setAdVisible(True, True)", lines[0]);
        Assert.Equal("android: setAdVisible(False, False)", lines[1]);
        int board = System.Array.FindIndex(lines, l => l.StartsWith("audio: sound up")) + 1;
        // The first four rows must each hold eight digits from 1 to 6, each followed by two
        // spaces. The last four rows hold eight tokens from ##, $$, CC and ZZ. TrimEnd removes a
        // trailing \r.
        for (int i = 0; i < 8; i++)
            Assert.Matches(i < 4 ? "^([1-6]  ){8}$" : "^((##|\\$\\$|CC|ZZ) ){8}$", lines[board + i].TrimEnd('\r'));
        Assert.Contains("depth: 40m", lines);
        Assert.Contains("gold: 0$", lines);
        Assert.Contains(lines, l => l.StartsWith("time: 2:2"));
    }

    [Fact]
    public void PauseStopsTimeMusicSettingHoldsResumeRunsAgain()
    {
        string prefs = Path.GetTempFileName();
        var game = new TestGame(2, prefs: prefs);
        game.Run("wait 3", "click pause");
        Assert.Equal(new[] { "pause" }, game.scene.Layers());
        string board = game.scene.Render();
        game.Run("wait 2");
        Assert.Equal(board, game.scene.Render());
        // Discards earlier output so the next Printed() shows only what the music click printed.
        game.Printed();
        game.Run("click music");
        Assert.Contains("audio: music pause", game.Printed());
        game.Run("click resume", "wait 2");
        Assert.Empty(game.scene.Layers());
        Assert.NotEqual(board, game.scene.Render());

        // This game shares the prefs file. No "music play" after the wait, then "music play" on
        // the click, shows the music setting was stored.
        var next = new TestGame(2, prefs: prefs);
        next.Run("wait 1");
        Assert.DoesNotContain("music play", next.Printed());
        next.Run("click pause", "click music");
        Assert.Contains("audio: music play", next.Printed());
    }

    [Fact]
    public void TimeOutFlipsAdsStopsMusicDropsBannerShowsScoresAndKeepsBests()
    {
        string prefs = Path.GetTempFileName();
        var game = new TestGame(3, prefs: prefs);
        game.Run("wait 149.5");
        // Discards earlier output so the next check sees only what the last second printed.
        game.Printed();
        game.Run("wait 1");
        Assert.Equal(new[] { "time up" }, game.scene.Layers());
        Assert.Equal("android: setAdVisible(True, False)\nandroid: setAdVisible(False, True)\naudio: music stop music\n", game.Printed().Replace("\r", ""));
        game.Run("click pause", "wait 1");
        Assert.Equal(new[] { "scores" }, game.scene.Layers());
        var labels = game.scene.Labels();
        Assert.Equal("40m", labels["score depth"]);
        Assert.Equal("40m", labels["best depth"]);
        Assert.Equal(labels["gold"], labels["score gold"]);

        var next = new TestGame(3, prefs: prefs);
        Assert.Equal(40, UnityEngine.PlayerPrefs.GetInt("bestDepth"));
        // The best depth is raised to 90 and reloaded. After the run's 40m score, both the label
        // and the stored value stay at 90.
        UnityEngine.PlayerPrefs.SetInt("bestDepth", 90);
        HightscoreLayer.Init();
        next.Run("wait 152");
        Assert.Equal("90m", next.scene.Labels()["best depth"]);
        Assert.Equal(90, UnityEngine.PlayerPrefs.GetInt("bestDepth"));
    }
}
