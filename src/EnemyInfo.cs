using System;

[Serializable]
public class EnemyInfo
{
    public bool detection;
    public Direction direction;
    public bool detected;
    public Action onAttack = delegate { };

    public void ChangeDirection(Direction next)
    {
        direction = next;
    }

    /// <summary>
    /// The player is seen.
    /// </summary>
    public void Detect()
    {
        detected = true;
    }

    public void Miss()
    {
        detected = false;
    }
}
