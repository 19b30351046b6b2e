/*
 * Gates building placement on a trigger volume. Overlapping colliders are tracked in a set, and
 * TryBuild spawns the prefab only when nothing overlaps and the current player can afford it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Builder : MonoBehaviour
{
    HashSet<Collider> cols = new HashSet<Collider>();

    public int debug;
    private void Update()
    {
        debug = cols.Count;
    }

    public bool TryBuild(GameObject buildingPrefab, Vector3 pos, Quaternion rot)
    {
        var building = buildingPrefab.GetComponent<Building>();
        var player = TurnManager.GetPlayer();
        // Payment happens before spawning; a failed check leaves resources untouched and returns
        // false.
        if (cols.Count == 0 && player.CanAfford(building))
        {
            player.Buy(building);
            Instantiate(buildingPrefab, pos, rot);
            return true;
        }
        else return false;
    }

    private void OnTriggerEnter(Collider other)
    {
        cols.Add(other);
    }

    private void OnTriggerExit(Collider other)
    {
        cols.Remove(other);
    }
}
