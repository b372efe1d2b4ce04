using UnityEngine;

namespace Engine.Graphics
{
	/// <summary>
	/// Handles tonemapping/colour grading post process variables which must be set up in code
	/// </summary>
	public class PostProcessQualitySetting_TonemappingColourGrading : PostProcessQualitySetting
	{
		public bool ColourGradingUseDithering;
		public bool ColorGradingEnabled = true;
		/// <summary>
		/// Its integer value is the internal LUT's height, and its square is the width, for example
		/// 16 gives 256x16.
		/// </summary>
		public PostProcessEffect_TonemappingColourGrading.EColourGradingPrecision ColourGradingPrecision = PostProcessEffect_TonemappingColourGrading.EColourGradingPrecision.eNormal;
	}
}
