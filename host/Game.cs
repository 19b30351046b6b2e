// The host's part of the engine: builds the scene in code (as the engine would load it), feeds the
// typed commands in as input and prints what the screen shows. The tests play through it too.
using System;
using System.Linq;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Object = UnityEngine.Object;

/// <summary>
/// Builds a two-player scene in code, runs text commands against it as input and prints what the
/// screen shows. The constructor has Engine.Load call Build, which creates every object and stores
/// in the public fields the pieces that Click and Show read; Engine.Load then runs each Awake, and
/// one frame follows. Run turns one line into input, a wait, a held key or a button press through
/// Click, then runs the frames it asked for. Click accepts a button only while the screen holding
/// it is visible. Show prints the player, camera, panels, buttons, buildings and units.
/// </summary>
public class Game
{
    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer: ground alone is 256, units 1024, and ground plus
    /// buildings 768.
    /// </summary>
    public const int GroundLayer = 8, BuildingLayer = 9, UnitLayer = 10;

    public TurnManager turns;
    public Player[] players;
    public Camera cam;
    public ResourcesUI[] panels;
    public BuyButton[] buyButtons;
    public GiveUI give;
    public TurnUI turnUI;
    GameObject panelPrefab;

    public Game()
    {
        // Load destroys whatever scene is loaded, runs Build, then calls Awake on every component
        // Build left in the scene.
        Engine.Load(Build);
        // This first frame runs every active component's Start, and one Update, before any command
        // is read.
        Engine.Frame();
    }

