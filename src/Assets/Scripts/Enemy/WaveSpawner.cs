/*
 * Spawns a wave at this object's position every few seconds. Each wave gets a random colour, the
 * shared kill line and a speed scaled by GameManager's SpeedModifier. The first wave comes after
 * two seconds.
 */
using UnityEngine;

public class WaveSpawner : MonoBehaviour
{
    [SerializeField]
    private GameObject m_WavePrefab;
    [SerializeField]
    private Transform m_WaveKiller;
    
    private float m_TimeBeforeNextWave = 2.0f;
    
    private void Update()
    {
        m_TimeBeforeNextWave -= Time.deltaTime;
        if (m_TimeBeforeNextWave <= 0)
        {
            GameObject wave = Instantiate(m_WavePrefab);
            wave.transform.position = transform.position;

            Wave waveScript = wave.GetComponent<Wave>();
            waveScript.EndPosition = m_WaveKiller;
            // The integer overload of Range excludes its upper limit, so it gives 0–3, one value
            // per WaveType.
            waveScript.Type = (Wave.WaveType)Random.Range(0, 4);
            waveScript.EnemyType = PlayerController.EnemyAttackType.Wave;

            GameManager manager = FindObjectOfType<GameManager>();
            float speedModifier = manager.SpeedModifier;
            waveScript.MoveSpeed += waveScript.MoveSpeed * speedModifier;

            // At modifier 0.3 the gap is random in 1.4–2.8 s. From 1.0 on, the 0.2 s floor holds.
            m_TimeBeforeNextWave = System.Math.Max(Random.Range(2.0f - (2.0f * speedModifier), 4.0f - (4.0f * speedModifier)), 0.2f);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(transform.position - Vector3.forward * 100, transform.position + Vector3.forward * 100);
    }
}
