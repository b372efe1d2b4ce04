/*
 * Fades the emission colour of an objective base between an off colour and an on colour, following
 * whether the linked contraption is in its base. Update checks the renderer, its material, a
 * LevelFlow instance that is not in its Invalid state, and a valid contraption. Any failed check
 * sets m_firstUpdate, so the next frame that passes re-initialises by snapping straight to the
 * colour for the current state. UpdateEmissiveProperty then runs a four-state machine that blends
 * over m_animDuration. When the target flips partway through a blend, the machine mirrors the
 * timer. m_cachedMaterial lets it reapply the steady colour if the renderer's material changes.
 */
using UnityEngine;
using Gameplay;
using GameDesign;
using Engine;

namespace Art
{
    public class GameObjectiveBaseAnimator : MonoBehaviour
    {
        private enum EState
        {
            Off,
            TransitionOn,
            On,
            TransitionOff,
        }

        [SerializeField]
        private Renderer m_objectiveBaseRenderer;
        [SerializeField]
        [ColorUsage(true, true, 0f, 8f, 0.125f, 3f)]
        private Color m_stateOnEmissionColor;
        [SerializeField]
        [ColorUsage(true, true, 0f, 8f, 0.125f, 3f)]
        private Color m_stateOffEmissionColor;
        [SerializeField]
        private float m_animDuration = 1f;

        [SerializeField]
        private GDContraptionObjectiveObject m_objectiveContraption;

        private Material m_cachedMaterial;
        private EState m_state;
        private float m_animTimer;
        /// <summary>
        /// Starts true so the first frame that passes every check snaps to the correct colour
        /// instead of animating from the Off default.
        /// </summary>
        private bool m_firstUpdate = true;

        private void Update()
        {
            LevelFlow lvl = LevelFlow.Instance();
            if (m_objectiveBaseRenderer != null &&
                m_objectiveBaseRenderer.material != null &&
                lvl != null && lvl.CurrentState != ELevelFlowState.Invalid)
            {
                if (m_objectiveContraption != null && m_objectiveContraption.IsValid)
                {
                    if (m_firstUpdate)
                    {
                        Initialise();
                        m_firstUpdate = false;
                    }

                    UpdateEmissiveProperty();
                }
                else
                {
                    // A contraption that is missing or invalid forces a fresh snap once it becomes
                    // valid again, so the colour never animates from stale state.
                    m_firstUpdate = true;
                }
            }
            else
            {
                m_firstUpdate = true;
            }
        }

        private void Initialise()
        {
            Color color;
            switch (m_objectiveContraption.CurrentState)
            {
                case GDContraptionObjectiveObject.EState.eInBase:
                    m_state = EState.On;
                    color = m_stateOnEmissionColor;
                    break;
                default:
                    m_state = EState.Off;
                    color = m_stateOffEmissionColor;
                    break;
            }

            SetEmissiveColor(color);
            // Remembers which material instance holds the colour, so the steady states can tell
            // when the renderer's material has been replaced.
            m_cachedMaterial = m_objectiveBaseRenderer.material;
        }

        private void UpdateEmissiveProperty()
        {
            switch (m_state)
            {
                case EState.Off:
                    if (m_objectiveContraption.CurrentState == GDContraptionObjectiveObject.EState.eInBase)
                    {
                        m_state = EState.TransitionOn;
                        m_animTimer = 0f;
                    }
                    else if (m_objectiveBaseRenderer.material != m_cachedMaterial)
                    {
                        SetEmissiveColor(m_stateOffEmissionColor);
                        m_cachedMaterial = m_objectiveBaseRenderer.material;
                    }
                    break;
                case EState.On:
                    if (m_objectiveContraption.CurrentState != GDContraptionObjectiveObject.EState.eInBase)
                    {
                        m_state = EState.TransitionOff;
                        m_animTimer = 0f;
                    }
                    else if (m_objectiveBaseRenderer.material != m_cachedMaterial)
                    {
                        SetEmissiveColor(m_stateOnEmissionColor);
                        m_cachedMaterial = m_objectiveBaseRenderer.material;
                    }
                    break;
                case EState.TransitionOn:
                    m_animTimer += Time.deltaTime;

                    float timeValue = GenericUtils.Clamp(m_animTimer / m_animDuration, 0f, 1f);
                    Color color = Color.Lerp(m_stateOffEmissionColor, m_stateOnEmissionColor, timeValue);

                    // Finishing wins over a reversal on the same frame; the lerped colour is still
                    // written below before the state changes.
                    if (timeValue >= 1f)
                    {
                        m_state = EState.On;
                        m_animTimer = 0f;
                    }
                    else if (m_objectiveContraption.CurrentState != GDContraptionObjectiveObject.EState.eInBase)
                    {
                        m_state = EState.TransitionOff;
                        // Mirroring the timer keeps the colour continuous. For example, with a
                        // duration of 1 and a timer of 0.3, TransitionOff starts at 0.7, and its
                        // lerp at 1 - 0.7 = 0.3 gives the same colour.
                        m_animTimer = (m_animDuration - m_animTimer);
                    }

                    SetEmissiveColor(color);
                    break;
                case EState.TransitionOff:
                    m_animTimer += Time.deltaTime;
            
                    float animTimeValue = GenericUtils.Clamp(m_animTimer / m_animDuration, 0f, 1f);
                    // The blend weight is inverted, so this runs from the on colour back to the
                    // off colour as the timer grows.
                    Color animColor = Color.Lerp(m_stateOffEmissionColor, m_stateOnEmissionColor, 1f - animTimeValue);

                    if (animTimeValue >= 1f)
                    {
                        m_state = EState.Off;
                        m_animTimer = 0f;
                    }
                    else if (m_objectiveContraption.CurrentState == GDContraptionObjectiveObject.EState.eInBase)
                    {
                        m_state = EState.TransitionOn;
                        m_animTimer = (m_animDuration - m_animTimer);
                    }

                    SetEmissiveColor(animColor);
                    break;
            }
        }

        private void SetEmissiveColor(Color color)
        {
            if (m_objectiveBaseRenderer != null && m_objectiveBaseRenderer.material != null)
            {
                m_objectiveBaseRenderer.material.SetColor("_EmissionColor", color);
            }
        }
    }
}
