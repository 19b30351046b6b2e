// Plays each job through the host's scene and commands, then the rules that the jobs rest on.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives a whole Game through the text commands that its Run method takes: button clicks by name,
/// mouse moves in screen pixels, presses and releases, keys, scrolls and waits in seconds. Helpers
/// turn world points into screen positions through the game's camera, so pointer actions land on
/// world objects. They chain those commands into placing, box dragging and ordering. Facts assert
/// on UI text, positions and player stocks. Turn order matters here: most facts click start before
/// acting, and some end and start again to act as Blue.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit creates a new instance of the class for each fact, so each fact gets its own Game. The
    /// assembly attribute above keeps facts from running side by side.
    /// </summary>
    readonly Game game = new Game();
    Player Red => game.players[0];
    Player Blue => game.players[1];

    /// <summary>
    /// Feeds the command lines to the game one at a time, in the given order.
    /// </summary>
    void Run(params string[] lines) => Array.ForEach(lines, game.Run);

    /// <summary>
    /// Moves the pointer onto a world point by projecting it with the game camera, so later presses
    /// raycast back to that point.
    /// </summary>
    void Aim(Vector3 world)
    {
        var s = game.cam.WorldToScreenPoint(world);
        Run($"mouse {s.x} {s.y}");
    }

    /// <summary>
    /// Chooses a buy button, aims, and left-clicks to put the building down. The right-click then
    /// leaves placing: in the placing fact, a left-click after it builds nothing.
    /// </summary>
    Building Place(int button, Vector3 point)
    {
        Run("click buy " + button);
        Aim(point);
        Run("press 0", "release 0", "press 1", "release 1");
        // If the placement was refused, this returns whichever building is found last, or null
        // when there is none.
        return Object.FindObjectsOfType<Building>().LastOrDefault();
    }

    /// <summary>
    /// Left button goes down at one world point and up at another, which the selection fact uses as
    /// a box select.
    /// </summary>
    void Drag(Vector3 from, Vector3 to)
    {
        Aim(from);
        Run("press 0");
        Aim(to);
        Run("release 0");
    }

    /// <summary>Clicks the unit to select it, then right-clicks the target.</summary>
    void Order(Unit unit, Vector3 target)
    {
        Aim(unit.transform.position + Vector3.up * 2);
        Run("press 0", "release 0");
        Aim(target);
        Run("press 1", "release 1");
    }

    /// <summary>
    /// Index order follows FindObjectsOfType. The facts rely on Red having at least two units and
    /// Blue at least one at the start.
    /// </summary>
    Unit[] Units(Player owner) => Object.FindObjectsOfType<Unit>().Where(u => u.owner == owner).ToArray();
    static bool Walking(Unit unit) => unit.GetComponent<Animator>().GetBool("Walking");

    [Fact]
    public void TurnsHandOverAndWrapRound()
    {
        var ui = game.turnUI;
        Assert.Equal(("Red's turn!", Red.color), (ui.swapText.text, ui.swapScreen.color));
        // While the swap screen is up, two seconds pass and the timer stays at 60. After start,
        // ten seconds take it to 50.
        Run("wait 2");
        Assert.Equal("60", ui.timerText.text);
        Run("click start", "wait 10");
        Assert.Equal((false, "50"), (ui.swapScreen.gameObject.activeSelf, ui.timerText.text));
        Run("click end");
        Assert.Equal(("Blue's turn!", Blue.color), (ui.swapText.text, ui.swapScreen.color));
        // Blue lets its full 60 seconds run out, and the turn wraps back to Red behind the swap
        // screen.
        Run("click start", "wait 60");
        Assert.Equal("Red's turn!", ui.swapText.text);
        Assert.True(ui.swapScreen.gameObject.activeSelf);
    }

    [Fact]
    public void CameraPansZoomsWithinBoundsAndJumpsToTheNextPlayer()
    {
        Run("click start", "key w 1");
        Assert.Equal(20, game.cam.transform.position.z, 1);
        Run("scroll 0.3");
        Assert.Equal(39, game.cam.transform.position.y, 1);
        // x 0 is the screen's left edge. Zooming hard in and waiting ten seconds drives the camera
        // against its bounds, height 20 and x -60.
        Run("mouse 0 540", "scroll 100", "wait 10");
        Assert.Equal((-60, 20), (game.cam.transform.position.x, game.cam.transform.position.y));
        Run("click end");
        Assert.Equal(Blue.camStartPos, game.cam.transform.position);
    }

    [Fact]
    public void ResourcePanelsShowStocksAndCurrentPlayerFirst()
    {
        var (red, blue) = (game.panels[0], game.panels[1]);
        // Red starts with 40 food, 30 metal and 10 horses, and Blue's horses show as ∞, an
        // infinite stock.
        Assert.Equal(("Red", "40", "30", "10"), (red.nameText.text, red.foodText.text, red.metalText.text, red.horseText.text));
        Assert.Equal("∞", blue.horseText.text);
        Assert.Equal((0, 600), (X(red), X(blue)));
        Red.AddResource(0, 5);
        Assert.Equal("45", red.foodText.text);
        // The current player's panel sits at x 0, so after the handover to Blue the two panels
        // swap places.
        Run("click start", "click end");
        Assert.Equal((600, 0), (X(red), X(blue)));
    }

    static float X(ResourcesUI panel) => panel.GetComponent<RectTransform>().anchoredPosition.x;

    [Fact]
    public void BuyButtonsShowCostsAndWhatThePlayerMayBuy()
    {
        bool[] Interactable() => game.buyButtons.Select(b => b.GetComponent<Button>().interactable).ToArray();
        Assert.Equal(("0<sprite=0> 10<sprite=2> 0<sprite=1>", "3<sprite=0>/min"), (game.buyButtons[0].cost.text, game.buyButtons[0].produces.text));
        // Taking one unit of resource 2 from Red turns off only the last button. On Blue's turn,
        // the buttons are checked against Blue's stocks instead.
        Red.RemoveResource(2, 1);
        Assert.Equal(new[] { true, true, true, false }, Interactable());
        Run("click start", "click end", "click start");
        Assert.Equal(new[] { true, true, false, true }, Interactable());
    }

    [Fact]
    public void PlacingSnapsChargesRefusesOverlapsAndStops()
    {
        Run("click start");
        // The point 5.3, 4.8 snaps to 5, 5, and the farm's 10 metal cost takes Red from 30 to 20.
        var farm = Place(0, new Vector3(5.3f, 0, 4.8f));
        Assert.Equal((new Vector3(5, 0, 5), 20), (farm.transform.position, Red.metal));
        Run("click buy 0");
        // Placing on the occupied cell is refused and charges nothing. The right-click then ends
        // placing, so the later left-click at 8, 8 builds nothing.
        Aim(new Vector3(5, 0, 5));
        Run("press 0", "release 0", "press 1", "release 1");
        Aim(new Vector3(8, 0, 8));
        Run("press 0", "release 0");
        Assert.Single(Object.FindObjectsOfType<Building>());
        Assert.Equal(20, Red.metal);
    }

    [Fact]
    public void StaffedBuildingFillsItsBarAndPaysItsOwner()
    {
        Run("click start");
        var farm = Place(0, new Vector3(5, 0, 5));
        var panel = Object.FindObjectsOfType<ProductionPanel>().Single();
        Assert.Equal((Red, "3", new Color(0.8f, 0.1f, 0.1f, 0.5f)), (farm.owner, panel.num.text, panel.background.color));
        Run("wait 10");
        // With nobody staffing the farm, the bar does not move.
        Assert.Equal(0, panel.progress.sizeDelta.x);
        Order(Units(Red)[0], farm.transform.position);
        Run("wait 10");
        // Three per minute is one every 20 seconds, so ten seconds in the bar is about half full.
        // The range allows for the walk to the farm.
        Assert.InRange(panel.progress.sizeDelta.x, 140, 160);
        Run("wait 10");
        // Twenty seconds of staffing pays one food, taking Red from 40 to 41.
        Assert.Equal(41, Red.food);
    }

    [Fact]
    public void BoxAndClickSelectTheCurrentPlayersUnits()
    {
        Run("click start");
        var units = Units(Red);
        // This box covers Red's starting units. A box over empty ground then clears the selection,
        // and a click selects just the unit under the pointer.
        Drag(new Vector3(-5, 0, -7), new Vector3(5, 0, -3));
        Assert.True(units.All(u => u.Selected));
        Drag(new Vector3(-20, 0, 10), new Vector3(-10, 0, 15));
        Assert.DoesNotContain(units, u => u.Selected);
        Aim(units[1].transform.position + Vector3.up * 2);
        Run("press 0", "release 0");
        Assert.Equal(new[] { false, true }, units.Select(u => u.Selected));
        Run("click end");
        Drag(new Vector3(35, 0, 30), new Vector3(45, 0, 40));
        Assert.DoesNotContain(Object.FindObjectsOfType<Unit>(), u => u.Selected);
    }

    [Fact]
    public void OrderedUnitsWalkStaffTheirOwnersBuildingsAndFreeTheirSlots()
    {
        Run("click start", "click end", "click start");
        var blueFarm = Place(0, new Vector3(20, 0, 20));
        Run("click end", "click start");
        var unit = Units(Red)[0];
        // An order onto another player's building is not an assignment: the farm stays empty and
        // the unit unassigned.
        Order(unit, blueFarm.transform.position);
        Assert.Equal((0, null), (blueFarm.curUnits, unit.assignedTo));
        Assert.Equal((Red.color, new Color(1, 0, 0, 0.5f)), (unit.hat.material.color, unit.GetComponentInChildren<MeshRenderer>().material.color));
        var farm = Place(0, new Vector3(5, 0, 5));
        Order(unit, farm.transform.position);
        Assert.True(Walking(unit));
        // Four seconds are enough for the walk. On arrival the unit stands on the farm's first
        // spot and stops walking.
        Run("wait 4");
        Assert.Equal((farm, farm.unitSpots[0].position, false), (unit.assignedTo, unit.transform.position, Walking(unit)));
        // Ordering the unit away frees its slot on the farm.
        Order(unit, new Vector3(0, 0, 0));
        Assert.Equal((0, null), (farm.curUnits, unit.assignedTo));
    }

    [Fact]
    public void GivingMovesTheAmountAndShowsTheErrorForTooMuch()
    {
        // 50 is more than Red's 40 food, so the error shows.
        Run("click start", "click give", "click player 1", "click amount 50", "click resource 0");
        Assert.True(game.give.error.gameObject.activeSelf);
        // Text that does not parse leaves the amount at 50.
        Run("click amount abc");
        Assert.Equal(50, game.give.amount);
        // Five food moves from Red to Blue, 40 to 35 and 30 to 35, and the panel closes.
        Run("click amount 5", "click ok");
        Assert.Equal((35, 35, false), (Red.food, Blue.food, game.give.gameObject.activeSelf));
    }

    [Fact]
    public void SubArrayCopiesASliceAndThrowsPastTheEnd()
    {
        // The arguments are a start index and a length. A length that runs past the end throws
        // ArgumentException.
        Assert.Equal(new[] { 2, 3 }, new[] { 1, 2, 3, 4 }.SubArray(1, 2));
        Assert.Throws<ArgumentException>(() => new[] { 1 }.SubArray(0, 2));
    }

    [Fact]
    public void CanAffordChecksEveryStockButAnInfiniteOne()
    {
        // Red's stocks are exactly enough for 10, 40 and 30. An 11 in the second place fails, so
        // that place is weighed against Red's 10 horses. A first argument of 1 fails on its own.
        Assert.True(Red.CanAfford(0, 10, 40, 30));
        Assert.False(Red.CanAfford(1, 0, 0, 0));
        Assert.False(Red.CanAfford(0, 11, 0, 0));
        // Blue's infinite horses pass any amount, but 31 in the third place is more than Blue's 30
        // food.
        Assert.True(Blue.CanAfford(0, 1000, 0, 0));
        Assert.False(Blue.CanAfford(0, 0, 31, 0));
    }

    [Fact]
    public void AssignmentRefusesOtherOwnersAndFullBuildingsAndKeepsSlotsPacked()
    {
        Run("click start");
        var farm = Place(0, new Vector3(5, 0, 5));
        var barracks = Place(3, new Vector3(-5, 0, 5));
        var (a, b) = (Units(Red)[0], Units(Red)[1]);
        // A farm takes one unit, and only from its owner. The barracks takes at least two.
        Assert.False(farm.TryAssignUnit(Units(Blue)[0]));
        Assert.True(farm.TryAssignUnit(a));
        Assert.False(farm.TryAssignUnit(b));
        farm.UnassignUnit(a);
        Assert.True(barracks.TryAssignUnit(a) && barracks.TryAssignUnit(b));
        // Unassigning the first unit shifts the second down to slot 0, so slots stay packed from
        // the front.
        barracks.UnassignUnit(a);
        Assert.Equal((1, b, null), (barracks.curUnits, barracks.assignedUnits[0], barracks.assignedUnits[1]));
    }

    [Fact]
    public void GiftWithNoPlayerChosenGoesToPlayerZeroAndCancelCloses()
    {
        // On Blue's turn, giving with no player chosen sends 5 food to player 0, Red: Red goes
        // from 40 to 45 and Blue from 30 to 25.
        Run("click start", "click end", "click start", "click give", "click amount 5", "click ok");
        Assert.Equal((45, 25), (Red.food, Blue.food));
        Run("click give", "click cancel");
        Assert.False(game.give.gameObject.activeSelf);
    }

    [Fact]
    public void BarracksSpawnsAWorkingUnitForItsOwner()
    {
        Run("click start");
        var barracks = Place(3, new Vector3(5, 0, 5));
        Drag(new Vector3(-5, 0, -7), new Vector3(5, 0, -3));
        Aim(barracks.transform.position);
        // With Red's units selected, a right-click on the barracks orders them onto it. Forty
        // seconds later a third Red unit stands at the spawn point.
        Run("press 1", "release 1", "wait 40");
        var spawned = Units(Red).Last();
        Assert.Equal((3, barracks.spawnPoint.position, Red.color), (Units(Red).Length, spawned.transform.position, spawned.hat.material.color));
        // The spawned unit takes orders and walks like the starting ones.
        Order(spawned, new Vector3(0, 0, 0));
        Assert.True(Walking(spawned));
    }
}
