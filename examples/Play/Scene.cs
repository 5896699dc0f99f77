// The part of Unity that loads a scene: builds the game scene (or the board alone, run by
// DiamondLayerBackup) in code, as the scene file would hold it, feeds it typed input through the
// host loop, and prints the screen as text. Nothing is drawn: sprites are blank placeholders named
// for what they show.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EvmeTo;
using UnityEngine;

/// <summary>
/// Builds every object in code, either as a bare object (Shown) or as one with a named blank sprite
/// (Drawn), and keeps the board's templates under an inactive Prefabs object. Buttons are recorded
/// by name so that typed click commands can find them. Run turns one typed line into Host mouse or
/// key calls at world positions from Cell, then advances frames. Render reads the state back: Cells
/// maps gem and land positions to grid cells through At, Labels joins the names of glyph children,
/// and Layers reports which overlays count as shown.
/// </summary>
public class Scene
{
    /// <summary>
    /// One 60 Hz frame; every command except wait advances exactly one, and wait S advances round(S
    /// / FRAME).
    /// </summary>
    public const float FRAME = 1 / 60f;
    /// <summary>
    /// Pairs of template name and two-character mark; Cells finds a name's index and takes the
    /// entry after it, so "gold" at index 2 gives "$$".
    /// </summary>
    private static readonly string[] LandMarks = { "dirt", "##", "gold", "$$", "colorLand", "CC", "lightningLand", "ZZ" };

    /// <summary>
    /// One 96x96 texture shared by every placeholder sprite; at 100 pixels per unit each sprite is
    /// 0.96 units wide.
    /// </summary>
    private static Texture2D blank = new Texture2D(96, 96);
    /// <summary>
    /// Kept inactive so that FindObjectsOfType, which skips inactive objects, never counts the
    /// templates as board pieces.
    /// </summary>
    private GameObject prefabs;
    public Transform chooser;
    public GameObject pauseLayer, timeup, scores;
    /// <summary>
    /// Keyed by the name given to Button; a later button with the same name replaces the earlier
    /// one.
    /// </summary>
    public readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    /// <summary>The game screen with all its layers, GameScreen first.</summary>
    public static Scene Game()
    {
        var scene = new Scene();
        new GameObject("Resolution").AddComponent<EvmeTo.Resolution>();
        var screen = new GameObject("GameScreen").AddComponent<GameScreen>();
        // The board is built before the land layer so the land layer can be wired into its field.
        DiamondLayer diamondLayer = scene.Board<DiamondLayer>();
        var land = Shown("LandItemLayer").AddComponent<LandItemLayer>();
        // Template names match LandMarks entries so Cells can map clones back to marks once it
        // strips "(Clone)".
        land.dirtPrefab = scene.Land("dirt");
        land.goldPrefab = scene.Land("gold");
        land.colorLandPrefab = scene.Land("colorLand");
        land.lightningLandPrefab = scene.Land("lightningLand");
        diamondLayer.landItemLayer = land;
        diamondLayer.lightbar = Shown("lightbar").AddComponent<Animator>();

        screen.diamondLayer = diamondLayer;
        screen.gearLayer = Shown("GearLayer").AddComponent<GearLayer>();
        screen.gearLayer.hintButton = scene.Button("hint", new Vector3(5.5f, 3, -1), screen.gearLayer.transform);
        screen.gearLayer.pauseButton = scene.Button("pause", new Vector3(5.5f, 1.5f, -1), screen.gearLayer.transform);
        screen.gearLayer.gears = new[] { Shown("gear", screen.gearLayer.transform).AddComponent<Actor>() };
        screen.timer = Shown("Timer").AddComponent<Timer>();
        screen.timer.time = 60;
        screen.timer.label = Label("time", new Vector3(5.5f, 5, 0), screen.timer.transform);
        screen.meter = Shown("Metter").AddComponent<Metter>();
        screen.meter.label = Label("depth", new Vector3(-5.5f, 5, 0), screen.meter.transform);
        // This label has no parent; its text is set and built here so it reads "0$" before any
        // play.
        screen.goldLabel = Label("gold", new Vector3(-5.5f, 4, 0), null);
        screen.goldLabel.text = "0$";
        screen.goldLabel.Build();
        scene.pauseLayer = new GameObject("PauseLayer");
        // Starts hidden, so its buttons fail the activeInHierarchy check in Run and Layers leaves
        // out "pause".
        scene.pauseLayer.SetActive(false);
        screen.pauseLayer = scene.pauseLayer.AddComponent<PauseLayer>();
        screen.pauseLayer.resumeButton = scene.Button("resume", new Vector3(-5.5f, 1.5f, -1), scene.pauseLayer.transform);
        screen.pauseLayer.musicButton = scene.Button("music", new Vector3(-5.5f, 0, -1), scene.pauseLayer.transform);
        scene.timeup = Shown("timeup");
        // Placed at y 12; Layers reports "time up" only once it sits below y 8.
        scene.timeup.transform.localPosition = new Vector3(0, 12, -2);
        screen.timeupActor = scene.timeup.AddComponent<Actor>();
        scene.scores = new GameObject("HightscoreLayer");
        // Starts hidden, so "scores" is not reported and its labels are not found by Labels.
        scene.scores.SetActive(false);
        screen.highscoreLayer = scene.scores.AddComponent<HightscoreLayer>();
        screen.highscoreLayer.goldLabel = Label("score gold", new Vector3(0, 1, -3), scene.scores.transform);
        screen.highscoreLayer.depthLabel = Label("score depth", new Vector3(0, 0, -3), scene.scores.transform);
        screen.highscoreLayer.bestGoldLabel = Label("best gold", new Vector3(0, -1, -3), scene.scores.transform);
        screen.highscoreLayer.bestDepthLabel = Label("best depth", new Vector3(0, -2, -3), scene.scores.transform);
        screen.bgMusic = screen.gameObject.AddComponent<AudioSource>();
        screen.bgMusic.clip = Resources.Load<AudioClip>("Sounds/music");
        return scene;
    }

