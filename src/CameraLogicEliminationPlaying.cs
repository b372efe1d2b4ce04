/*
 * Places a top-down camera above all entrants' vehicles during elimination play and moves it
 * closer or farther depending on how spread out they are. OnInitialise loads the global,
 * per-archetype, per-level and game-mode settings. OnActivate resets the zoom and look-ahead
 * state, targets the local lead entrant's vehicle and sizes a position cache. Each Update
 * refreshes that cache first, then reads it for the weighted centre, the configured spread
 * measure, and the final camera and audio listener positions, with each entrant weighted by
 * GetVehicleWeight. While no playing entrant has elimination immunity, a timer drives a slow
 * zoom-in whose start and stop fire the game mode's event actions.
 */
using UnityEngine;
using System.Collections.Generic;
using GameDesign;
using Engine;
using Gameplay;

public class CameraLogicEliminationPlaying : CameraLogic
{
    private Gameplay.GameModeEliminationProperties m_gameModeProperties;
    private EliminationPlayingCameraProperties m_properties;
    private Gameplay.EliminationPlayingCameraPropertiesLevelSpecific m_perLevelProperties;
    private Gameplay.EliminationPlayingCameraPropertiesGameArchetypeSpecific m_architypeProperties;
    /// <summary>
    /// One entry per entrant index: first says whether second holds a usable position for this
    /// frame, and second is the position itself.
    /// </summary>
    private List<Engine.Tuple<bool, Vector3>> m_cachedVehiclePositions;
    /// <summary>
    /// Set each Update to the weighted centre of the cached positions and exposed through
    /// FocusTransform.
    /// </summary>
    private GenericTransform m_focusTransform;
    private bool m_cameraZoomStarted;
    /// <summary>
    /// A single look-ahead value shared by all vehicles and smoothed in the final position loop of
    /// Update.
    /// </summary>
    private float m_currentLookAhead;
    /// <summary>
    /// Smoothed multiplier on the archetype's camera distance; it starts at 1 and eases toward the
    /// spread-based target.
    /// </summary>
    private float m_currentDistance;
    /// <summary>
    /// 1 means no zoom; it falls toward 0 over the zoom Duration once the StartDelay has passed.
    /// </summary>
    private float m_cameraZoomTween;
    /// <summary>
    /// Seconds spent with no protected entrant; it is reset to 0 whenever the elimination level
    /// flow is not in its Playing state.
    /// </summary>
    private float m_slowZoomTimer;

    public CameraLogicEliminationPlaying() {}

    public GenericTransform FocusTransform { get { return m_focusTransform; } }
    public float CameraZoomTween { get { return m_cameraZoomTween; } }

    public override string GetEditorName()
    {
        return "Elimination Playing";
    }

    public override void OnInitialise()
    {
        m_cameraZoomStarted = false;
        m_currentLookAhead = 0.0f;
        m_currentDistance = 1.0f;
        m_slowZoomTimer = 0.0f;

        m_properties = GameAssetSystem.GetAsset<CameraProperties>().EliminationPlaying;
        // Get game archetype object
        EGameArchetype archetype = LevelLoadingContext.Instance().GameArchetype;

        // The archetype's integer value indexes GameArchetypeSpecific, so that array's order must
        // follow the enum's order.
        m_architypeProperties = m_properties.GameArchetypeSpecific[(int)archetype];

        // Get the level specific properties
        LevelProperties levelProperties = (LevelProperties)LevelManager.Instance().GetCurrentLevelProperties();
        // If there are no current level properties, a default-constructed level-specific object
        // supplies PanAngle.
        if (levelProperties != null)
        {
            m_perLevelProperties = levelProperties.CameraProperties.EliminationPlaying;
        }
        else
        {
            m_perLevelProperties = new EliminationPlayingCameraPropertiesLevelSpecific();
        }
        // The zoom code in Update and StopCameraZoom reads these properties, so the current game
        // mode is expected to provide elimination properties.
        m_gameModeProperties = GameModeSpecificProperties.GetCurrentGameModeProperties() as Gameplay.GameModeEliminationProperties;
        // m_listenerProperties comes from the CameraLogic base class.
        m_listenerProperties = m_properties.ListenerProperties;
    }

