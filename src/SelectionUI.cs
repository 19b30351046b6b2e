/*
 * Implements box and click selection of the current player's units while a turn is active.
 * Pressing the mouse starts a rectangle, and holding it resizes the rectangle and marks units
 * whose screen position lies inside. Releasing hides it and, if the box caught nothing, selects
 * the unit under the cursor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class SelectionUI : MonoBehaviour
{
    public RectTransform selectPanel;
    public LayerMask unitMask;

    Canvas canvas;
    bool selectionEmpty = true;

    Vector2 startPos;

    bool on;

    private void Awake()
    {
        TurnManager.instance.OnTurnStart.AddListener((int _) => on = true);
        TurnManager.instance.OnTurnEnd.AddListener((int _) => on = false);
        // Parking the panel at 10000 hides it off screen.
        TurnManager.instance.OnTurnEnd.AddListener((int _) => selectPanel.anchoredPosition = Vector2.one * 10000);

        canvas = transform.root.GetComponent<Canvas>();
        selectPanel.anchoredPosition = Vector2.one * 10000;
    }

    private void Update()
    {
        if (!on) return;

        // Mouse position in canvas units, matching the panel's anchoredPosition.
        Vector2 mPos = Input.mousePosition / canvas.scaleFactor;

        if (Input.GetMouseButtonDown(0))
        {
            startPos = mPos;
            selectPanel.anchoredPosition = mPos;
        }

        if (Input.GetMouseButton(0))
        {
            selectionEmpty = true;
            float width = mPos.x - startPos.x;
            float height = mPos.y - startPos.y;
            // Lower-left corner and positive size; dragging from (100, 200) to (60, 250) gives
            // corner (60, 200) and size (40, 50).
            float cornerX = startPos.x + (width < 0 ? width : 0);
            float cornerY = startPos.y + (height < 0 ? height : 0);
            selectPanel.sizeDelta = new Vector2(Mathf.Abs(width), Mathf.Abs(height));
            selectPanel.anchoredPosition = new Vector2(cornerX, cornerY);

            // Every held frame re-decides each unit, so units leaving the box are deselected.
            foreach (var u in Unit.units.Where(u => u.owner == TurnManager.GetPlayer()))
            {
                var pos = Camera.main.WorldToScreenPoint(u.transform.position);
                bool selected = RectTransformUtility.RectangleContainsScreenPoint(selectPanel, pos);
                if (selected) selectionEmpty = false;
                u.Selected = selected;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            selectPanel.anchoredPosition = Vector2.one * 10000;
            // A plain click leaves the box empty, so it falls back to a raycast pick.
            if (selectionEmpty && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, 1000, unitMask))
            {
                var unit = hit.transform.GetComponent<Unit>();
                if (unit != null && unit.owner == TurnManager.GetPlayer())
                    unit.Selected = true;
            }
        }
    }
}
