/*
 * Moves one object along the contraption's path spline on fixed updates. StartTransportation
 * records the object's offset from the spline start, and StartMotion turns spline length and speed
 * into a countdown. Each step, UpdatePosition maps the elapsed fraction through the position and
 * offset curves, blends the object toward that driven point, and measures velocity from the
 * object's position before the move. StopTransportation snaps the object to the end, lets the base
 * release it, then sets its final rotation and velocity according to the exit-speed mode. The base
 * GDTransporter decides state changes and calls OnFixedUpdateTransportation.
 */
using Engine;
using UnityEngine;

namespace GameDesign
{

    public class GDSplineTransporter : GDTransporter
    {
        #region Data

        /// <summary>
        /// Set in Initialise with "as", so it is null if the contraption given is not the spline
        /// kind.
        /// </summary>
        GDContraptionSplineTransporterObject   m_transporterContraption;

        /// <summary>
        /// Seconds of motion left. It counts down only in the Motion state.
        /// </summary>
        float                                  m_motionCountdownTimer;
        float                                  m_motionDuration;

        /// <summary>
        /// Counts down from InitialLerpDuration in every state. While it is above 0, UpdatePosition
        /// blends the offset.
        /// </summary>
        float                                  m_initialLerpCountdownTimer;
        /// <summary>
        /// The object's offset from the spline start at pickup, used as the target of the initial
        /// blend.
        /// </summary>
        Vector3                                m_initialOffset;
        Vector3                                m_currentOffset;

        Vector3                                m_previousPosition;
        /// <summary>
        /// Velocity measured over a fixed step, used on exit in Automatic mode.
        /// </summary>
        Vector3                                m_currentVelocity;

        #endregion
        #region Public Functions

        public override void Initialise( GDContraptionTransporterObject contraption )
        {
            base.Initialise( contraption );

            m_transporterContraption = contraption as GDContraptionSplineTransporterObject;
        }

        public override void StartTransportation( GDObject obj )
        {
            // The base may call StartMotion from inside this call, before the fields below are
            // set. StartMotion reads only the spline and the asset, so it does not depend on them.
            base.StartTransportation( obj );

            GDContraptionSplineTransporter transporterAsset = m_transporterContraption.TransporterAsset;
            // The blend timer restarts for each new object.
            m_initialLerpCountdownTimer = transporterAsset.InitialLerpDuration;

            // The offset is taken relative to the spline start. An object picked up 1 unit above
            // the start therefore travels about 1 unit above the path, scaled by the offset curve.
            m_currentOffset             = m_object.CachedPosition - m_transporterContraption.PathSpline.GetStart();
            m_initialOffset             = m_currentOffset;

            m_previousPosition          = m_object.CachedPosition;
        }

        public override void StartMotion( double startTime, float ejectionDelay = 0 )
        {
            base.StartMotion( startTime, ejectionDelay );

            GDContraptionSplineTransporter transporterAsset = m_transporterContraption.TransporterAsset;

            float splineLength = m_transporterContraption.PathSpline.GetLength();

            // Example: a 40-unit spline at BaseSpeed 20 takes 2 s and ends at startTime + 2. If
            // startTime was 0.5 s ago, 1.5 s remain. If the end has already passed, the duration
            // is 0 and the next Motion step jumps to the end.
            double motionDuration = splineLength / transporterAsset.BaseSpeed;
            double motionEndTime = m_startTime + motionDuration;
            m_motionDuration         = Mathf.Max( (float)(motionEndTime - GameTime.Time), 0.0f );
            m_motionCountdownTimer    = m_motionDuration;
        }