    public override void OnActivate(CameraLogic previousLogic)
    {
        base.OnActivate(previousLogic);

        // Repeats the OnInitialise resets so that each activation starts with no zoom, no
        // look-ahead and a distance multiplier of 1.
        m_cameraZoomStarted = false;
        m_currentLookAhead = 0.0f;
        m_currentDistance = 1.0f;
        m_slowZoomTimer = 0.0f;
        
        if (VehicleSystem.Instance() != null)
        {            
            GDVehicleObject vehicle = EntrantSystem.Instance().LocalLeadEntrant.Vehicle;
            m_target = vehicle;
        }
        // Create a list of cached positions - this is to avoid lots of unity calls this frame within nested loops calculating spread
        var entrantCount = EntrantSystem.Instance().GetEntrantCount();
        // One slot per entrant at activation time. Entrants added later get theirs in
        // UpdateCachedPositions.
        m_cachedVehiclePositions = new List<Engine.Tuple<bool, Vector3>>(entrantCount);
        for (int i = 0; i < entrantCount; ++i)
        {
            Engine.Tuple<bool, Vector3> wrapper = new Engine.Tuple<bool, Vector3>(false, Vector3.zero);
            m_cachedVehiclePositions.Add(wrapper);
        }
    }

    public override void OnDeactivate(CameraLogic nextLogic)
    {
        base.OnDeactivate(nextLogic);
        // Ending the logic in the middle of a zoom fires CameraZoomStopped, so listeners are not
        // left in the zoomed state.
        StopCameraZoom();
    }

