/*
 * Spawns sea enemies on a line at this object's x, at height 0.5 and at a random z between the two
 * bound transforms. It hands each one the kill line and a speed scaled by the current game speed.
 * The timer starts at zero, so the first enemy appears on the first frame.
 */
using UnityEngine;

public class EnemySpawn : MonoBehaviour
{
    [SerializeField]
    private GameObject m_SeaEnemyPrefab;
    [SerializeField]
    private Transform m_Killer;
    [SerializeField]
    private Transform m_UpBound;
    [SerializeField]
    private Transform m_DownBound;

    private float m_TimeBeforeNextEnemy;

    private void Update()
    {
        m_TimeBeforeNextEnemy -= Time.deltaTime;
        if(m_TimeBeforeNextEnemy <= 0)
        {
            GameObject seaEnemy = Instantiate(m_SeaEnemyPrefab);
            seaEnemy.transform.position = new Vector3(transform.position.x, 0.5f, Random.Range(m_DownBound.position.z, m_UpBound.position.z));

            Enemy seaEnemyScript = seaEnemy.GetComponent<Enemy>();
            seaEnemyScript.EndPosition = m_Killer;
            seaEnemyScript.EnemyType = PlayerController.EnemyAttackType.SeaEnemy;

            GameManager manager = FindObjectOfType<GameManager>();
            float speedModifier = manager.SpeedModifier;
            // Speed grows with the game. At SpeedModifier 0.3, a prefab speed of 20 becomes 20 +
            // 20 × 0.3 = 26.
            seaEnemyScript.MoveSpeed += seaEnemyScript.MoveSpeed * speedModifier;
            
            // The gap shrinks as speed grows. At modifier 0.3 it is random in 0.35–0.7 s. From 1.0
            // on, both limits reach zero or below, so the 0.05 s floor applies.
            m_TimeBeforeNextEnemy = System.Math.Max(Random.Range(0.5f - (0.5f * speedModifier), 1.0f - (1.0f * speedModifier)), 0.05f);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position - Vector3.forward * 100, transform.position + Vector3.forward * 100);
    }
}
