/*
 * Drives building placement mode. Build stores the prefab to place. Update snaps the Builder
 * volume to the cursor's spot on the placement layer and tries a build on left click. The mode
 * ends on right click or at the end of a turn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Grid : MonoBehaviour
{
    public Builder builder;
    bool isBuilding;

    GameObject building;
    public LayerMask placeMask;

    EventSystem es;

    public void Build(GameObject building)
    {
        this.building = building;
        isBuilding = true;
    }

    public void StopBuilding()
    {
        isBuilding = false;
        builder.transform.position = Vector3.one * 1000;
    }

    private void Start()
    {
        es = FindObjectOfType<EventSystem>();
        StopBuilding();
        TurnManager.instance.OnTurnEnd.AddListener((int _) => StopBuilding());
    }

    private void Update()
    {
        bool uiClick = es.IsPointerOverGameObject();
        if (!isBuilding || uiClick) return;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000, placeMask))
        {
            // Lifts the hit half a unit and rounds to whole units; a hit at (2.4, 0.7, 3.6) gives
            // (2, 1, 4).
            var pointRounded = Vector3Int.RoundToInt(hit.point + Vector3.up / 2);
            builder.transform.position = pointRounded;

            if (Input.GetMouseButtonDown(0))
            {
                builder.TryBuild(building, pointRounded, Quaternion.identity);
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            StopBuilding();
        }
    }
}
