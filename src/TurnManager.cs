/*
 * Singleton that cycles players in array order. EndTurn pauses time, advances to the next player
 * and raises OnTurnEnd. StartTurn unpauses and raises OnTurnStart, and Update ends the turn after
 * turnTime seconds.
 */
using UnityEngine;
using UnityEngine.Events;

public class TurnManager : MonoBehaviour
{
    public static TurnManager instance;
    public Player[] players;

    public UnityEvent<int> OnTurnStart;
    public UnityEvent<int> OnTurnEnd;

    Player curPlayer;
    int curTurn;

    public float timer;

    public float turnTime = 60f;

    public static Player GetPlayer() => instance.curPlayer;
    public static Player GetNextPlayer() => instance.players[(instance.curTurn + 1) % instance.players.Length];

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else Destroy(gameObject);
    }

    void Start()
    {
        // Starting at -1 makes the first EndTurn land on player 0, opening with that player's swap
        // screen.
        curTurn = -1;
        curPlayer = players[0];
        EndTurn();
    }

    private void Update()
    {
        // Uses scaled time, so the clock stops while the game is paused between turns.
        timer += Time.deltaTime;
        if (timer >= turnTime)
        {
            timer = 0;
            EndTurn();
        }
    }

    public void StartTurn()
    {
        timer = 0;
        Time.timeScale = 1;
        OnTurnStart?.Invoke(curTurn);
    }

    public void EndTurn()
    {
        Time.timeScale = 0;
        curTurn = (curTurn + 1) % players.Length;
        curPlayer = players[curTurn];
        OnTurnEnd?.Invoke(curTurn);
    }
}
