/*
 * Relays animation events from a child model to its parent object: each named event becomes a
 * SendMessage call, which scripts on the parent such as PlayerController and SeaEnemy handle.
 */
using UnityEngine;

public class AnimationsEventsDispatcher : MonoBehaviour
{
    public void HitEnemies()
    {
        this.transform.parent.gameObject.SendMessage("OnHitEnemies");
    }

    public void AttackFinished()
    {
        this.transform.parent.gameObject.SendMessage("OnAttackFinished");
    }

    public void ChangeFinished()
    {
        this.transform.parent.gameObject.SendMessage("OnChangeFinished");
    }

    public void EnemyDead()
    {
        this.transform.parent.gameObject.SendMessage("OnEnemyDead");
    }
}
