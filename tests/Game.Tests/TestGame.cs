using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene that examples/Play builds, seeded, with PlayerPrefs in a file of the test's own and
/// what the stand-ins print captured.
/// </summary>
public class TestGame
{
    public readonly Scene scene;
    private readonly StringWriter output = new StringWriter();

    public TestGame(int seed, bool backup = false, string prefs = null)
    {
        System.Console.SetOut(output);
        PlayerPrefs.FilePath = prefs ?? Path.GetTempFileName();
        UnityEngine.Random.InitState(seed);
        scene = backup ? Scene.Backup() : Scene.Game();
    }

    /// <summary>What was printed since the last call.</summary>
    public string Printed()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    public void Run(params string[] commands)
    {
        foreach (var command in commands)
            Assert.True(scene.Run(command), command);
    }

    public string Cell(int row, int column) => scene.Cells()[row, column];

    public Diamond Gem(int row, int column) =>
        Object.FindObjectsOfType<Diamond>().Last(d => d.imatrix == row && d.jmatrix == column && Vector3.Distance(d.transform.position, Scene.Cell(row, column)) < 0.01f);

    /// <summary>Gives the settled gems of the top rows the ids written, one string a row.</summary>
    public void SetGems(params string[] rows)
    {
        for (int i = 0; i < rows.Length; i++)
            for (int j = 0; j < rows[i].Length; j++)
                Gem(i, j).id = rows[i][j] - '0';
    }
}