    public override void Update()
    {
        if (IsActive)
        {
            Vector3 position = Vector3.zero;
            // angle is always elevated
            // at infinity angle is normalish and camera maps to infinity distance
            // at close distance angle is quite flat (player level play bias)
            // vary the distance depending on the spread of the players.
            EntrantSystem entrantSystem = EntrantSystem.Instance();
            var entrantCount = (entrantSystem != null) ? entrantSystem.GetEntrantCount() : 0;

            // Perform necessary position queries
            UpdateCachedPositions();

            float tiltRadians = m_properties.TiltAngle * Mathf.Deg2Rad;
            float yComponent = Mathf.Cos(tiltRadians);
            float dComponent = Mathf.Sin(tiltRadians);

            Vector3 panDirection = -Engine.VectorUtils.CreateUnitVectorInZXPlane(m_perLevelProperties.PanAngle);
            // Builds a unit offset direction from the focus toward the camera. With TiltAngle 30,
            // the up part is cos 30 ≈ 0.866 and the horizontal part is sin 30 = 0.5, pointing
            // against the pan direction.
            position = yComponent * Vector3.up - dComponent * panDirection;
            // The camera looks back along the offset toward the focus, and panDirection serves as
            // the up hint, so the top of the screen faces the pan direction.
            m_data.Transform.Rotation = Quaternion.LookRotation(-position, panDirection);
            LevelFlowElimination levelFlow = null;
            if (LevelFlow.Instance() is LevelFlowElimination)
            {
                levelFlow = LevelFlow.Instance() as LevelFlowElimination;
                if (levelFlow.CurrentState != Gameplay.ELevelFlowState.Playing)
                {
                    // Resetting the timer outside Playing means the zoom delay starts counting
                    // again from zero.
                    m_slowZoomTimer = 0.0f;
                }
            }            

            // calculate our spread
            float spread = 0.0f;
            float distance = 1.0f;
            float min = m_properties.MinSpreadthreshold;
            float max = m_properties.MaxSpreadthreshold;

            // Set playing camera centre.

            m_focusTransform.Position = CalculateWeightedCentre();
            switch (m_properties.ActiveSpreadMeasurementMethod)
            {
                // Computes the weighted mean squared distance to the centre. Every entrant adds
                // its weight to weightSum, even one without a valid cached position.
                case EliminationPlayingCameraProperties.SpreadMeasurementMethod.Variance:
                    // variance
                    float weightSum = 0;
                    Vector3 centre = m_focusTransform.Position;
                    // calculate spread
                    for (int i = 0; i < entrantCount; ++i)
                    {
                        var entrant = entrantSystem.GetEntrant(i);
                        float weight = GetVehicleWeight(entrant);
                        if ((entrant.Vehicle != null) && entrant.Vehicle.IsValid)
                        {
                            var cachedWrapper = m_cachedVehiclePositions[i];
                            if (cachedWrapper.first)
                            {
                                Vector3 v = cachedWrapper.second - centre;
                                spread += weight * v.sqrMagnitude;
                            }
                        }
                        weightSum += weight;
                    }
                    spread /= weightSum;
                    // The spread here is a squared distance, so the thresholds are squared to
                    // match: min 10 and max 40 become 100 and 1600.
                    min = min * min;
                    max = max * max;
                    break;
                case EliminationPlayingCameraProperties.SpreadMeasurementMethod.MaxDistanceToCenter:
                    // Greatest distance to center - cars in front don't care how far the car behind the are
                    var centrePosition = m_focusTransform.Position;
                    for (int i = 0; i < entrantCount; ++i)
                    {
                        var entrant = entrantSystem.GetEntrant(i);
                        if ((entrant.Vehicle != null) && entrant.Vehicle.IsValid)
                        {
                            var cachedWrapper = m_cachedVehiclePositions[i];
                            if (cachedWrapper.first)
                            {
                                Vector3 v = cachedWrapper.second - centrePosition;
                                float weight = GetVehicleWeight(entrant);
                                // The weight multiplies the squared distance, so after the square
                                // root below a weight of 0.25 halves the effective distance.
                                // Unlike Variance, min and max are not squared here.
                                float distSqr = weight * v.sqrMagnitude;
                                spread = System.Math.Max(spread, distSqr);
                            }
                        }
                    }
                    // Converts back to a distance. If no vehicle has a valid position, spread
                    // stays 0.
                    spread = Mathf.Sqrt(spread);
                    break;
                // Takes the largest weighted distance between any two valid vehicles. For example,
                // weights 0.5 and 1 with the vehicles 20 apart give 0.5 × 400 = 200, which is
                // about 14.1 after the square root.
                case EliminationPlayingCameraProperties.SpreadMeasurementMethod.MaxDistanceBetweenCars:
                    for (int i = 0; i < entrantCount; ++i)
                    {
                        var entrant1 = entrantSystem.GetEntrant(i);
                        var wrapper1 = m_cachedVehiclePositions[i];
                        if ((entrant1.Vehicle != null) && entrant1.Vehicle.IsValid && wrapper1.first)
                        {
                            float weight1 = GetVehicleWeight(entrant1);
                            for (int j = i + 1; j < entrantCount; ++j)
                            {
                                var entrant2 = entrantSystem.GetEntrant(j);
                                var wrapper2 = m_cachedVehiclePositions[j];
                                if ((entrant2.Vehicle != null) && entrant2.Vehicle.IsValid && wrapper2.first)
                                {
                                    float weight2 = GetVehicleWeight(entrant2);
                                    var positionDiff = wrapper1.second - wrapper2.second;
                                    float distSquared = weight1 * weight2 * positionDiff.sqrMagnitude;
                                    spread = System.Math.Max(spread, distSquared);
                                }
                            }                            
                        }
                    }
                    spread = Mathf.Sqrt(spread);
                    break;
                // Measures the distance from the local first-ranked entrant to the lowest-ranked
                // living vehicle with a valid cache entry. Without an elimination level flow,
                // spread stays 0.
                case EliminationPlayingCameraProperties.SpreadMeasurementMethod.DistanceBetweenFirstAndLast:
                    Vector3 firstVehiclePosition = Vector3.zero;
                    Vector3 lastVehiclePosition = Vector3.zero;
                    int lastRank = 0;
                    if (levelFlow != null)
                    {
                        for (int i = 0; i < entrantCount; ++i)
                        {
                            var entrant = entrantSystem.GetEntrant(i);
                            int rank = levelFlow.GetLocalEntrantRank(entrant);
                            if (rank == 0)
                            {
                                // Assign to local first player - we still need this even if player is dead
                                var cachedWrapper = m_cachedVehiclePositions[i];
                                // Reads the stored position without checking the first flag, so a
                                // first-placed player whose vehicle is dead keeps its last cached
                                // position.
                                firstVehiclePosition = cachedWrapper.second;
                            }
                            else if ((entrant.Vehicle != null) && entrant.Vehicle.IsValid && !entrant.Vehicle.IsDestroyed)
                            {
                                if (lastRank < rank)
                                {
                                    // Try find the lowest ranked vehicle - the highest rank int value
                                    var cachedWrapper = m_cachedVehiclePositions[i];
                                    if (cachedWrapper.first)
                                    {
                                        lastRank = rank;
                                        lastVehiclePosition = cachedWrapper.second;
                                    }
                                }
                            }
                        }

                        var dist = firstVehiclePosition - lastVehiclePosition;
                        spread = dist.magnitude;
                    }
                    break;
                default:
                    // This shouldn't happen...
                    break;
            }

            float distanceMax = m_properties.MaxDistance;
            float distanceMin = m_properties.MinDistance;
            float distanceScalar = 1;
            // The rate used to ease m_currentDistance; it rises to 4 while someone is protected.
            float distanceLerpSpeed = 1.5f;
            if (levelFlow != null)
            {
                int firstProtectedIndex = 0;
                // Finds the first entrant that is still playing and has elimination immunity.
                // firstProtectedIndex equals entrantCount only when no one is protected.
                for (firstProtectedIndex = 0; firstProtectedIndex < entrantCount; ++firstProtectedIndex)
                {
                    GDEntrantObject entrant = entrantSystem.GetEntrant(firstProtectedIndex);
                    if ((entrant.Vehicle != null) && (entrant.PlayerFlow.CurrentState == EPlayerFlowState.Playing) && entrant.Vehicle.Modifications.IsEnabled(GDModification.EliminationImmunity))
                    {
                        break;
                    }
                }

                // No protected entrant was found, so the slow zoom timer runs. Example: with
                // StartDelay 5, Duration 10 and a timer of 10, tweenTimer is 5 and the tween is
                // 0.5. With OvertimeZoomMinScalar 0.6, the scalar is then 0.6 + 0.4 × 0.5 = 0.8.
                if (firstProtectedIndex >= entrantCount)
                {
                    m_slowZoomTimer += Time.deltaTime;
                    if (m_slowZoomTimer > m_gameModeProperties.CameraZoomProperties.StartDelay)
                    {
                        if (!m_cameraZoomStarted)
                        {
                            m_cameraZoomStarted = true;
                            GDContext dummyContext = new GDContext();
                            // m_cameraZoomStarted makes CameraZoomTriggered fire once for each
                            // zoom, not once per frame.
                            m_gameModeProperties.EventActions.CameraZoomTriggered.Execute(ref dummyContext);
                        }
                        float tweenTimer = m_slowZoomTimer - m_gameModeProperties.CameraZoomProperties.StartDelay;
                        m_cameraZoomTween = Engine.GenericUtils.Clamp(1.0f - (tweenTimer / m_gameModeProperties.CameraZoomProperties.Duration), 0, 1);
                        distanceScalar = m_properties.OvertimeZoomMinScalar + ((1.0f - m_properties.OvertimeZoomMinScalar) * m_cameraZoomTween);
                    }
                    else
                    {
                        StopCameraZoom();
                        m_cameraZoomTween = 1.0f;
                    }

                }
                else
                {
                    StopCameraZoom();
                    // While anyone is protected, the camera is pulled to its maximum spread
                    // distance with a faster ease, and any running zoom is cancelled.
                    spread = max;
                    m_cameraZoomTween = 1.0f;
                    distanceLerpSpeed = 4.0f;
                }
            }	

            // find the percentage
            float f = (spread - min) / (max - min);
            f = Tween.Smooth(f);
            // work out the distance
            distance = distanceMin * (1 - f) + distanceMax * f;
            distance *= distanceScalar;

            // Eases toward the target distance at distanceLerpSpeed, scaled by the frame time.
            m_currentDistance = Tween.FramerateCompensatedTween(m_currentDistance, distance, distanceLerpSpeed, Time.deltaTime);
            
            // Calculate a weighted average of the tracking position and audio listener position.
            float weights = 0;
            Vector3 transformPosition = Vector3.zero;
            Vector3 audioPosition = Vector3.zero;
            // Each valid vehicle adds its own camera position and listener focus, weighted by
            // GetVehicleWeight. m_currentLookAhead is eased once for each vehicle in index order,
            // so each vehicle starts from the value the previous one left.
            for (int i = 0; i < entrantCount; ++i)
            {
                var entrant = entrantSystem.GetEntrant(i);
                var cachedWrapper = m_cachedVehiclePositions[i];
                if ((entrant.Vehicle != null) && entrant.Vehicle.IsValid && cachedWrapper.first)
                {
                    var body = entrant.Vehicle.GetRigidBody();
                    Vector3 vehiclePosition = cachedWrapper.second;
                    var velocity = body.velocity;
                    var forward = entrant.Vehicle.CachedForward;
                    // Both axes are flattened onto the ground plane and normalised, so slopes do
                    // not tilt the look-ahead offset.
                    forward.y = 0;
                    forward = Vector3.Normalize(forward);
                    var right = entrant.Vehicle.CachedRight;
                    right.y = 0;
                    right = Vector3.Normalize(right);
                    // Only forward speed counts, so a reversing vehicle gets a negative value and
                    // falls below the threshold.
                    float speed = Vector3.Dot(velocity, forward);
                    float targetLookAhead;
                    if (speed >= m_properties.SpeedThreshold)
                    {
                        // For example, a threshold of 10, a multiplier of 0.5 and a speed of 30
                        // give a target look-ahead of 10.
                        targetLookAhead = (speed - m_properties.SpeedThreshold) * m_properties.SpeedLookAheadMultiplier;
                    }
                    else
                    {
                        targetLookAhead = 0;
                    }
                    m_currentLookAhead = Tween.FramerateCompensatedTween(m_currentLookAhead, targetLookAhead, 2.0f, Time.deltaTime);
                    m_currentLookAhead = Mathf.Clamp(m_currentLookAhead, 0, m_properties.LookAheadMaxDistance);
                    // The clamped look-ahead is turned into a 0-1 ratio, smoothed with
                    // Tween.Smoother, and scaled back up to the maximum distance.
                    float lookAheadTween = m_properties.LookAheadMaxDistance * Tween.Smoother(m_currentLookAhead / m_properties.LookAheadMaxDistance);
                    float weight = GetVehicleWeight(entrant);
                    Vector2 center = m_properties.CameraCentreOffset;
                    var focus = vehiclePosition + (forward * lookAheadTween);
                    // The camera position is the focus plus the unit offset times the archetype
                    // Distance times the eased multiplier. CameraCentreOffset then shifts it along
                    // the camera's right and up axes, so the focus sits off the screen centre.
                    var cameraPosition = focus
                        + m_architypeProperties.Distance * position * m_currentDistance
                        + -center.x * m_data.Transform.Right - center.y * m_data.Transform.Up;
                    audioPosition += weight * focus;
                    transformPosition += weight * cameraPosition;
                    weights += weight;
                }
            }
            // If no vehicle contributed, both sums stay at zero and are used as they are.
            if (weights != 0)
            {
                transformPosition /= weights;
                audioPosition /= weights;
            }

            m_data.Transform.Position = transformPosition;
            // Copies the camera transform so the listener shares its rotation; only the position
            // is then replaced.
            m_data.AudioTransform = m_data.Transform;
            // GroundToCameraFactor places the listener between the ground focus (0) and the camera
            // (1).
            m_data.AudioTransform.Position = audioPosition + (m_data.Transform.Position - audioPosition) * m_properties.ListenerProperties.GroundToCameraFactor;
            m_data.FieldOfView = m_architypeProperties.FieldOfView;
            m_data.NearClip = m_architypeProperties.NearClip;
            m_data.FarClip = m_architypeProperties.FarClip;
        }
    }

