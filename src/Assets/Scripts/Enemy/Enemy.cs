/*
 * Base behaviour for anything that scrolls toward the player. Each frame it moves along negative x
 * at MoveSpeed until it passes the x of the EndPosition transform, then destroys itself. A trigger
 * contact with an object tagged Player calls the subclass's OnPassingThroughPlayer, unless the
 * enemy is dying. TakeDamage plays a random child AudioSource. Subclasses that die set m_Dying and
 * start InitDeath, which waits until m_CanDestroyObject is set.
 */
using UnityEngine;
using System.Collections;

public abstract class Enemy : MonoBehaviour
{
    [SerializeField]
    private float m_MoveSpeed = 20.0f;
    public float MoveSpeed { get { return m_MoveSpeed; } set { m_MoveSpeed = value; } }

    protected bool m_Dying;
    protected bool m_CanDestroyObject;
    private AudioSource m_PlayingHitSound;
    private AudioSource[] m_HitSounds;

    private Transform m_EndPosition;
    public PlayerController.EnemyAttackType EnemyType { set { m_Type = value; } }

    private PlayerController.EnemyAttackType m_Type;

    public Transform EndPosition { set { m_EndPosition = value; } }

    private void OnTriggerEnter(Collider other)
    {
        if (!m_Dying)
        {
            if (other.gameObject.tag == "Player")
            {
                OnPassingThroughPlayer(other.gameObject.GetComponent<PlayerController>());
            }
        }
    }

    protected abstract void OnPassingThroughPlayer(PlayerController player);

    protected virtual void Awake()
    {
        m_HitSounds = GetComponentsInChildren<AudioSource>();
    }
    protected virtual void Update()
    {
        // Liberate Audiosource as soon as it finish its sound
        if (m_PlayingHitSound != null && !m_PlayingHitSound.isPlaying)
        {
            m_PlayingHitSound = null;
        }

        // Spawners assign EndPosition right after Instantiate, before the first Update, because it
        // is read every frame.
        if (transform.position.x < m_EndPosition.position.x)
        {
            Destroy(gameObject);
        }
        else
        {
            transform.Translate(-Vector3.right * m_MoveSpeed * Time.deltaTime);
        }
    }
    public virtual void TakeDamage(PlayerController player)
    {
        // No sound once dying, so a hit during the death animation stays silent.
        if (m_HitSounds.Length > 0 && !m_Dying)
        {
            m_PlayingHitSound = m_HitSounds[Random.Range(0, m_HitSounds.Length)];
            m_PlayingHitSound.Play();
        }
    }

    protected IEnumerator InitDeath()
    {
        // Polls once per frame. A subclass sets the flag, for example SeaEnemy when its death
        // animation event arrives.
        while(!m_CanDestroyObject)
        {
            yield return null;
        }

        Destroy(gameObject);
    }
}
