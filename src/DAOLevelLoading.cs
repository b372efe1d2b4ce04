using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Engine.DataAccessSystem;
using Gameplay;
using Gameplay.Mutator;

/// <summary>
/// The match settings of the level loading context, shared over the network so that the other
/// players load the match the host set up: lobby type, mode, level, limits, teams, the vehicles
/// allowed and the mutators. Mutators set at the console override the others and outlive their
/// clearing.
/// </summary>
public class DAOLevelLoading : DataAccessObject
{
    private List<string> m_allowedVehicles = new List<string>();
    private readonly Dictionary<MutatorType, float> m_mutators = new Dictionary<MutatorType, float>();
    private readonly Dictionary<MutatorType, float> m_overrideMutators = new Dictionary<MutatorType, float>();

    public DAOLevelLoading()
    {
        AddProperty("LobbyType", DataAccessPropertyFlags.NetworkShared, () => LobbyType, value => LobbyType = value);
        AddProperty("GameMode", DataAccessPropertyFlags.NetworkShared, () => GameMode, value => GameMode = value);
        AddProperty("LevelName", DataAccessPropertyFlags.NetworkShared, () => LevelName, value => LevelName = value);
        AddProperty("LapLimit", DataAccessPropertyFlags.NetworkShared, () => LapLimit, value => LapLimit = value);
        AddProperty("PointsLimit", DataAccessPropertyFlags.NetworkShared, () => PointsLimit, value => PointsLimit = value);
        AddProperty("TimeLimit", DataAccessPropertyFlags.NetworkShared, () => TimeLimit, value => TimeLimit = value);
        AddProperty("TeamsEnabled", DataAccessPropertyFlags.NetworkShared, () => TeamsEnabled, value => TeamsEnabled = value);
        AddProperty("AllowedVehicles", DataAccessPropertyFlags.NetworkShared, () => string.Join(",", m_allowedVehicles), value => m_allowedVehicles = SplitNames(value));
        AddProperty("MatchmakingKey", DataAccessPropertyFlags.NetworkShared, () => MatchmakingKey, value => MatchmakingKey = value);
        AddProperty("Mutators", DataAccessPropertyFlags.NetworkShared, () => FormatMutators(), value => ParseMutators(value));
    }

    public ELobbyType LobbyType { get; set; }

    /// <summary>
    /// Invalid until a mode is chosen.
    /// </summary>
    public EGameMode GameMode { get; set; } = EGameMode.Invalid;

    public string LevelName { get; set; }
    public short LapLimit { get; set; }
    public short PointsLimit { get; set; }
    public short TimeLimit { get; set; }
    public bool TeamsEnabled { get; set; }

    /// <summary>
    /// The names of the vehicles the players may pick; never null.
    /// </summary>
    public List<string> AllowedVehicles
    {
        get { return m_allowedVehicles; }
        set { m_allowedVehicles = value ?? new List<string>(); }
    }

    public string MatchmakingKey { get; set; }

    /// <summary>
    /// The value of the mutator: a console override first, then the match's own; when neither is
    /// set, the value that changes nothing (1 for the charge multiplier, 0 for the limits, which
    /// 0 leaves as they are).
    /// </summary>
    public float GetMutator(MutatorType mutatorType)
    {
        float value;
        if (m_overrideMutators.TryGetValue(mutatorType, out value) || m_mutators.TryGetValue(mutatorType, out value))
        {
            return value;
        }
        return mutatorType == MutatorType.UltimateChargeModifier ? 1f : 0f;
    }

    /// <summary>
    /// Sets the match's value of the mutator (replacing any before).
    /// </summary>
    public void AddMutator(MutatorType mutatorType, float value)
    {
        m_mutators[mutatorType] = value;
    }

    /// <summary>
    /// Drops the match's mutators; console overrides stay.
    /// </summary>
    public void ClearMutators()
    {
        m_mutators.Clear();
    }

    /// <summary>
    /// Sets a console override of the mutator, which outlives <see cref="ClearMutators"/>.
    /// </summary>
    public void AddOverrideMutator(MutatorType mutatorType, float value)
    {
        m_overrideMutators[mutatorType] = value;
    }

    private static List<string> SplitNames(string text)
    {
        return string.IsNullOrEmpty(text) ? new List<string>() : new List<string>(text.Split(','));
    }

    /// <summary>
    /// The mutators in effect (the overrides over the match's own) as "Type=value;" pairs, in
    /// mutator order.
    /// </summary>
    private string FormatMutators()
    {
        StringBuilder text = new StringBuilder();
        foreach (MutatorType mutatorType in Enum.GetValues(typeof(MutatorType)))
        {
            if (m_overrideMutators.ContainsKey(mutatorType) || m_mutators.ContainsKey(mutatorType))
            {
                text.Append(mutatorType).Append('=').Append(GetMutator(mutatorType).ToString(CultureInfo.InvariantCulture)).Append(';');
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// Takes the mutators received as the match's own.
    /// </summary>
    private void ParseMutators(string text)
    {
        m_mutators.Clear();
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        string[] pairs = text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < pairs.Length; ++i)
        {
            string[] parts = pairs[i].Split('=');
            m_mutators[(MutatorType)Enum.Parse(typeof(MutatorType), parts[0])] = float.Parse(parts[1], CultureInfo.InvariantCulture);
        }
    }
}
