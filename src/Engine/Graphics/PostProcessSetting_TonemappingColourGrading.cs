using System;
using UnityEngine;

namespace Engine.Graphics
{
	[Serializable]
	public class PostProcessSetting_TonemappingColourGrading : PostProcessSetting
	{
		[Serializable]
		public class EyeAdaptationSettings
		{
			public bool Enabled;
			public bool ShowDebug;
			public float MiddleGrey = 0.5f;
			public float MinExposure = -3;
			public float MaxExposure = 3.0f;
			public float Speed = 1.5f;
		}

		[Serializable]
		public class TonemappingSettings
		{
			public bool Enabled;
			public PostProcessEffect_TonemappingColourGrading.ETonemapper Tonemapper = PostProcessEffect_TonemappingColourGrading.ETonemapper.eNeutral;
			public float Exposure = 1f; 
			/// <summary>
			/// Identity curve from (0,0) to (1,1) with unit tangents, so output equals input until
			/// edited.
			/// </summary>
			public AnimationCurve Curve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f)); // Apparently 1 is the default Unity curve in the docs but it's a linear one in the editor...
			/// <summary>
			/// Range only limits the inspector slider. Values written from script are not clamped.
			/// </summary>
			[Range(-0.09f, 0.1f)]
			public float NeutralBlackOut;
			[Range(-0.1f, 0.1f)]
			public float NeutralBlackIn = 0.02f;
			[Range(1.0f, 20.0f)]
			public float NeutralWhiteIn = 10.0f;
			[Range(1.0f, 19.0f)]
			public float NeutralWhiteOut = 10.0f;
			[Range(0.1f, 20.0f)]
			public float NeutralWhiteLevel = 5.3f;
			[Range(1.0f, 10.0f)]
			public float NeutralWhiteClip = 10.0f;
		}

		[Serializable]
		public class LUTSettings
		{
			public bool Enabled;
			public Texture Texture;
			[Range(0f, 1f)]
			public float Contribution = 1f;
		}

		[Serializable]
		public class ColourGradingBasicSettings
		{
			[Range(-2f, 2f)]
			public float TemperatureShift; // Color Temperature slider. Negative values = blue, positive values = red. No units.
			[Range(-2f, 2f)]
			public float Tint; // In Unity = Temperature, but this makes it consistent with Adobe "Avg Mean" colour grading tint. Twitchy Unity numbers otherwise. Range should be tint: -2 -2 (Add Green/Subtract Magenta: Add Magenta/Subtract Green) tint balance slider). Kind of like YCrCb chroma. No units.
			[Range(-0.5f, 0.5f)]
			public float Hue; // In Unity = Tint. Range should be -180 to +180. No units
			[Range(-1f, 1f)]
			public float Vibrance;
			[Range(0f, 2f)]
			public float Saturation = 1f;
			[Range(0f, 10f)]
			public float Value = 1f; // Putting Value after Vibrance and Saturation, but a better order may be to couple it just to Hue, like in a HSV colour picker. Also, Value doesn't exist in Adobe's stuff and is the same as exposure.
			[Range(0f, 2f)]
			public float Contrast = 1f;
			[Range(0.01f, 5f)]
			public float Gain = 1f; 
			[Range(0.01f, 5f)]
			public float Gamma = 1f;
		}

		[Serializable]
		public class ColourWheelsSettings
		{
			[ColorUsage(false)]
			public Color Shadows = Color.white;
			[ColorUsage(false)]
			public Color Midtones = Color.white;
			[ColorUsage(false)]
			public Color Highlights = Color.white;
		}

		[Serializable]
		public class ChannelMixerSettings
		{
			public int CurrentChannel; // Used only if enabled (which should only be in the editor)
			/// <summary>
			/// Identity mixer by default, so each channel passes through unchanged.
			/// </summary>
			public Vector3 RedChannel = new Vector3(1f, 0f, 0f);
			public Vector3 GreenChannel = new Vector3(0f, 1f, 0f);
			public Vector3 BlueChannel = new Vector3(0f, 0f, 1f);
		}

		[Serializable]
		public class CurvesSettings
		{
			/// <summary>
			/// Identity curves by default, so grading starts neutral.
			/// </summary>
			public AnimationCurve Master = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			public AnimationCurve Red = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			public AnimationCurve Green = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			public AnimationCurve Blue = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
		}

		[Serializable]
		public class ColourGradingSettings
		{
			public bool Enabled;
			public bool ShowDebug;
			public ColourGradingBasicSettings Basic = new ColourGradingBasicSettings();
			public ColourWheelsSettings ColourWheels = new ColourWheelsSettings();
			public ChannelMixerSettings ChannelMixer = new ChannelMixerSettings();
			public CurvesSettings Curves = new CurvesSettings();
		}

		public EyeAdaptationSettings EyeAdaptation = new EyeAdaptationSettings();
		public TonemappingSettings Tonemapping = new TonemappingSettings();
		public LUTSettings LUT = new LUTSettings();
		public ColourGradingSettings ColourGrading = new ColourGradingSettings();

        /// <summary>
        /// Force the settings dirty (for instance if anyone plays with them via script) to regenerate the internal LUT
        /// </summary>
        public bool Dirty
        {
            get
            {
                return m_dirty;
            }

            set
            {
                m_dirty = value;
            }
        }

        /// <summary>
        /// Force the tonemapper settings dirty (for instance if anyone plays with them via script) to regenerate the curve texture used internally
        /// </summary>
        public bool TonemapperDirty
        {
            get
            {
                return m_tonemapperDirty;
            }

            set
            {
                m_tonemapperDirty = value;
            }
        }

        /// <summary>
        /// Definitively, internal values... Any suggestions for other ways to do this? It's a bit clunky
        /// </summary>
        public Texture2D TonemapperCurve
        {
            get
            {
                return m_tonemapperCurve;
            }
            set
            {
                m_tonemapperCurve = value;
            }
        }

        public float TonemapperCurveRange
        {
            get
            {
                return m_tonemapperCurveRange;
            }
            set
            {
                m_tonemapperCurveRange = value;
            }
        }

        /// <summary>
        /// Null until CheckAndCreateInternalLUT runs. Callers cannot replace it.
        /// </summary>
        public RenderTexture InternalLUT
        {
            get
            {
                return m_internalLUT;
            }
        }

		/// <summary>
		/// Both dirty flags are raised so the LUT and curve are rebuilt on next use. Debug views
		/// are always switched off here.
		/// </summary>
		public override void Initialise()
		{
			// Reset and create LUT if necessary
			m_dirty = true;
			m_tonemapperDirty = true;

			EyeAdaptation.ShowDebug = false;
			ColourGrading.ShowDebug = false;

			// These could probably exists in tonemapping quality settings - not sure yet
            if (m_tonemapperCurve == null && Tonemapping.Tonemapper == PostProcessEffect_TonemappingColourGrading.ETonemapper.eCurve)
            {
				// Prefers a single-channel float format and falls back to RGB24 only when neither
				// RFloat nor RHalf is supported.
				TextureFormat format = TextureFormat.RGB24;
				if (SystemInfo.SupportsTextureFormat(TextureFormat.RFloat))
				{
					format = TextureFormat.RFloat;
				}
				else if (SystemInfo.SupportsTextureFormat(TextureFormat.RHalf))
				{
					format = TextureFormat.RHalf;
				}

				// 256 samples in one row, with no mipmaps and linear colour space.
				m_tonemapperCurve = new Texture2D(256, 1, format, false, true);
				m_tonemapperCurve.name = "Tonemapper Curve Texture";
				// Clamp stops samples at either end from wrapping round. Bilinear filtering
				// interpolates between the 256 entries.
				m_tonemapperCurve.wrapMode = TextureWrapMode.Clamp;
				m_tonemapperCurve.filterMode = FilterMode.Bilinear;
				m_tonemapperCurve.anisoLevel = 0;
				// DontSave keeps the texture out of saved scenes and out of unused-asset
				// unloading, so it lives until explicitly destroyed.
				m_tonemapperCurve.hideFlags = HideFlags.DontSave;
			}
		}

		/// <summary>
		/// Recreates the LUT when the GPU copy has been lost or the precision setting has changed.
		/// Only the height is compared, because the width is derived from it.
		/// </summary>
		public void CheckAndCreateInternalLUT(PostProcessQualitySetting_TonemappingColourGrading tonemappingQualitySetting)
		{
			int precision = (int)tonemappingQualitySetting.ColourGradingPrecision;
            if (m_internalLUT != null)
            {
				if ((!m_internalLUT.IsCreated() || m_internalLUT.height != precision))
				{
					// DestroyImmediate frees the old texture now rather than at the end of the
					// frame, before the replacement is allocated.
					UnityEngine.Object.DestroyImmediate(m_internalLUT);
					m_internalLUT = null;
				}
			}

			if (m_internalLUT == null)
			{
				// Width is precision squared, so precision 32 gives 1024x32. No depth buffer and 8
				// bits per channel.
				m_internalLUT = new RenderTexture(precision * precision, precision, 0, RenderTextureFormat.ARGB32);
				m_internalLUT.name = "Internal LUT";
				m_internalLUT.filterMode = FilterMode.Bilinear;
				m_internalLUT.anisoLevel = 0;
				m_internalLUT.hideFlags = HideFlags.DontSave;
			}
		}

        private Texture2D m_tonemapperCurve;
        private float m_tonemapperCurveRange;
        private RenderTexture m_internalLUT;
        /// <summary>
        /// Both start true so the first frame always builds the LUT and curve.
        /// </summary>
        private bool m_dirty = true;
        private bool m_tonemapperDirty = true;
	}
}
