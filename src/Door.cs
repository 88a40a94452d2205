/*
 * Opens on an OnKeyUsed message and closes again on OnPlayerRespawned, playing the matching Spine
 * animation. While it is open, a Player entering its trigger broadcasts OnGameEnded.
 */
using UnityEngine;

public class Door : MonoBehaviour {

    public bool opened;
    private string animState;

    void Start()
    {
        Messenger.RegisterAll(this);
    }

    void OnTriggerEnter2D(Collider2D coll)
    {
        if(coll.gameObject.tag == "Player" && opened)
        {
            Messenger.Invoke("OnGameEnded");
            Debug.Log("Game end!");
        }
    }

    void SetAnimation(string animationName, bool loop)
    {
        // Skipping a repeat keeps a second Open or Close call from restarting the animation.
        if (animState == animationName)
        {
            return;
        }

        Spine.Unity.SkeletonAnimation anim = GetComponent<Spine.Unity.SkeletonAnimation>();
        anim.state.SetAnimation(0, animationName, loop);
        animState = animationName;
    }

    [Messenger.Handler("OnPlayerRespawned", false)]
    void OnPlayerRespawn()
    {
        // Close plays only if the door was open.
        if (opened)
        {
            SetAnimation("Close", false);
        }
        opened = false;
    }

    [Messenger.Handler("OnKeyUsed", false)]
    void OnKeyUsed()
    {
        if (opened)
            return;

        opened = true;
        SetAnimation("Open", false);
    }
}