    /// <summary>The board alone, without land, run by DiamondLayerBackup.</summary>
    public static Scene Backup()
    {
        // With no land, labels or buttons, Render shows only the grid and an empty layers line.
        var scene = new Scene();
        scene.Board<DiamondLayerBackup>();
        return scene;
    }

    private Scene()
    {
        // Called before any object is created for this scene.
        Host.Reset();
        // Centred on the board, its view 10 units high over the 800x480 screen.
        Shown("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 1.64f, -10);
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
    }

    /// <summary>The board layer, DiamondLayer or DiamondLayerBackup, wired to its prefabs and layers (the two have the same fields).</summary>
    private T Board<T>() where T : Component
    {
        // Every gem is placed in a cell under this object.
        var component = Shown("DiamondLayer").AddComponent<T>();
        // Hidden until the game activates it; it gets an Actor so actions can run on it.
        var pulse = Shown("chooser", component.transform);
        pulse.SetActive(false);
        pulse.AddComponent<Actor>();
        chooser = pulse.transform;
        // Bound at run time because T may be either layer type; a field name missing from T throws
        // only when it is assigned.
        dynamic layer = component;
        // Ids 1 to 6 fill indexes 0 to 5; "diamond7" becomes the colour-clearer template.
        layer.diamondPrefabs = Enumerable.Range(1, 6).Select(id => Gem("diamond" + id)).ToArray();
        layer.diamondColorPrefab = Gem("diamond7");
        layer.fireParticlePrefab = Prefab("fireParticle");
        layer.lineParticlePrefab = Prefab("lineParticle");
        layer.colorEffectPrefab = Prefab("colorEffect");
        layer.chooser = chooser;
        layer.lightningLayer = Lightning();
        layer.diamondEffectLayer = Effects();
        return component;
    }

    private LightningLayer Lightning()
    {
        var layer = Shown("LightningLayer").AddComponent<LightningLayer>();
        layer.boltPrefab = Prefab("bolt");
        return layer;
    }

    private DiamondEffectLayer Effects()
    {
        var layer = Shown("DiamondEffectLayer").AddComponent<DiamondEffectLayer>();
        layer.beamPrefab = Prefab("beam");
        // CreateBeam drives every beam clone through this Actor, so the template must carry one.
        layer.beamPrefab.AddComponent<Actor>();
        layer.bombEffectPrefab = Prefab("bombEffect");
        return layer;
    }

    private GameObject Gem(string name)
    {
        var gem = Prefab(name);
        // The collider lets the gem receive mouse presses across a whole cell.
        gem.AddComponent<BoxCollider2D>().size = new Vector2(Constants.SIZE, Constants.SIZE);
        gem.AddComponent<Actor>();
        // HintEffect is required because Cells reads it on every gem.
        gem.AddComponent<HintEffect>();
        gem.AddComponent<Diamond>();
        return gem;
    }

    private GameObject Land(string name)
    {
        var piece = Prefab(name);
        // Cells locates land by this component's position and object name, not by the three child
        // sprites.
        var anchors = piece.AddComponent<LandAnchors>();
        anchors.top = Drawn(name + " top", piece.transform);
        anchors.left = Drawn(name + " left", piece.transform);
        anchors.right = Drawn(name + " right", piece.transform);
        piece.AddComponent<Actor>();
        return piece;
    }

    private GameObject Prefab(string name) => Drawn(name, prefabs.transform);

    private PKButton Button(string name, Vector3 position, Transform parent)
    {
        var button = Drawn(name, parent);
        button.transform.localPosition = position;
        button.AddComponent<BoxCollider2D>();
        // Recorded so that "click NAME" can look the button up.
        buttons[name] = button;
        return button.AddComponent<PKButton>();
    }

    private static LabelGui Label(string name, Vector3 position, Transform parent)
    {
        // Uses Shown rather than Drawn because a label shows only its glyph children.
        var label = Shown(name, parent).AddComponent<LabelGui>();
        label.transform.localPosition = position;
        label.textureFont = Resources.Load<Texture2D>("font");
        label.textAsset = Resources.Load<TextAsset>("font");
        label.scale = new Vector2(0.5f, 0.5f);
        return label;
    }

    private static GameObject Shown(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    /// <summary>An object with a blank placeholder sprite named for what it shows.</summary>
    private static GameObject Drawn(string name, Transform parent)
    {
        var go = Shown(name, parent);
        // Centre pivot at 100 pixels per unit, so the sprite is centred on the object's position.
        var sprite = Sprite.Create(blank, new Rect(0, 0, 96, 96), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        go.AddComponent<SpriteRenderer>().sprite = sprite;
        return go;
    }

    /// <summary>
    /// Row 0, column 0 maps to (LEFT + SIZE / 2, TOP - SIZE / 2).
    /// </summary>
    public static Vector3 Cell(int row, int column) => Diamond.CalculatePosition(row, column);

    /// <summary>
    /// Runs one typed command: wait S, tap R C, swipe R C up|down|left|right, click NAME, key up.
    /// Returns false for a command it does not know.
    /// </summary>
    public bool Run(string line)
    {
        string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture makes "0.5" parse the same in any locale.
        if (words.Length == 2 && words[0] == "wait" && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
            Wait(seconds);
        else if (words.Length == 3 && words[0] == "tap" && int.TryParse(words[1], out int row) && int.TryParse(words[2], out int column))
        {
            // Press and release at one point give zero drag, below the half-cell threshold in
            // Diamond.OnMouseUp, so only the press acts.
            Host.MouseDown(Cell(row, column));
            Host.MouseUp(Cell(row, column));
        }
        else if (words.Length == 4 && words[0] == "swipe" && int.TryParse(words[1], out row) && int.TryParse(words[2], out column) && Step(words[3], out Vector3 step))
        {
            Host.MouseDown(Cell(row, column));
            // Releasing a full cell away passes the half-cell threshold; "up" adds +y because
            // world y grows upward.
            Host.MouseUp(Cell(row, column) + step);
        }
        else if (words.Length == 2 && words[0] == "click" && buttons.TryGetValue(words[1], out var button) && button.activeInHierarchy)
        {
            Host.MouseDown(button.transform.position);
            Host.MouseUp(button.transform.position);
        }
        else if (line.Trim() == "key up")
            Host.KeyDown(KeyCode.UpArrow);
        else
            return false;
        // On every accepted path words is non-empty; one frame lets the input take effect before
        // Render.
        if (words[0] != "wait")
            Host.Frame(FRAME);
        return true;
    }

    public static void Wait(float seconds)
    {
        // 0.5 s runs 30 frames, 0.01 s rounds 0.6 up to 1, and 0.005 s runs none.
        for (int i = 0, n = Mathf.RoundToInt(seconds / FRAME); i < n; i++)
            Host.Frame(FRAME);
    }

    private static bool Step(string direction, out Vector3 step)
    {
        int at = System.Array.IndexOf(new[] { "up", "down", "left", "right" }, direction);
        // An unknown direction yields a zero step and false, so Run rejects the swipe.
        step = at < 0 ? Vector3.zero : new[] { new Vector3(0, 1), new Vector3(0, -1), new Vector3(-1, 0), new Vector3(1, 0) }[at] * Constants.SIZE;
        return at >= 0;
    }

    /// <summary>What is drawn in each cell (gem id and mark, or land), the labels, and the layers that show.</summary>
    public string[,] Cells()
    {
        var cells = new string[Constants.ROWS, Constants.COLS];
        // Land is written first so that a gem in the same cell overwrites it.
        foreach (var anchors in Object.FindObjectsOfType<LandAnchors>())
            if (At(anchors.transform.position, out int i, out int j))
            {
                // "gold(Clone)" becomes "gold", index 2, mark "$$"; a name not in the table shows
                // "??".
                int kind = System.Array.IndexOf(LandMarks, anchors.name.Replace("(Clone)", ""));
                cells[i, j] = kind < 0 ? "??" : LandMarks[kind + 1];
            }
        foreach (var gem in Object.FindObjectsOfType<Diamond>())
            if (At(gem.transform.position, out int i, out int j))
                cells[i, j] = gem.id + (gem.IsDiamondBomb ? "B" : gem.IsDiamondLine ? "L" : gem.GetComponent<HintEffect>().IsHint ? "~" : " ");
        // Marks only an occupied cell; Trim drops the blank mark, so "3 " becomes "3*".
        if (chooser.gameObject.activeInHierarchy && At(chooser.position, out int ci, out int cj) && cells[ci, cj] != null)
            cells[ci, cj] = cells[ci, cj].Trim() + "*";
        return cells;
    }

    private static bool At(Vector3 position, out int i, out int j)
    {
        // Inverts CalculatePosition: the centre of column 2 gives (2.5 SIZE) / SIZE - 0.5 = 2.
        j = Mathf.RoundToInt((position.x - Constants.LEFT) / Constants.SIZE - 0.5f);
        i = Mathf.RoundToInt((Constants.TOP - position.y) / Constants.SIZE - 0.5f);
        // A piece more than a quarter cell from its cell centre, as mid-move, is left out of the
        // grid.
        return i >= 0 && i < Constants.ROWS && j >= 0 && j < Constants.COLS && Vector3.Distance(new Vector3(position.x, position.y), Cell(i, j)) < Constants.SIZE / 4;
    }

    /// <summary>Each shown label as the characters of its glyph sprites, by name.</summary>
    public Dictionary<string, string> Labels()
    {
        var labels = new Dictionary<string, string>();
        // Keyed by object name, so labels with the same name overwrite each other.
        foreach (var label in Object.FindObjectsOfType<LabelGui>())
        {
            var text = new StringBuilder();
            for (int c = 0; c < label.transform.childCount; c++)
                if (label.transform.GetChild(c).gameObject.activeSelf)
                    text.Append(label.transform.GetChild(c).name);
            labels[label.name] = text.ToString();
        }
        return labels;
    }

    public List<string> Layers()
    {
        var shown = new List<string>();
        // These are null in the board-only scene, so nothing is listed there.
        if (pauseLayer != null && pauseLayer.activeInHierarchy)
            shown.Add("pause");
        if (timeup != null && timeup.activeInHierarchy && timeup.transform.position.y < 8)
            shown.Add("time up");
        if (scores != null && scores.activeInHierarchy)
            shown.Add("scores");
        return shown;
    }

    public string Render()
    {
        var text = new StringBuilder();
        var cells = Cells();
        for (int i = 0; i < Constants.ROWS; i++)
        {
            for (int j = 0; j < Constants.COLS; j++)
                text.Append((cells[i, j] ?? ".").PadRight(3));
            text.AppendLine();
        }
        foreach (var label in Labels())
            text.AppendLine(label.Key + ": " + label.Value);
        text.AppendLine("layers: " + string.Join(", ", Layers()));
        return text.ToString();
    }
}
