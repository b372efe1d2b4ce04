/*
 * Serializable temporal anti-aliasing tuning values with field defaults; sharpen starts at zero.
 */
using System;
using UnityEngine;

namespace Engine.Graphics
{
	[Serializable]
	public class PostProcessSetting_TemporalAntiAliasing : PostProcessSetting
	{
		public float sharpen;
		public float jitterSpread = 0.7f;
		public float stationaryBlending = 0.98f;
		public float motionBlending = 0.8f;
		public float motionAmplification = 30f;

		/// <summary>
		/// Left empty because these plain fields need no textures or dirty flags built.
		/// </summary>
		public override void Initialise()
		{
		}
	}
}
