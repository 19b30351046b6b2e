/*
 * Base component holding the owning player for units, buildings and panels.
 */
using UnityEngine;

public class Owned : MonoBehaviour
{
    [Header("Owner")] public Player owner;
}