    /// <summary>
    /// Fires CameraZoomStopped only when a started zoom is ending, so calling it repeatedly has no
    /// further effect.
    /// </summary>
    private void StopCameraZoom()
    {
        if (m_cameraZoomStarted)
        {
            m_cameraZoomStarted = false;
            GDContext dummyContext = new GDContext();
            m_gameModeProperties.EventActions.CameraZoomStopped.Execute(ref dummyContext);
        }
    }

    /// <summary>
    /// Entrants whose player flow is not a PlayerFlowElimination get a weight of 1.
    /// </summary>
    private float GetVehicleWeight(GDEntrantObject entrantObject)
    {
        float weight = 1.0f;
        // get the player flow object
        var playerFlow = entrantObject.PlayerFlow.PlayerFlow;
        if (playerFlow is PlayerFlowElimination)
        {
            PlayerFlowElimination elimination = playerFlow as PlayerFlowElimination;
            weight = elimination.GetCameraWeight();
        }
        return weight;
    }

    /// <summary>
    /// Adds a slot for each entrant added since activation, so the loops that index this list by
    /// entrant count stay in range. The wrapper is changed in place, so the list entry updates
    /// without being reassigned.
    /// </summary>
    private void UpdateCachedPositions()
    {
        EntrantSystem entrantSystem = EntrantSystem.Instance();
        int numEntrants = EntrantSystem.Instance().GetEntrantCount();
        while (m_cachedVehiclePositions.Count < numEntrants)
        {
            m_cachedVehiclePositions.Add(new Engine.Tuple<bool, Vector3>(false, Vector3.zero));
        }
        // Just a size check
        int numCached = m_cachedVehiclePositions.Count;
        for (int i = 0; i < numEntrants; ++i)
        {
            // Safety against dynamic resizing
            if (i < numCached)
            {
                var entrant = entrantSystem.GetEntrant(i);
                var cachedWrapper = m_cachedVehiclePositions[i];
                if ((entrant != null) && (entrant.Vehicle != null) && entrant.Vehicle.IsValid)
                {
                    // GetVehiclePosition writes the position into the wrapper's second field and
                    // returns whether it can be used.
                    cachedWrapper.first = GetVehiclePosition(entrant, ref cachedWrapper.second);
                }
                else
                {
                    cachedWrapper.first = false;
                }
            }
        }
    }

