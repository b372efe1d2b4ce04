using System.Collections.Generic;

namespace Multiplayer
{
    /// <summary>
    /// Advertises this machine's game and finds the games of others.
    /// </summary>
    public interface IServerBrowserProvider
    {
        List<IAvailableGame> GetAvailableGames();

        bool StartAdvertisingGame(string host, string description, string gameType);

        void StopAdvertisingGame();

        bool StartGameSearch(string gameType);

        void StopGameSearch();

        void UpdateBroadcastData(string info);

        void Update(float deltaTime);
    }
}
