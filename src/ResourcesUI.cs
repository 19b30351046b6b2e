/*
 * Shows one player's resource counts and slides the panel by turn. The current player's panel sits
 * at the center, the next player's 600 units to the right and any other 600 to the left. The
 * background panel is lowered 200 units during play and raised back on the swap screen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResourcesUI : Owned
{
    public TextMeshProUGUI foodText, metalText, horseText;
    public Text nameText;

    public Image bgPanel;

    RectTransform rt;

    Vector2 startBGPos;

    private void Awake()
    {
        rt = GetComponent<RectTransform>();
        startBGPos = bgPanel.rectTransform.anchoredPosition;
        // owner must already be assigned here, because Awake reads its name and color.
        nameText.text = owner.name;
        bgPanel.color = owner.color;

        TurnManager.instance.OnTurnStart.AddListener((int t) =>
        {
            if (owner == TurnManager.GetPlayer())
            {
                rt.anchoredPosition = Vector2.zero;
                bgPanel.rectTransform.anchoredPosition = startBGPos;
            }
            else if (owner == TurnManager.GetNextPlayer())
            {
                rt.anchoredPosition = new Vector2(600, 0);
                // Moving the background last among its siblings draws it above them.
                bgPanel.rectTransform.SetAsLastSibling();
                bgPanel.rectTransform.anchoredPosition = startBGPos + Vector2.down * 200;
            }
            else
            {
                rt.anchoredPosition = new Vector2(-600, 0);
                bgPanel.rectTransform.SetAsLastSibling();
                bgPanel.rectTransform.anchoredPosition = startBGPos + Vector2.down * 200;
            }
        });

        TurnManager.instance.OnTurnEnd.AddListener((int t) =>
        {
            // EndTurn has already advanced the current player, so this layout is for the incoming
            // player.
            if (owner == TurnManager.GetPlayer())
            {
                rt.anchoredPosition = Vector2.zero;
            }
            else if (owner == TurnManager.GetNextPlayer())
            {
                rt.anchoredPosition = new Vector2(600, 0);
            }
            else
            {
                rt.anchoredPosition = new Vector2(-600, 0);
            }
            var pos = bgPanel.rectTransform.anchoredPosition;
            bgPanel.rectTransform.SetAsFirstSibling();
            bgPanel.rectTransform.anchoredPosition = new Vector2(pos.x, startBGPos.y);
        });

        // Update doubles as the change handler so counts refresh immediately; infinite stock shows
        // as ∞.
        Player.OnResourcesChanged.AddListener(() => Update());
    }

    private void Update()
    {
        foodText.text = owner.infFood ? "∞" : owner.food.ToString();
        metalText.text = owner.infMetal ? "∞" : owner.metal.ToString();
        horseText.text = owner.infHorses ? "∞" : owner.horses.ToString();
    }
}
