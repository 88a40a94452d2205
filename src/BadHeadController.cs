/*
 * Moves the enemy back and forth between its spawn position and that position plus point, on an
 * endless DOTween sequence built one frame after Start. Update casts a ray in the facing
 * direction, as long as one leg. While detection is on, a hit on the player speeds the sequence up
 * by speedScale. Each finished leg resets the speed, reports a miss and flips direction, and
 * touching the player invokes info.onAttack.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class BadHeadController : EnemyBehaviour {

    public Vector3 point;
    public LayerMask collisionMask;

    public float speed = 2f;
    public float speedScale = 2f;

    private Vector3 startPosition;

    Sequence movement;
    float detectionDistance;

	// Use this for initialization
	void Awake () {
        Messenger.RegisterAll(this);
        info.direction = Direction.Right;
    }

    void Start()
    {
        StartCoroutine(UpdateMovement());
    }

    IEnumerator UpdateMovement()
    {
        // Waiting for the end of the frame lets BadHeadAutoDestroyer.Start write point.x first,
        // whichever Start runs earlier.
        yield return new WaitForEndOfFrame();
        detectionDistance = Vector2.Distance(transform.position, point + transform.position);

        // Each leg takes its length over speed; point (6,0,0) at speed 2 gives 3 s out and 3 s
        // back.
        float time = detectionDistance / speed;

        startPosition = transform.position;

        movement = DOTween.Sequence()
            .Append(transform.DOMove(point + transform.position, time).SetEase(Ease.Linear).OnComplete(OnPathCompleted))
            .Append(transform.DOMove(startPosition, time).SetEase(Ease.Linear).OnComplete(OnPathCompleted))
            .SetLoops(-1);
    }

    void OnPathCompleted()
    {
        // Ends any chase speed-up when the current leg finishes.
        movement.timeScale = 1f;

        info.Miss();

        if (info.direction == Direction.Left)
        {
            info.ChangeDirection(Direction.Right);
        }
        else if(info.direction == Direction.Right)
        {
            info.ChangeDirection(Direction.Left);
        }
    }

    void Update()
    {
        RaycastHit2D hit = new RaycastHit2D();

        if (info.direction == Direction.Right)
        {
            hit = Physics2D.Raycast(transform.position + new Vector3(0, -0.25f, 0), Vector2.right, detectionDistance, collisionMask);
        }
        if (info.direction == Direction.Left)
        {
            hit = Physics2D.Raycast(transform.position + new Vector3(0, -0.25f, 0), Vector2.left, detectionDistance, collisionMask);
        }

        if (hit && info.detection)
        {
            if (hit.transform.tag == "Player")
            {
                movement.timeScale = speedScale;
                info.Detect();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            info.onAttack.Invoke();
        }
    }

}
