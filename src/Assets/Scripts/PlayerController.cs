/*
 * Holds the player's health, score, colour and attack state, reads the attack and colour buttons
 * each frame, and reacts to enemies. Attacks span animation events: Attack sets the trigger, then
 * the dispatcher on the child model sends OnHitEnemies, which damages enemies in a sphere ahead.
 * OnAttackFinished and OnChangeFinished clear the busy flags. Enemies call TakeDamage, KilledEnemy
 * and PassedThroughWave. When health reaches zero, Death removes enemies, stops scrolling and
 * music, shows the game-over panel and saves the score.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The numeric values line up with Wave.WaveType and index m_OctopusMaterials, so the colour
    /// order matters in all three.
    /// </summary>
    public enum OctopusColor
    {
        Blue = 0,
        Red = 1,
        Green = 2,
        Yellow = 3
    };
    public enum EnemyAttackType
    {
        SeaEnemy,
        Wave
    }

    [SerializeField]
    private int m_Heath = 10;
    [SerializeField]
    private float m_InvisibilityFrame = 1.0f;
    [SerializeField]
    private float m_TimeBetweenAttacks = 0.1f;
    /// <summary>
    /// Radius of the attack sphere, and also how far ahead of the player its centre sits.
    /// </summary>
    [SerializeField]
    private float m_SwingAttackRadius = 1.0f;
    [SerializeField]
    private Text m_CurrentScoreLabel;
    [SerializeField]
    private GameObject m_GameOver;
    [SerializeField]
    private AudioClip[] m_SeaEnemyHitPlayerSounds;
    [SerializeField]
    private AudioClip[] m_WaveHitPlayerSounds;
    [SerializeField]
    private AudioClip[] m_PlayerShootSounds;
    [SerializeField]
    private AudioClip m_PlayerDeathSound;
    [SerializeField]
    private Material[] m_OctopusMaterials;
    [SerializeField]
    private SkinnedMeshRenderer m_OctopusRenderer;
    [SerializeField]
    private GameObject m_MovingParticles;
    private AudioSource m_AudioSource;
    private int m_Score;

    private float m_TimeSinceLastDamage;
    private float m_TimeSinceLastAttack;
    
    private OctopusColor m_OctopusColor;
    private Animator m_Animator;

    private bool m_Attacking;
    private bool m_Changing;

    public void KilledEnemy()
    {
        // Ten points per enemy killed by an attack.
        m_Score += 10;
    }
    public void PassedThroughWave()
    {
        // Twenty points for matching a wave's colour, plus a random sound from the wave sounds.
        m_Score += 20;

        int playSound = UnityEngine.Random.Range(0, m_WaveHitPlayerSounds.Length);
        m_AudioSource.clip = m_WaveHitPlayerSounds[playSound];
        m_AudioSource.Play();
    }
    public OctopusColor CurrentColor { get { return m_OctopusColor; } }
    public bool IsDead { get { return m_Heath <= 0; } }

    private void Awake()
    {
        // Starts the attack timer full, so the first attack is not delayed by the cooldown.
        m_TimeSinceLastAttack = m_TimeBetweenAttacks;
        m_AudioSource = GetComponent<AudioSource>();
        m_Animator = GetComponentInChildren<Animator>();
        m_CurrentScoreLabel.text = "Score: " + m_Score;
    }

    private void Update()
    {
        m_CurrentScoreLabel.text = "Score: " + m_Score;
        m_TimeSinceLastDamage += Time.deltaTime;
        m_TimeSinceLastAttack += Time.deltaTime;

        // Attacks and colour changes both wait for the cooldown and for the previous attack to
        // reach its hit event. Holding the attack axis repeats an attack every
        // m_TimeBetweenAttacks once m_Attacking clears.
        if (m_TimeSinceLastAttack >= m_TimeBetweenAttacks && !m_Attacking)
        {
            if(Input.GetAxis("DefaultAttack") != 0)
            {
                Attack();
            }
            else if (Input.GetButtonDown("BlueAttack"))
            {
                m_OctopusColor = OctopusColor.Blue;
                // The colour and material change at once. The Change animation is only triggered
                // when one is not already playing, so a quick second press recolours without
                // restarting it.
                m_OctopusRenderer.material = m_OctopusMaterials[(int)m_OctopusColor];
                if (!m_Changing)
                {
                    m_Changing = true;
                    m_Animator.SetTrigger("Change");
                }
            }
            else if (Input.GetButtonDown("RedAttack"))
            {
                m_OctopusColor = OctopusColor.Red;
                m_OctopusRenderer.material = m_OctopusMaterials[(int)m_OctopusColor];
                if (!m_Changing)
                {
                    m_Changing = true;
                    m_Animator.SetTrigger("Change");
                }
            }
            else if (Input.GetButtonDown("GreenAttack"))
            {
                m_OctopusColor = OctopusColor.Green;
                m_OctopusRenderer.material = m_OctopusMaterials[(int)m_OctopusColor];
                if (!m_Changing)
                {
                    m_Changing = true;
                    m_Animator.SetTrigger("Change");
                }
            }
            else if (Input.GetButtonDown("YellowAttack"))
            {
                m_OctopusColor = OctopusColor.Yellow;
                m_OctopusRenderer.material = m_OctopusMaterials[(int)m_OctopusColor];
                if (!m_Changing)
                {
                    m_Changing = true;
                    m_Animator.SetTrigger("Change");
                }
            }
        }
    }

    private void Attack()
    {
        m_TimeSinceLastAttack = 0;
        // Cancels a colour change in progress, so a later colour press can trigger Change again.
        m_Changing = false;
        m_Attacking = true;
        m_Animator.SetTrigger("Attack");
    }

    public void TakeDamage(EnemyAttackType Type)
    {
        // Hits inside the invulnerability window are ignored entirely, with no sound and no health
        // loss.
        if (m_TimeSinceLastDamage >= m_InvisibilityFrame)
        {
            m_Changing = false;
            m_Animator.SetTrigger("TakingDamage");

            // Sea-enemy sounds play only when not mid-attack. A sea enemy hit during an attack,
            // and every wave hit, use the wave sounds.
            if (Type == EnemyAttackType.SeaEnemy && !m_Attacking)
            {
                int playSound = UnityEngine.Random.Range(0, m_SeaEnemyHitPlayerSounds.Length);
                m_AudioSource.clip = m_SeaEnemyHitPlayerSounds[playSound];
                m_AudioSource.Play();
            }
            else
            {
                int playSound = UnityEngine.Random.Range(0, m_WaveHitPlayerSounds.Length);
                m_AudioSource.clip = m_WaveHitPlayerSounds[playSound];
                m_AudioSource.Play();
            }

            // Find only returns active objects, so an icon that is already hidden or absent is
            // skipped. The name uses the health value before it is decreased.
            if (GameObject.Find("life" + m_Heath))
            {
                GameObject.Find("life" + m_Heath).SetActive(false);
            }

            m_TimeSinceLastDamage = 0;
            m_Heath--;

            // Death runs on the hit that takes health to exactly zero. IsDead then stops
            // LockedMovementsController.
            if (m_Heath == 0)
            {
                Death();
            }
        }
    }

    private void Death()
    {
        m_Animator.SetTrigger("Death");
        Destroy(m_MovingParticles);
        DestroyEveryEnemies();
        PauseScrolling();

        // Expects an object tagged MainMusic with an AudioSource in the scene.
        GameObject.FindGameObjectWithTag("MainMusic").GetComponent<AudioSource>().Stop();
        
        m_AudioSource.clip = m_PlayerDeathSound;
        m_AudioSource.Play();
        m_GameOver.SetActive(true);

        // The score is only saved when a ScoreManager has registered itself as instance, which
        // survives scene loads once set.
        if (ScoreManager.instance != null)
        {
            ScoreManager.instance.SaveScore(m_Score);
        }
    }

    private void PauseScrolling()
    {
        // Disabling each ScrollingPlane stops its Update, which freezes the texture offset where
        // it is.
        ScrollingPlane[] planes = FindObjectsOfType<ScrollingPlane>();
        foreach(ScrollingPlane plane in planes)
        {
            plane.enabled = false;
        }
    }
    private void DestroyEveryEnemies()
    {
        // Only objects tagged Enemy are removed.
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach(GameObject enemy in enemies)
        {
            Destroy(enemy);
        }
    }

    private void OnHitEnemies()
    {
        int playSound = UnityEngine.Random.Range(0, m_PlayerShootSounds.Length);
        m_AudioSource.clip = m_PlayerShootSounds[playSound];
        m_AudioSource.Play();

        // Damage Enemies
        Collider[] attackedColliders = Physics.OverlapSphere(transform.position + transform.right * m_SwingAttackRadius, m_SwingAttackRadius);
        // The sphere above is centred one radius along the player's right, so it reaches from the
        // player's position to two radii ahead. Each collider that carries an Enemy gets one
        // particle from every child system tagged Impact, then damage.
        foreach(Collider collider in attackedColliders)
        {
            Enemy enemy = collider.GetComponent<Enemy>();
            if (enemy != null)
            {
                foreach (ParticleSystem particles in enemy.GetComponentsInChildren<ParticleSystem>())
                {
                    if (particles.tag == "Impact")
                    {
                        particles.Emit(1);
                    }
                }

                // Every enemy in the sphere is hit, so one swing can kill several sea enemies at
                // 10 points each.
                enemy.TakeDamage(this);
            }
        }

        // Clearing the flag at the hit, not at OnAttackFinished, lets the next attack start as
        // soon as the cooldown allows.
        m_Attacking = false;
    }

    private void OnAttackFinished()
    {
        m_Attacking = false;
    }

    private void OnChangeFinished()
    {
        m_Changing = false;
    }
}
