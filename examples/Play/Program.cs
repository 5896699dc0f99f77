// Starts the game scene (or, with `backup`, the board alone) and plays commands read one a line
// from standard input, printing the screen after each. `--seed N` seeds Random.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int seed = System.Array.IndexOf(args, "--seed");
        if (seed >= 0)
            Random.InitState(int.Parse(args[seed + 1]));
        Scene scene = System.Array.IndexOf(args, "backup") >= 0 ? Scene.Backup() : Scene.Game();
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
                continue;
            System.Console.WriteLine("> " + line);
            if (!scene.Run(line))
                System.Console.WriteLine("unknown command: " + line);
            System.Console.Write(scene.Render());
        }
        PlayerPrefs.Save();
        return 0;
    }
}
