using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slot positions for a formation, listed in the same order as FormationPage.groundTeamMembers.
/// </summary>
public class FormationPos : MonoBehaviour
{
    public List<Transform> posiotions;
}