    /// <summary>
    /// Every entrant's weight is added to the total, even one without a usable position. For
    /// example, two entrants of weight 1, one at (10,0,0) and one with no position, give a centre
    /// of (5,0,0).
    /// </summary>
    private Vector3 CalculateWeightedCentre()
    {
        float weights = 0;
        Vector3 focusPosition = new Vector3();
        // Work out the weighted centre

        EntrantSystem entrantSystem = EntrantSystem.Instance();
        var entrantCount = (entrantSystem != null) ? entrantSystem.GetEntrantCount() : 0;
        for (int i = 0; i < entrantCount; ++i)
        {
            var entrant = entrantSystem.GetEntrant(i);
            var cachedWrapper = m_cachedVehiclePositions[i];
            float weight = GetVehicleWeight(entrant);
            weights += weight;
            if ((entrant.Vehicle != null) && entrant.Vehicle.IsValid && cachedWrapper.first)
            {
                focusPosition += cachedWrapper.second * weight;
            }
        }
        if (weights > 0)
        {
            focusPosition /= weights;
        }
        return focusPosition;
    }

    /// <summary>
    /// Returns the vehicle's cached centre and true. For a destroyed vehicle in the
    /// EliminationRespawning state, the respawn state's position and its result are used instead.
    /// </summary>
    private bool GetVehiclePosition(GDEntrantObject entrant, ref Vector3 vehiclePosition)
    {
        bool usedCentre = true;
        vehiclePosition = entrant.Vehicle.CachedCentre;
        var playerFlow = entrant.PlayerFlow;
        if ((playerFlow != null) && (playerFlow.PlayerFlow.CurrentState == GameDesign.EPlayerFlowState.EliminationRespawning) && entrant.Vehicle.IsDestroyed)
        {
            PlayerFlowStateEliminationRespawning respawnState = playerFlow.PlayerFlow.GetState(GameDesign.EPlayerFlowState.EliminationRespawning) as PlayerFlowStateEliminationRespawning;
            if (respawnState != null)
            {
                usedCentre = respawnState.GetRespawnPosition(ref vehiclePosition);
            }
        }
        return usedCentre;
    }
}
