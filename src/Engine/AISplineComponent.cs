namespace Engine
{
    /// <summary>
    /// A route that AI vehicles drive along, tagged so that level actions can open or close it.
    /// </summary>
    public class AISplineComponent : SplineComponent
    {
        [UnityEngine.SerializeField]
        private string m_routeTag = string.Empty;

        public string RouteTag { get { return m_routeTag; } }
    }
}
