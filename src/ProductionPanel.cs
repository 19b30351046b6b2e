/*
 * Shows a building's production status as a screen-space panel tinted with the owner's color.
 * Setup binds the panel and shows the rate per minute. Update keeps it above the building and
 * draws progress only while the building's unit needs are met.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProductionPanel : MonoBehaviour
{
    public Building reference;
    public TextMeshProUGUI num;
    public RectTransform progress;
    public Image background;
    public GameObject needsMetUI;
    public GameObject needsNotMetUI;
    RectTransform rt;

    Canvas canvas;
    public void Setup(Building building)
    {
        rt = GetComponent<RectTransform>();
        canvas = transform.root.GetComponent<Canvas>();
        reference = building;
        progress.sizeDelta = new Vector2(0, progress.sizeDelta.y);

        var color = building.owner.color;
        color.a = 0.5f;
        background.color = color;
        color.a = 0.75f;
        progress.GetComponent<Image>().color = color;

        // Rate per minute; a productionTime of 20 shows 3.
        num.text = Mathf.RoundToInt(60f / reference.productionTime).ToString();
    }

    private void Update()
    {
        var pos = Camera.main.WorldToScreenPoint(reference.transform.position);
        // Screen pixels are divided by the canvas scale to get canvas units, then raised 100
        // units.
        rt.anchoredPosition = (pos / canvas.scaleFactor) + (Vector3.up * 100);

        if (reference.NeedsMet)
        {
            needsMetUI.SetActive(true);
            needsNotMetUI.SetActive(false);

            float prog = reference.prodTimer / reference.productionTime;
            // The full bar is 300 units wide; prodTimer 15 of 60 gives 75.
            progress.sizeDelta = new Vector2(prog * 300f, progress.sizeDelta.y);
        }
        else
        {
            needsMetUI.SetActive(false);
            needsNotMetUI.SetActive(true);

            progress.sizeDelta = new Vector2(0, progress.sizeDelta.y);
        }
    }
}
