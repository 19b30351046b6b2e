/*
 * Controls a player's unit. Setup registers it in the shared units list and colors its hat once an
 * owner is known. Update tints it while selected and drives the walk animation. On right click it
 * sends the unit along a navmesh path, reassigning it to a building when the click lands on one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(LineRenderer))]
public class Unit : Owned
{
    // static
    public static List<Unit> units = new List<Unit>();

    public LayerMask mask;

    [Header("Jaaj")] public float moveSpeed = 5;

    [Header("Assigned")] public Building assignedTo;

    public MeshRenderer hat;

    // private
    NavMeshPath path;
    NavMeshAgent ai;
    MeshRenderer mr;
    LineRenderer lr;
    List<Vector3> realPath = new List<Vector3>();
    Animator anim;

    bool isSetup;
    public bool Selected { get; set; }

    private void Awake()
    {
        Setup(owner);
    }

    public void Setup(Player owner)
    {
        // Units placed without an owner wait until Building.Spawn calls Setup; Update does nothing
        // until then.
        if (owner == null) return;

        isSetup = true;
        this.owner = owner;
        anim = GetComponent<Animator>();
        ai = GetComponent<NavMeshAgent>();
        lr = GetComponent<LineRenderer>();
        mr = GetComponentInChildren<MeshRenderer>();

        path = new NavMeshPath();
        units.Add(this);
        hat.material.color = owner.color;

        TurnManager.instance.OnTurnEnd.AddListener((int t) =>
        {
            Selected = false;
        });
    }

    private void Update()
    {
        if (!isSetup) return;

        var c = Color.red;
        mr.material.color = Selected ? new Color(c.r, c.g, c.b, 0.5f) : Color.clear;

        anim.SetBool("Walking", ai.velocity.magnitude > 0.5f);

        // The time-scale check blocks orders while the game is paused between turns.
        if (Selected && Input.GetMouseButtonDown(1) && Time.timeScale > 0.5f)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000, mask))
            {
                var point = hit.point;
                ai.CalculatePath(point, path);

                if (assignedTo != null)
                {
                    // Any new order frees the unit's current building slot first.
                    assignedTo.UnassignUnit(this);
                }

                if (hit.transform.CompareTag("Building"))
                {
                    var building = hit.transform.GetComponent<Building>();
                    building.TryAssignUnit(this);

                    // The path is redirected to the building's first spot even if assignment
                    // failed; Building.Update later snaps units that come within 2 units onto
                    // their own spots.
                    ai.CalculatePath(building.unitSpots[0].position, path);
                }

                DrawPath();
                Move();
            }
        }
    }

    void LimitPath()
    {

    }
    void DrawPath()
    {
        lr.positionCount = path.corners.Length;
        lr.SetPositions(path.corners);
    }

    void Move()
    {
        ai.SetPath(path);

        lr.positionCount = 0;
    }
}
