using UnityEngine;

public class PlayerBehaviour : MonoBehaviour
{
    public PlayerInfo info = new PlayerInfo();
}
