using UnityEngine;

public class EnemyBehaviour : MonoBehaviour
{
    public EnemyInfo info = new EnemyInfo();
}
