/*
 * Wires a shop button to a building prefab. It shows the prefab's cost and output rate, re-checks
 * on every resource change whether the current player can buy it, and starts grid placement on
 * click.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuyButton : MonoBehaviour
{
    public TextMeshProUGUI cost, produces;

    public GameObject buildingPrefab;

    Button button;

    private void Awake()
    {
        button = GetComponent<Button>();
        var building = buildingPrefab.GetComponent<Building>();

        Player.OnResourcesChanged.AddListener(() =>
        {
            var player = TurnManager.GetPlayer();
            bool inf = player.HasInfinite(building.producedResource);
            bool affordable = player.CanAfford(building);
            // Disabled when unaffordable, or when the player already has infinite stock of what
            // the building makes.
            button.interactable = affordable && !inf;
            cost.color = affordable ? Color.white : new Color(1, 1, 1, 0.5f);
        });

        cost.text = $"{building.food}<sprite=0> {building.metal}<sprite=2> {building.horses}<sprite=1>";
        produces.text = $"{Mathf.RoundToInt(60f / building.productionTime)}<sprite={building.producedResource}>/min";
    }

    public void Build()
    {
        FindObjectOfType<Grid>().Build(buildingPrefab);
    }
}
