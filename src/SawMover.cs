/*
 * Moves the object to a target and back forever at constant speed, using a looping two-leg linear
 * tween.
 */
using DG.Tweening;
using UnityEngine;

public class SawMover : MonoBehaviour
{
    public Transform moveTo;
    public float speed = 5f;

    void Start()
    {
        float distance = Vector2.Distance(transform.position, moveTo.position);
        // Each leg takes distance over speed; for example, a distance of 10 at speed 5 gives 2
        // seconds per leg.
        float duration = distance / speed;
        Vector3 origin = transform.position;
        DOTween.Sequence().Append(transform.DOMove(moveTo.position, duration).SetEase(Ease.Linear)).Append(transform.DOMove(origin, duration).SetEase(Ease.Linear)).SetLoops(-1);
    }

    
}
