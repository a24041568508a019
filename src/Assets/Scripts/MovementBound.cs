/*
 * Marks a movement limit in the editor by drawing a red 200-unit gizmo line through the object:
 * along x when IsHorizontal is set, along z otherwise.
 */
using UnityEngine;

public class MovementBound : MonoBehaviour
{
    [SerializeField]
    private bool m_IsHorizontal;
    public bool IsHorizontal { get { return m_IsHorizontal; } }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        if (IsHorizontal)
        {
            Gizmos.DrawLine(transform.position - Vector3.right * 100, transform.position + Vector3.right * 100);
        }
        else
        {
            Gizmos.DrawLine(transform.position - Vector3.forward * 100, transform.position + Vector3.forward * 100);
        }
    }

}
