using OnlineServices.Contracts;

namespace Gameplay.Progression
{
    /// <summary>
    /// The progression settings the server gives: the special event running now.
    /// </summary>
    public class ProgressionConfigurationData
    {
        public GetCurrentEventResult CurrentEvent = new GetCurrentEventResult();
    }
}
