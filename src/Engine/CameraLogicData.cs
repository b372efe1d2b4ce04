using UnityEngine;

namespace Engine
{
    /// <summary>
    /// What a camera logic works out each frame: the camera's pose, the pose the audio listener
    /// hears from, and the lens. Held by value, so a copy keeps the values of its moment.
    /// </summary>
    public struct CameraLogicData
    {
        public GenericTransform Transform;
        public GenericTransform AudioTransform;
        public float FieldOfView;
        public float NearClip;
        public float FarClip;

        /// <summary>
        /// The data weight of the way from one to the other: positions and lens values
        /// interpolated, rotations turned along the shorter arc (weight 0 gives from, 1 gives to).
        /// </summary>
        public static CameraLogicData Blend(CameraLogicData from, CameraLogicData to, float weight)
        {
            CameraLogicData blended = to;
            blended.Transform.Position = Vector3.Lerp(from.Transform.Position, to.Transform.Position, weight);
            blended.Transform.Rotation = Quaternion.Slerp(from.Transform.Rotation, to.Transform.Rotation, weight);
            blended.AudioTransform.Position = Vector3.Lerp(from.AudioTransform.Position, to.AudioTransform.Position, weight);
            blended.AudioTransform.Rotation = Quaternion.Slerp(from.AudioTransform.Rotation, to.AudioTransform.Rotation, weight);
            blended.FieldOfView = Mathf.Lerp(from.FieldOfView, to.FieldOfView, weight);
            blended.NearClip = Mathf.Lerp(from.NearClip, to.NearClip, weight);
            blended.FarClip = Mathf.Lerp(from.FarClip, to.FarClip, weight);
            return blended;
        }
    }
}
