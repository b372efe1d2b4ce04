// TEMPORARY development shim, NOT to be landed: stands for the first-commit LevelLoadingContext.cs (still in the
// Compile Remove list) while the player layer is written. It has only the members Persona.cs and RichPresence.cs
// read, with the same shapes as the real class (constructor sets the instance; settable properties). It is deleted
// when the real LevelLoadingContext.cs comes into the build.
using Gameplay;

public class LevelLoadingContext
{
    private static LevelLoadingContext s_instance;

    public LevelLoadingContext()
    {
        s_instance = this;
    }

    public static LevelLoadingContext Instance()
    {
        return s_instance;
    }

    public ELobbyType LobbyType { get; set; }
    public EGameMode GameMode { get; set; }
    public bool TeamsEnabled { get; set; }
}
