using System;
using UnityEngine;

[Serializable]
public class PlayerInfo
{
    public bool down;
    public bool left;
    public bool right;
    public int lowLevelInput;
    public PlayerState state;
    public int direction = 1;
    public Vector2 velocity;

    public event Action<PlayerState, PlayerState> onStateChanged;
    public event Action<int> onDirectionChanged;

    /// <summary>
    /// Raises onStateChanged only on a real change; FixedUpdate asks for the same state every step.
    /// </summary>
    public void ChangeState(PlayerState next)
    {
        if (next == state)
            return;

        PlayerState last = state;
        state = next;
        if (onStateChanged != null)
            onStateChanged(last, next);
    }

    /// <summary>
    /// 0 is ignored, since the direction becomes the x scale; force raises the event unchanged.
    /// </summary>
    public void ChangeDirection(int next, bool force = false)
    {
        if (next == 0 || next == direction && !force)
            return;

        direction = next;
        if (onDirectionChanged != null)
            onDirectionChanged(direction);
    }
}
