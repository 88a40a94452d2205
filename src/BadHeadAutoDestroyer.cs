/*
 * Sets up a BadHead enemy when it spawns. A coin flip decides whether it reacts to the player, and
 * a ray to the right picks a random patrol length for BadHeadController.point.x. The enemy is
 * removed instead if the space is too short or the player is already in the path.
 */
using UnityEngine;

[RequireComponent(typeof(BadHeadController))]
public class BadHeadAutoDestroyer : MonoBehaviour {

    public LayerMask groundMask;
    public LayerMask mask;

    // Use this for initialization
    void Awake () {
        if(Random.Range(0f, 1f) > 0.5f)
        {
            GetComponent<BadHeadController>().info.detection = true;
        }else
        {
            GetComponent<BadHeadController>().info.detection = false;
        }

	}
	
    void Start()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position + new Vector3(1, 0, 0), Vector2.right, Mathf.Infinity, groundMask);
        float distance = hit.distance;

        // A ray that hits nothing has distance 0, so that case also deactivates the enemy.
        if(distance < 4f)
        {
            gameObject.SetActive(false);
            return;
        }
            

        float randDistance = GetComponent<BadHeadController>().point.x = Random.Range(4f, distance - 1);

        RaycastHit2D hit2 = Physics2D.Raycast(transform.position, Vector2.right, randDistance, mask);
        if(hit2 && hit2.transform.tag == "Player")
        {
            gameObject.SetActive(false);
        }else
        {
            enabled = false;
        }
    }

}
