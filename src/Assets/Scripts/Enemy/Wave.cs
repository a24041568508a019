/*
 * An enemy whose colour, chosen by the spawner, is compared with the player's current colour. A
 * match scores and lets the player pass; a mismatch damages the player.
 */
using UnityEngine;

public class Wave : Enemy
{
    public enum WaveType
    {
        Blue=0,
        Red=1,
        Green=2,
        Yellow=3
    }

    [SerializeField]
    private Material[] m_WaveMaterials;
    private WaveType m_WaveType = WaveType.Red;

    public WaveType Type { set { m_WaveType = value; } }

    private void Start()
    {
        MeshRenderer renderer = GetComponentInChildren<MeshRenderer>();
        // Runs in Start, so it sees the Type the spawner set just after Instantiate. The enum
        // values index m_WaveMaterials, which therefore needs four entries.
        renderer.material = m_WaveMaterials[(int)m_WaveType];
    }

    protected override void OnPassingThroughPlayer(PlayerController player)
    {
        // The cast works because WaveType and OctopusColor share the values 0–3 in the same colour
        // order.
        if(player.CurrentColor != (PlayerController.OctopusColor)m_WaveType)
        {
            player.TakeDamage(PlayerController.EnemyAttackType.Wave);
        }
        else
        {
            player.PassedThroughWave();
        }
    }
}