        public override void StopTransportation( bool force = false )
        {
            // Kept in a local because base.StopTransportation clears m_object.
            GDObject thisObject = m_object;

            // Snaps the object to the spline end; this also refreshes m_currentVelocity from the
            // latest movement.
            UpdatePosition( 1.0f );

            if( force )
            {
                // A forced stop first refreshes the cached transform from the rigid body, whose
                // position UpdatePosition writes directly.
                thisObject.UpdateCachedTransformFromRigidBody();
            }

            // The base runs OnStopTransportation, lifts FreezeProgress and clears m_object. The
            // force flag is not passed on.
            base.StopTransportation();

            GDContraptionSplineTransporter transporterAsset = m_transporterContraption.TransporterAsset;
            float splineLength = m_transporterContraption.PathSpline.GetLength();

            Rigidbody rigidBody = thisObject.GetRigidBody();
            GenericTransform newTransform = GenericTransform.Identity;


            // The final transform starts from the rigid body's pose when there is one, and
            // otherwise from the cached transform.
            if( rigidBody != null )
            {
                newTransform.Position = rigidBody.position;
                newTransform.Rotation = rigidBody.rotation;
            }
            else
            {
                newTransform.Position = thisObject.CachedPosition;
                newTransform.Rotation = thisObject.CachedRotation;
            }

            if( transporterAsset.ExitSpeedMode == GDContraptionSplineTransporter.EExitSpeedMode.Automatic )
            {
                if( transporterAsset.AlignToVelocityOnExit && m_currentVelocity != Vector3.zero )
                {
                    // LookRotation needs a non-zero direction; the measured velocity is zero if
                    // the object did not move during the last step, and it then keeps its facing.
                    newTransform.Rotation = Quaternion.LookRotation( m_currentVelocity, newTransform.Up );
                }
            }
            else
            {
                // Custom mode takes the direction from ExitDirectionNode's rotation if it is
                // assigned, otherwise from the spline tangent at the end. The velocity becomes
                // ExitSpeed times that direction, so 10 gives 10 units/s forward.
                Vector3 forward;

                if( m_transporterContraption.ExitDirectionNode != null )
                {
                    newTransform.Rotation = m_transporterContraption.ExitDirectionNode.transform.rotation;

                    forward = newTransform.Rotation * Vector3.forward;
                }
                else
                {
                    // Passing the full length asks for the tangent at the end of the spline,
                    // measured by distance as in UpdatePosition.
                    forward = m_transporterContraption.PathSpline.GetTangent( splineLength );
                    newTransform.Rotation = Quaternion.LookRotation( forward, newTransform.Up );
                }

                Vector3 exitSpeed = transporterAsset.ExitSpeed * forward;

                m_currentVelocity = exitSpeed;
            }

            // Velocity is applied only to rigid bodies; an object without one receives only the
            // transform.
            if( rigidBody != null )
            {
                rigidBody.velocity = m_currentVelocity;
            }

            GDContext context = m_transporterContraption.Context;
            thisObject.SetTransform( newTransform, ref context );
        }

        public override void OnFixedUpdateTransportation()
        {
            // PreMotion holds the object at the spline start (tween 0) and PostMotion holds it at
            // the end. Both still pull it by the motion constraint and run down the blend timer.
            switch( m_state )
            {
                case EState.PreMotion:
                    UpdatePosition( 0.0f );

                    m_initialLerpCountdownTimer = Mathf.Max( 0.0f, m_initialLerpCountdownTimer - Time.fixedDeltaTime );
                    break;

                case EState.Motion:
                {
                    float currentSplineTween;

                    // A zero duration means the motion end time has already passed, so the object
                    // goes straight to the end.
                    if( m_motionDuration == 0.0f )
                    {
                        currentSplineTween = 1.0f;
                    }
                    else
                    {
                        // The elapsed fraction: with 0.5 s left of 2 s, the tween is 0.75.
                        currentSplineTween = 1.0f - (m_motionCountdownTimer / m_motionDuration);
                    }

                    // At 1 the object snaps to the end and the base StopMotion either enters
                    // PostMotion or ends transportation.
                    if( currentSplineTween >= 1 )
                    {
                        UpdatePosition( 1.0f );

                        StopMotion();
                    }
                    else
                    {
                        // The tween passed below was computed before this decrement.
                        m_motionCountdownTimer -= Time.fixedDeltaTime;

                        UpdatePosition( currentSplineTween );

                        m_initialLerpCountdownTimer = Mathf.Max( 0.0f, m_initialLerpCountdownTimer - Time.fixedDeltaTime );
                    }
                }
                    break;

                case EState.PostMotion:
                    UpdatePosition( 1.0f );

                    m_initialLerpCountdownTimer = Mathf.Max( 0.0f, m_initialLerpCountdownTimer - Time.fixedDeltaTime );
                    break;
            }
        }

