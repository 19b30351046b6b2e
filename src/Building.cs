/*
 * Runs a building that produces only while a fixed number of units are assigned to it. Start sizes
 * the unit slots, takes the current turn's player as owner and spawns a production panel.
 * TryAssignUnit and UnassignUnit keep the filled slots packed at the front. Update holds nearby
 * units on their spots and fires onProduce whenever the timer reaches productionTime with every
 * slot filled. The Add methods and Spawn serve as targets for that event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class Building : Owned
{
    public int unitsNeeded = 1;
    [Header("Cost")] public int gold;
    public int horses;
    public int food;
    public int metal;

    [Header("Units")] public int curUnits;
    public Unit[] assignedUnits;
    public Transform[] unitSpots;

    [Header("Production")] public GameObject uiPrefab;
    public Transform spawnPoint;
    public float prodTimer;
    public float productionTime = 60;
    public UnityEvent onProduce;
    public int producedResource;

    /// <summary>
    /// True only when every slot is filled; ProductionPanel reads it to choose its display.
    /// </summary>
    public bool NeedsMet => curUnits == unitsNeeded;

    private void Start()
    {
        assignedUnits = new Unit[unitsNeeded];
        if (unitSpots.Length != unitsNeeded)
            Debug.LogWarning("NOT ENOUGH OR TOO MANY SPOTS ON: " + name);

        owner = TurnManager.GetPlayer();

        var parent = GameObject.Find("Alert Canvas").transform.GetChild(0);
        Instantiate(uiPrefab, parent).GetComponent<ProductionPanel>().Setup(this);
    }

    private void Update()
    {
        for (int i = 0; i < curUnits; i++)
        {
            var unit = assignedUnits[i];
            if (Vector3.Distance(unit.transform.position, transform.position) < 2f) // adding nice little offset
                unit.transform.position = unitSpots[i].position;
        }

        if (curUnits == unitsNeeded)
        {
            // Uses scaled delta time, so the timer stops while turns are paused; with
            // productionTime 60, onProduce fires once per 60 seconds of play.
            prodTimer += Time.deltaTime;
            if (prodTimer >= productionTime)
            {
                onProduce?.Invoke();
                prodTimer = 0;
            }
        }
    }

    public bool TryAssignUnit(Unit unit)
    {
        if (unit.owner != owner) return false;

        if (curUnits < unitsNeeded)
        {
            assignedUnits[curUnits] = unit;
            unit.assignedTo = this;
            curUnits++;
            return true;
        }
        else return false;
    }

    public void UnassignUnit(Unit unit)
    {
        // Swap-remove: the last filled slot moves into the vacated one so slots 0..curUnits-1 stay
        // filled for Update; removing A from [A,B,C] gives [C,B,null].
        int index = System.Array.IndexOf(assignedUnits, unit);
        curUnits--;
        if (index >= 0) assignedUnits[index] = assignedUnits[curUnits];
        assignedUnits[curUnits] = null;
        unit.assignedTo = null;
    }

    public void Spawn(GameObject obj)
    {
        var unit = Instantiate(obj, spawnPoint.position, Quaternion.identity).GetComponent<Unit>();
        if (unit != null) unit.Setup(owner);
    }

    public void AddHorses(int adj)
    {
        owner.AddResource(2, adj);
    }

    public void AddMetal(int adj)
    {
        owner.AddResource(1, adj);
    }

    public void AddFood(int adj)
    {
        owner.AddResource(0, adj);
    }
}
