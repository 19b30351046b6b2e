/*
 * Shows the remaining turn time, and between turns a swap screen in the incoming player's color,
 * hidden again when the turn starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurnUI : MonoBehaviour
{
    public Text timerText;
    public Image swapScreen;
    public Text swapText;

    private void Awake()
    {
        TurnManager.instance.OnTurnStart.AddListener(turn =>
        {
            TurnStart(turn);
        });

        TurnManager.instance.OnTurnEnd.AddListener(turn =>
        {
            TurnEnd();
        });
    }

    private void Update()
    {
        if (timerText != null)
            timerText.text = (TurnManager.instance.turnTime - TurnManager.instance.timer).ToString("F0");
    }

    void TurnStart(int turn)
    {
        swapScreen.gameObject.SetActive(false);
    }

    void TurnEnd()
    {
        swapScreen.gameObject.SetActive(true);
        // GetPlayer already returns the incoming player, since EndTurn advances it before raising
        // OnTurnEnd.
        var nextPlayer = TurnManager.GetPlayer();
        swapText.text = nextPlayer.name + "'s turn!";
        swapText.color = Color.white;
        swapScreen.color = nextPlayer.color;
    }
}
