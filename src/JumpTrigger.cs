/*
 * Broadcasts OnJump whenever a Player-tagged collider enters this trigger.
 */
using UnityEngine;

public class JumpTrigger : MonoBehaviour
{
    void Start()
    {
        
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.tag == "Player")
        {
            Messenger.Invoke("OnJump");
        }
    }
}
