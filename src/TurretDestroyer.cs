/*
 * At start, casts a ray from the turret toward the Player-tagged object against the masked layers.
 * If the first hit is the player, the turret object is deactivated; otherwise only this component
 * is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(TurretController))]
public class TurretDestroyer: MonoBehaviour
{
    public LayerMask mask;

    void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        RaycastHit2D hit = Physics2D.Raycast(transform.position, player.transform.position - transform.position, Vector2.Distance(player.transform.position, transform.position), mask);
        if (hit.transform.tag == "Player")
        {
            gameObject.SetActive(false);
        }
        else
        {
            enabled = false;
        }
    }
}
