namespace Engine.DataAccessSystem
{
    /// <summary>
    /// Who the data of a manager belongs to; it decides which data objects the manager makes.
    /// </summary>
    public enum DataOwnerType
    {
        /// <summary>A player of another machine.</summary>
        Persona,
        /// <summary>A local player without an account.</summary>
        PersonaGuest,
        /// <summary>A player the AI drives.</summary>
        PersonaNPC,
        /// <summary>A local player signed in with the platform account.</summary>
        PersonaLeadPlayer,
        /// <summary>A split-screen copy, which shares the data of the persona it copies.</summary>
        PersonaClone,
        /// <summary>The match setup, shared by the host with the other players.</summary>
        LevelLoadingContext,
    }
}