    /// <summary>Runs one command; every command but show ends by running one frame, wait and key as many as their seconds take.</summary>
    public void Run(string line)
    {
        // At most three words, so the third keeps its spaces: "key w 1.5" gives key, w and 1.5;
        // repeated spaces count as one.
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # run no frame.
        if (words.Length == 0 || words[0].StartsWith("#")) return;
        int frames = 1;
        try
        {
            switch (words[0])
            {
                case "show": Show(); return;
                // A missing or unparsable number throws, and the catch below prints it.
                case "mouse": Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0); break;
                case "press": Input.Press(int.Parse(words[1])); break;
                case "release": Input.Release(int.Parse(words[1])); break;
                case "scroll": Input.scroll = float.Parse(words[1]); break;
                // wait 0.5 gives 0.5 / (1/60) = 30 frames.
                case "wait": frames = Frames(words[1]); break;
                // Frames is parsed first, so a bad duration throws before the key is added;
                // otherwise the key stays held for all those frames, e.g. key w 1 holds w for 60.
                case "key": frames = Frames(words[2]); Input.keys.Add(words[1]); break;
                // With no argument Click gets an empty string.
                case "click": Click(words[1], words.Length > 2 ? words[2] : ""); break;
                // An unknown command returns before the frame loop, so no time passes.
                default: Console.WriteLine("unknown command: " + line); return;
            }
        }
        catch (Exception e)
        {
            // Only the type and message are printed, and the frames still run: "wait abc" throws a
            // FormatException, frames stays 1 and one frame runs.
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
        }
        for (int i = 0; i < frames; i++) Engine.Frame();
        Input.keys.Clear();
    }

    /// <summary>
    /// Rounds to whole frames: 1.5 s is 90 frames; 0 gives none, and a negative duration makes the
    /// loop in Run skip.
    /// </summary>
    static int Frames(string seconds) => (int)Math.Round(float.Parse(seconds) / Engine.FrameLength);

    /// <summary>Presses a button: the hand-over screen covers all but its own, and the give panel's show only while it is open.</summary>
    void Click(string button, string argument)
    {
        bool handOver = turnUI.swapScreen.gameObject.activeSelf, giving = give.gameObject.activeSelf;
        switch (button)
        {
            // start works only on the hand-over screen; every button guarded by !handOver is
            // refused while that screen shows.
            case "start" when handOver: turns.StartTurn(); break;
            case "end" when !handOver: turns.EndTurn(); break;
            case "buy" when !handOver:
                // There are four buy buttons, so an index outside 0 to 3 throws and Run prints it.
                var buy = buyButtons[int.Parse(argument)];
                // A button that is not interactable is passed over silently, though the frame
                // still runs.
                if (buy.GetComponent<Button>().interactable) buy.Build();
                break;
            case "give" when !handOver: give.gameObject.SetActive(true); break;
            case "player" when giving: give.SelectPlayer(int.Parse(argument)); break;
            case "amount" when giving: give.SetAmount(argument); break;
            case "resource" when giving: give.SelectResource(int.Parse(argument)); break;
            case "ok" when giving: give.Ok(); break;
            case "cancel" when giving: give.Cancel(); break;
            // Guarded buttons whose screen is hidden land here too: end during the hand-over
            // prints "no end button on the screen".
            default: Console.WriteLine($"no {button} button on the screen"); break;
        }
    }

    void Show()
    {
        var swap = turnUI.swapScreen;
        Console.WriteLine($"player {TurnManager.GetPlayer().name}, timer {turnUI.timerText.text}" +
            (swap.gameObject.activeSelf ? $", hand-over \"{turnUI.swapText.text}\" in {swap.color}" : ""));
        Console.WriteLine($"camera at {cam.transform.position}");
        foreach (var p in panels)
            Console.WriteLine($"panel {p.nameText.text}: food {p.foodText.text}, metal {p.metalText.text}, horses {p.horseText.text}, x {p.GetComponent<RectTransform>().anchoredPosition.x}");
        for (int i = 0; i < buyButtons.Length; i++)
        {
            var b = buyButtons[i];
            Console.WriteLine($"buy {i} {b.buildingPrefab.name}: \"{b.cost.text}\" \"{b.produces.text}\"" +
                (b.GetComponent<Button>().interactable ? "" : ", not interactable"));
        }
        Console.WriteLine("give panel " + (give.gameObject.activeSelf ? "open" : "closed") +
            (give.error.gameObject.activeInHierarchy ? $", error \"{give.error.text}\"" : ""));
        // Only active objects in the scene are found, so the kept-out templates never print.
        var productionPanels = Object.FindObjectsOfType<ProductionPanel>();
        foreach (var b in Object.FindObjectsOfType<Building>())
        {
            // If no panel refers to a building, First throws; Run's catch prints it, and because
            // the return after Show is skipped, one frame then runs.
            var panel = productionPanels.First(p => p.reference == b);
            Console.WriteLine($"building {b.name} of {b.owner.name} at {b.transform.position}, screen {OnScreen(b.transform)}, " +
                $"units {b.curUnits}/{b.unitsNeeded}, panel {panel.num.text}, bar {panel.progress.sizeDelta.x:F0}, needs " + (b.NeedsMet ? "met" : "not met"));
        }
        foreach (var u in Object.FindObjectsOfType<Unit>())
            Console.WriteLine($"unit of {u.owner.name} at {u.transform.position}, screen {OnScreen(u.transform)}, " +
                $"selected {u.Selected}, walking {u.GetComponent<Animator>().GetBool("Walking")}, assigned to {(u.assignedTo == null ? "none" : u.assignedTo.name)}");
    }

    string OnScreen(Transform t)
    {
        var s = cam.WorldToScreenPoint(t.position);
        return $"({s.x:F0}, {s.y:F0})";
    }

    void Build()
    {
        turns = Make("TurnManager").AddComponent<TurnManager>();
        // Build assigns both events, and Awake runs only after Build returns, so they exist by
        // then.
        turns.OnTurnStart = new UnityEvent<int>();
        turns.OnTurnEnd = new UnityEvent<int>();
        players = new[]
        {
            MakePlayer("Red", new Color(0.8f, 0.1f, 0.1f), new Vector3(0, 40, 0), food: 40, metal: 30, horses: 10),
            MakePlayer("Blue", new Color(0.1f, 0.3f, 0.9f), new Vector3(40, 40, 40), food: 30, metal: 30, horses: 0),
        };
        players[1].infHorses = true;
        turns.players = players;

        // The camera starts at Red's camStartPos, (0, 40, 0), as Red is players[0].
        cam = Make("Main Camera", null, players[0].camStartPos).AddComponent<Camera>();
        var control = cam.gameObject.AddComponent<CameraController>();
        (control.minPanX, control.maxPanX, control.minPanY, control.maxPanY) = (-60, 60, -60, 60);
        Make("EventSystem").AddComponent<EventSystem>();

        var ground = Make("Ground");
        ground.layer = GroundLayer;
        var groundBox = ground.AddComponent<BoxCollider>();
        (groundBox.center, groundBox.size) = (new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200));

        var grid = Make("Grid").AddComponent<Grid>();
        grid.placeMask = 1 << GroundLayer;
        var ghost = Make("Ghost");
        ghost.layer = 2;
        grid.builder = ghost.AddComponent<Builder>();
        var ghostBox = ghost.AddComponent<BoxCollider>();
        (ghostBox.isTrigger, ghostBox.center, ghostBox.size) = (true, new Vector3(0, 0.5f, 0), Vector3.one * 0.9f);

        // The panel template is built before the buildings because MakeBuilding copies panelPrefab
        // into each one.
        panelPrefab = UI("ProductionPanel");
        var panel = panelPrefab.AddComponent<ProductionPanel>();
        panel.background = UI("Background", panelPrefab).AddComponent<Image>();
        panel.progress = UI("Progress", panelPrefab).AddComponent<Image>().rectTransform;
        panel.progress.sizeDelta = new Vector2(300, 20);
        panel.num = UI("Number", panelPrefab).AddComponent<TextMeshProUGUI>();
        panel.needsMetUI = UI("NeedsMet", panelPrefab);
        panel.needsNotMetUI = UI("NeedsNotMet", panelPrefab);
        Engine.KeepOut(panelPrefab);

        var unitPrefab = MakeUnit(null, Vector3.zero);
        Engine.KeepOut(unitPrefab);
        // Arguments run food, metal, horses, units needed, production time, produced resource.
        // Each wire adds a persistent call with a fixed argument, so a Farm calls its own
        // AddFood(1) on every onProduce, a cloned building's event calls the clone, and the
        // Barracks always spawns the kept-out unit template.
        var buildings = new[]
        {
            MakeBuilding("Farm", 0, 10, 0, 1, 20, 0, b => UnityEventTools.AddIntPersistentListener(b.onProduce, b.AddFood, 1)),
            MakeBuilding("Mine", 10, 0, 0, 1, 30, 2, b => UnityEventTools.AddIntPersistentListener(b.onProduce, b.AddMetal, 1)),
            MakeBuilding("Stable", 20, 10, 0, 1, 30, 1, b => UnityEventTools.AddIntPersistentListener(b.onProduce, b.AddHorses, 1)),
            MakeBuilding("Barracks", 20, 20, 10, 2, 40, 3, b => UnityEventTools.AddObjectPersistentListener(b.onProduce, b.Spawn, unitPrefab)),
        };
        // Two units per player, 3 to either side of the camera start and 5 towards -z: Red's at
        // (-3, 0, -5) and (3, 0, -5), Blue's at (37, 0, 35) and (43, 0, 35).
        foreach (var p in players)
            foreach (var x in new[] { -3, 3 })
                MakeUnit(p, new Vector3(p.camStartPos.x + x, 0, p.camStartPos.z - 5));

        var canvas = UI("Canvas");
        canvas.AddComponent<Canvas>();
        turnUI = UI("TurnUI", canvas).AddComponent<TurnUI>();
        turnUI.timerText = UI("Timer", turnUI.gameObject).AddComponent<Text>();
        turnUI.swapScreen = UI("SwapScreen", turnUI.gameObject).AddComponent<Image>();
        turnUI.swapText = UI("SwapText", turnUI.swapScreen.gameObject).AddComponent<Text>();
        panels = players.Select(p =>
        {
            var ui = UI("Resources " + p.name, canvas).AddComponent<ResourcesUI>();
            ui.owner = p;
            ui.bgPanel = UI("Background", ui.gameObject).AddComponent<Image>();
            ui.nameText = UI("Name", ui.gameObject).AddComponent<Text>();
            ui.foodText = UI("Food", ui.gameObject).AddComponent<TextMeshProUGUI>();
            ui.metalText = UI("Metal", ui.gameObject).AddComponent<TextMeshProUGUI>();
            ui.horseText = UI("Horses", ui.gameObject).AddComponent<TextMeshProUGUI>();
            return ui;
        }).ToArray();
        var selection = UI("Selection", canvas).AddComponent<SelectionUI>();
        selection.unitMask = 1 << UnitLayer;
        selection.selectPanel = (RectTransform)UI("SelectBox", selection.gameObject).transform;
        // Buttons follow the buildings array, so buy 0 is the Farm and buy 3 the Barracks.
        buyButtons = buildings.Select(prefab =>
        {
            var button = UI("Buy " + prefab.name, canvas);
            button.AddComponent<Button>();
            var buy = button.AddComponent<BuyButton>();
            buy.buildingPrefab = prefab;
            buy.cost = UI("Cost", button).AddComponent<TextMeshProUGUI>();
            buy.produces = UI("Produces", button).AddComponent<TextMeshProUGUI>();
            return buy;
        }).ToArray();
        give = UI("Give", canvas).AddComponent<GiveUI>();
        give.error = UI("Error", give.gameObject).AddComponent<Text>();
        give.error.text = "Not enough!";
        give.error.gameObject.SetActive(false);
        give.gameObject.SetActive(false);

        UI("Alert Canvas").AddComponent<Canvas>();
        UI("Panels", GameObject.Find("Alert Canvas"));
    }

    Player MakePlayer(string name, Color color, Vector3 camStartPos, int food, int metal, int horses)
    {
        var player = Make(name).AddComponent<Player>();
        (player.color, player.camStartPos, player.food, player.metal, player.horses) = (color, camStartPos, food, metal, horses);
        return player;
    }

    GameObject MakeUnit(Player owner, Vector3 position)
    {
        var go = Make("Unit", null, position);
        go.layer = UnitLayer;
        var box = go.AddComponent<BoxCollider>();
        (box.center, box.size) = (Vector3.up, new Vector3(1, 2, 1));
        go.AddComponent<Animator>();
        var unit = go.AddComponent<Unit>();
        unit.GetComponent<NavMeshAgent>().speed = unit.moveSpeed;
        unit.owner = owner;
        unit.mask = (1 << GroundLayer) | (1 << BuildingLayer);
        Make("Body", go, Vector3.up).AddComponent<MeshRenderer>();
        unit.hat = Make("Hat", go, Vector3.up * 2).AddComponent<MeshRenderer>();
        return go;
    }

    GameObject MakeBuilding(string name, int food, int metal, int horses, int unitsNeeded, float productionTime, int producedResource, Action<Building> wire)
    {
        var go = Make(name);
        (go.tag, go.layer) = ("Building", BuildingLayer);
        go.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
        var building = go.AddComponent<Building>();
        (building.food, building.metal, building.horses, building.unitsNeeded) = (food, metal, horses, unitsNeeded);
        (building.productionTime, building.producedResource) = (productionTime, producedResource);
        building.uiPrefab = panelPrefab;
        building.onProduce = new UnityEvent();
        building.spawnPoint = Make("SpawnPoint", go, new Vector3(0, 0, -2)).transform;
        // One spot per unit needed, one apart along x at z -1: the Barracks gets (0, 0, -1) and
        // (1, 0, -1) relative to the building.
        building.unitSpots = Enumerable.Range(0, unitsNeeded).Select(i => Make("Spot", go, new Vector3(i, 0, -1)).transform).ToArray();
        wire(building);
        Engine.KeepOut(go);
        return go;
    }

    static GameObject Make(string name, GameObject parent = null, Vector3 position = default, params Type[] components)
    {
        var go = new GameObject(name, components);
        // Parenting comes before the position, so position is local to the parent, or world space
        // without one.
        go.transform.SetParent(parent?.transform);
        go.transform.localPosition = position;
        return go;
    }

    static GameObject UI(string name, GameObject parent = null) => Make(name, parent, default, typeof(RectTransform));
}
