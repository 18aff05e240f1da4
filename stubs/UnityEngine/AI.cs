// Stand-in for the Unity engine's navigation (and the NavMesh components package): it holds the agents' settings and simulates no path finding.
namespace UnityEngine.AI
{
    public struct NavMeshBuildSettings
    {
        public int agentTypeID { get; set; }
    }

    public struct NavMeshHit
    {
        public float distance { get; internal set; }
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Agent type ids are the settings' indexes.
        public static NavMeshBuildSettings GetSettingsByIndex(int index) => new NavMeshBuildSettings { agentTypeID = index };

        // There is no mesh to hit: the ray reaches its target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, distance = Vector3.Distance(sourcePosition, targetPosition) };
            return false;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3? m_Destination;

        public int agentTypeID { get; set; }
        // With no destination set, the agent's own position, as the engine gives it.
        public Vector3 destination { get => m_Destination ?? transform.position; set => m_Destination = value; }
        public float height { get; set; } = 2;
        public float radius { get; set; } = 0.5f;
        public float speed { get; set; } = 3.5f;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        public void Move(Vector3 offset) => transform.position += offset;
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public void BuildNavMesh() { }
    }
}
