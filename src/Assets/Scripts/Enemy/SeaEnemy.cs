/*
 * An enemy that hurts the player on contact and dies when hit. It waits for its death animation to
 * report OnEnemyDead before the base coroutine destroys it.
 */
using UnityEngine;

public class SeaEnemy : Enemy
{
    private Animator m_Animator;

    private void Start()
    {
        m_Animator = GetComponentInChildren<Animator>();
    }

    public override void TakeDamage(PlayerController player)
    {
        if (m_Dying)
        {
            return;
        }

        // Called before m_Dying is set, because the base only plays a hit sound while not dying;
        // the early return above keeps a second hit from scoring twice.
        base.TakeDamage(player);

        m_Dying = true;
        player.KilledEnemy();

        m_Animator.SetTrigger("Dead");

        StartCoroutine(InitDeath());
    }

    protected override void OnPassingThroughPlayer(PlayerController player)
    {
        m_Animator.SetTrigger("Attack");
        player.TakeDamage(PlayerController.EnemyAttackType.SeaEnemy);
    }

    private void OnEnemyDead()
    {
        m_CanDestroyObject = true;
    }
}
