/*
 * Backs a dialog that transfers a resource from the current player to a chosen player. Each
 * selection re-checks the amount and toggles the error text, and Ok performs the transfer and
 * hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiveUI : MonoBehaviour
{
    public Text error;
    public int amount;
    public Player to, from;
    public int resource;

    public void SelectPlayer(int i)
    {
        to = TurnManager.instance.players[i];
        error.gameObject.SetActive(!HasEnough());
    }
    public void SetAmount(string a)
    {
        // A non-numeric string makes int.Parse throw.
        amount = int.Parse(a);
        error.gameObject.SetActive(!HasEnough());
    }
    public void SelectResource(int r)
    {
        resource = r;
        error.gameObject.SetActive(!HasEnough());
    }

    bool HasEnough()
    {
        from = TurnManager.GetPlayer();
        return amount >= 0 && from.GetResource(resource) >= amount;
    }

    public void Ok()
    {
        if (HasEnough())
        {
            error.gameObject.SetActive(false);
            // With no player chosen, the transfer goes to the first player in the turn order.
            if(to == null) SelectPlayer(0);
            to.AddResource(resource, amount);
            from.RemoveResource(resource, amount);
            Cancel();
        }
        else error.gameObject.SetActive(true);
    }
    public void Cancel() => gameObject.SetActive(false);
}
