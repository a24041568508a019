/*
 * Moves the player in the x–z plane from the Horizontal and Vertical axes and clamps the next
 * position between four bound transforms. It stops responding once PlayerController reports death.
 */
using UnityEngine;

public class LockedMovementsController : MonoBehaviour
{
    [SerializeField]
    private Transform m_LeftMovementBound;
    [SerializeField]
    private Transform m_RightMovementBound;
    [SerializeField]
    private Transform m_UpMovementBound;
    [SerializeField]
    private Transform m_DownMovementBound;
    [SerializeField]
    private float m_MovementSpeed = 1.0f;


    private void Update()
    {
        if (!GetComponent<PlayerController>().IsDead)
        {
            // Y stays zero, so input never changes height.
            Vector3 movement = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")) * m_MovementSpeed * Time.deltaTime;

            Vector3 nextPos = transform.position + movement;
            if (nextPos.x < m_LeftMovementBound.position.x)
            {
                nextPos.x = m_LeftMovementBound.position.x;

            }
            else if (nextPos.x > m_RightMovementBound.position.x)
            {
                nextPos.x = m_RightMovementBound.position.x;

            }

            if (nextPos.z < m_DownMovementBound.position.z)
            {
                nextPos.z = m_DownMovementBound.position.z;

            }
            else if (nextPos.z > m_UpMovementBound.position.z)
            {
                nextPos.z = m_UpMovementBound.position.z;
            }

            // Moving by the difference lands exactly on the clamped point. At x 4.9, with a bound
            // at 5 and a step of 0.3, the target 5.2 is clamped to 5 and the move is 0.1.
            transform.Translate(nextPos - transform.position);
        }
    }
}
