using UnityEngine;

/// <summary>
/// The turret's behaviour; TurretDestroyer requires it.
/// </summary>
public class TurretController : MonoBehaviour
{
}
