// Stand-in for the Quick Outline asset's Outline: there is no renderer here, so the outline is only
// a behaviour that the game switches on and off (its enabled flag).
using UnityEngine;

public class Outline : MonoBehaviour
{
}
