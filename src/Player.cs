/*
 * Holds one player's color, camera start position and resource counts. Every change goes through
 * methods that raise the static OnResourcesChanged event, which all players and resource displays
 * share.
 */
using UnityEngine;
using UnityEngine.Events;

public class Player : MonoBehaviour
{
    public static UnityEvent OnResourcesChanged = new UnityEvent();

    public Color color;

    public Vector3 camStartPos;

    public int gold;
    public int horses;
    public int food;
    public int metal;

    public bool infMetal;
    public bool infFood;
    public bool infHorses;

    private void Start()
    {
        TurnManager.instance.OnTurnStart.AddListener((int t) => OnResourcesChanged?.Invoke());
        // Each player adds its own listener, so any player's change refills every player's
        // infinite resources to 100000.
        OnResourcesChanged.AddListener(() =>
        {
            if (infMetal)
                metal = 100000;
            if (infFood)
                food = 100000;
            if (infHorses)
                horses = 100000;
        });
        OnResourcesChanged?.Invoke();
    }

    public bool HasInfinite(int r) => r == 0 && infFood || r == 1 && infHorses || r == 2 && infMetal;

    public bool CanAfford(Building b) => CanAfford(b.gold, b.horses, b.food, b.metal);

    public void Buy(Building b) => Buy(b.gold, b.horses, b.food, b.metal);

    public bool CanAfford(int g, int h, int f, int m)
    {
        // Infinite flags waive the metal, horses and food costs but never gold.
        if (gold >= g && (metal >= m || infMetal) && (horses >= h || infHorses) && (food >= f || infFood))
            return true;
        else return false;
    }
    /// <summary>
    /// Subtracts without checking; callers such as Builder check CanAfford first.
    /// </summary>
    public void Buy(int g, int h, int f, int m)
    {
        gold -= g;
        metal -= m;
        horses -= h;
        food -= f;

        OnResourcesChanged?.Invoke();
    }

    public void AddResource(int r, int a)
    {
        // Indices are 0 food, 1 metal and 2 horses; any other index changes nothing but still
        // raises the event.
        switch (r)
        {
            case 0: food += a; break;
            case 1: metal += a; break;
            case 2: horses += a; break;
        }

        OnResourcesChanged?.Invoke();
    }

    public void RemoveResource(int r, int a)
    {
        switch (r)
        {
            case 0: food -= a; break;
            case 1: metal -= a; break;
            case 2: horses -= a; break;
        }

        OnResourcesChanged?.Invoke();
    }

    public int GetResource(int r)
    {
        switch (r)
        {
            case 0: return food;
            case 1: return metal;
            case 2: return horses;
        }

        // Unknown indices report -1000, so GiveUI's HasEnough fails for them with any non-negative
        // amount.
        return -1000;
    }
}
