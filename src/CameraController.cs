/*
 * Eases the camera towards a follow target on every physics step. While no target is set, one step
 * fetches the player from PlayerManager and the next step adopts the player's transform. A
 * downward ray from a point 50 units behind the target on z picks the mode. On a hit, the camera
 * chases target plus offset and records the hit z. On a miss, it follows only x, keeps its height
 * and holds z at the last hit plus offsetZWhenExistWall. SetFollowTarget with a position creates a
 * marker object, and only the newest marker is kept.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    [SerializeField] private Transform followTargetTransform;

    [SerializeField] private float followSpeed;
    [SerializeField] private float attenuation;

    [SerializeField] private Vector3 offset;
    [SerializeField] private float offsetZWhenExistWall;
    [SerializeField] private string groundTag;
    /// <summary>
    /// Last z where the ground ray hit; stays 0 until the first hit.
    /// </summary>
    private float prevHitPositionZ;

    [SerializeField] private bool defaultPositionIsTarget = true;
    [SerializeField] private Vector3 defaultPosition;
    private RaycastHit hit;
    private float checkPoint;
    private Vector3 groundCheckPoint;
    private Ray ray;

    private Vector3 targetPosition;

    private Player player;

    private void Awake()
    {
    }

    /// <summary>
    /// With no target at Start, the camera keeps its scene position and starts moving once
    /// FixedUpdate finds the player.
    /// </summary>
    private void Start () {
        if(!followTargetTransform)
        {
            return;
        }
        if (defaultPositionIsTarget)
        {
            transform.position = followTargetTransform.position + offset;
        }
        else
        {
            transform.position = defaultPosition;
        }
    }


    private void FixedUpdate()
    {
        if(!followTargetTransform)
        {
            if(null == player)
            {
                player = SingletonBehaviour<PlayerManager>.Instance.GetPlayer();
            }
            else
            {
                followTargetTransform = player.transform;
            }
            return;
        }
        checkPoint = -50;
        groundCheckPoint = new Vector3(followTargetTransform.position.x, followTargetTransform.position.y, followTargetTransform.position.z + checkPoint);
        ray = new Ray(groundCheckPoint, Vector3.down * 50);
        // Raycast gets no distance limit here, so a hit anywhere below the check point counts.
        if (Physics.Raycast(ray, out hit))
        {
            targetPosition = followTargetTransform.position + offset - transform.position;
            prevHitPositionZ = hit.point.z;
        }
        else
        {
            targetPosition = new Vector3(followTargetTransform.position.x, transform.position.y, prevHitPositionZ + offsetZWhenExistWall) - transform.position;
        }
        // Each step moves a fixed share of the remaining gap, so the camera slows as it closes in.
        // Example: gap 10, followSpeed 2, attenuation 0.5, deltaTime 0.02 gives 10 × 1 × 0.02 =
        // 0.2 units.
        targetPosition *= followSpeed * attenuation;

        // The chained assignment also leaves the per-step displacement in targetPosition.
        transform.position += targetPosition = targetPosition * Time.deltaTime;
    }

    public void SetFollowTarget(GameObject target)
    {
        followTargetTransform = target.transform;
    }

    public void SetFollowTarget(Transform target)
    {
        followTargetTransform = target;
    }

    public void SetFollowTarget(Vector3 targetPosition)
    {
        // The marker is a new object at the given position, and the camera follows its transform.
        GameObject followTargetObject = new GameObject("FollowTargetObject");

        followTargetObject.transform.position = targetPosition;
        followTargetObject.AddComponent<TargetObject>();
        followTargetTransform = followTargetObject.transform;
    }

    public class TargetObject : MonoBehaviour
    {
        private static TargetObject instance;

        private void Start()
        {
            // Destroys the previous marker's object, so only the newest marker survives.
            if (instance)
            {
                Destroy(instance.gameObject);
                instance = this;
            }
            else
            {
                instance = this;
            }
        }

        private void OnBecameInvisible()
        {
            Destroy(gameObject);
        }
    }
}