        private void UpdatePosition( float currentSplineTween )
        {
            GDContraptionSplineTransporter transporterAsset = m_transporterContraption.TransporterAsset;
            float splineLength = m_transporterContraption.PathSpline.GetLength();

            // PositionCurve remaps normalised time to a fraction of the spline length. The default
            // curve is linear.
            float alphaLinear = transporterAsset.PositionCurve.Evaluate( currentSplineTween );

            float splinePos = splineLength * alphaLinear;
            Vector3 splinePosition = m_transporterContraption.PathSpline.GetPosition( splinePos );

            Vector3 currentPosition = m_object.CachedPosition;

            float offsetAlpha = transporterAsset.OffsetCurve.Evaluate( currentSplineTween );

            float alpha = 1.0f;

            // During the initial blend, the current offset is pulled from the object's actual
            // offset toward the recorded one, which smooths the pickup.
            if( m_initialLerpCountdownTimer > 0.0f )
            {
                // Alpha ramps from 0 to 1 over InitialLerpDuration: with 0.25 s left of 1 s, it is
                // 0.75.
                alpha = 1.0f - m_initialLerpCountdownTimer / transporterAsset.InitialLerpDuration;

                Vector3 oldOffsetRaw = currentPosition - splinePosition;

                // Dividing by offsetAlpha undoes the scaling applied below, so the blend works on
                // the unscaled offset. When the curve is 0 the division is skipped and the
                // previous offset is kept.
                if( offsetAlpha > 0.0f )
                {
                    Vector3 oldOffset = oldOffsetRaw / offsetAlpha;

                    m_currentOffset = Vector3.Lerp( oldOffset, m_initialOffset, alpha );
                }
            }

            // Vector3.Lerp clamps its factor to 0–1, so this scales the offset by the curve, and
            // curve values above 1 act as 1.
            Vector3 localOffset = Vector3.Lerp( Vector3.zero, m_currentOffset, offsetAlpha );
            Vector3 drivenPosition = splinePosition + localOffset;

            // MotionConstraint sets how far toward the driven point the object moves this step. At
            // 0.9 it closes 90% of the gap.
            Vector3 newPosition = Vector3.Lerp( currentPosition, drivenPosition, transporterAsset.MotionConstraint );

            Rigidbody rigidBody = m_object.GetRigidBody();
            if( rigidBody != null )
            {
                // A rigid body is moved by setting its position directly; other objects go through
                // SetTransform with their own context.
                rigidBody.position = newPosition;
            }
            else
            {
                GenericTransform currentTransform = new GenericTransform( m_object );
                currentTransform.Position = newPosition;

                GDContext context = m_object.Context;
                m_object.SetTransform( currentTransform, ref context );
            }

            // This uses the position read before this move, so the velocity reflects the previous
            // step's movement. For example, 0.2 units over a 0.02 s step gives 10 units/s.
            m_currentVelocity  = (currentPosition - m_previousPosition) / Time.fixedDeltaTime;
            m_previousPosition = currentPosition;
        }

        #endregion

        #region Debug

        public override void DebugDraw()
        {
            base.DebugDraw();

            // The guard avoids dividing by zero before StartMotion has set a duration.
            if( m_motionDuration > 0.0f )
            {
                float currentSplineTween = 1.0f - m_motionCountdownTimer / m_motionDuration;

                Vector3 splinePosition = m_transporterContraption.PathSpline.GetPosition( currentSplineTween );
            }
        }

        #endregion
    }
}
