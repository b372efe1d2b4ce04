// Stand-in for the Unity engine: NavMeshObstacle (keeps whether it cuts its shape out of the nav mesh).
namespace UnityEngine
{
    public class NavMeshObstacle : Behaviour
    {
        public bool carving { get; set; }
    }
}
