/*
 * Checks how the tonemapping and colour grading setting builds its textures. The curve texture is
 * created only for the curve tonemapper and is kept across later Initialise calls. The internal
 * LUT is sized by the quality's colour grading precision and rebuilt when that precision changes.
 */
using Engine.Graphics;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class GraphicsSettingsTests : EngineTest
    {
        [Fact]
        public void CurveTonemapperGetsItsCurveTexture()
        {
            PostProcessSetting_TonemappingColourGrading neutral = new PostProcessSetting_TonemappingColourGrading();
            neutral.Initialise();
            // The default tonemapper gets no curve texture.
            Assert.Null(neutral.TonemapperCurve);

            PostProcessSetting_TonemappingColourGrading setting = new PostProcessSetting_TonemappingColourGrading();
            setting.Tonemapping.Tonemapper = PostProcessEffect_TonemappingColourGrading.ETonemapper.eCurve;
            setting.EyeAdaptation.ShowDebug = true;
            setting.Initialise();

            Texture2D curve = setting.TonemapperCurve;
            Assert.Equal(256, curve.width);
            Assert.Equal(1, curve.height);
            Assert.Equal(TextureFormat.RFloat, curve.format);
            // Initialise also turns off the eye adaptation debug flag and marks the setting dirty.
            Assert.False(setting.EyeAdaptation.ShowDebug);
            Assert.True(setting.Dirty);

            setting.Initialise();
            // A second Initialise reuses the same texture.
            Assert.Same(curve, setting.TonemapperCurve);
        }

        [Fact]
        public void InternalLutFollowsThePrecision()
        {
            PostProcessSetting_TonemappingColourGrading setting = new PostProcessSetting_TonemappingColourGrading();
            PostProcessQualitySetting_TonemappingColourGrading quality = new PostProcessQualitySetting_TonemappingColourGrading();

            setting.CheckAndCreateInternalLUT(quality);
            RenderTexture lut = setting.InternalLUT;
            // The default precision gives a 256 by 16 LUT.
            Assert.Equal(256, lut.width);
            Assert.Equal(16, lut.height);
            setting.CheckAndCreateInternalLUT(quality);
            // With the same quality the LUT is kept, not rebuilt.
            Assert.Same(lut, setting.InternalLUT);

            quality.ColourGradingPrecision = PostProcessEffect_TonemappingColourGrading.EColourGradingPrecision.eHigh;
            setting.CheckAndCreateInternalLUT(quality);

            // Unity's overloaded == reports a destroyed object as null, so the old LUT has been
            // destroyed and a 1024 by 32 one built for high precision.
            Assert.True(lut == null);
            Assert.Equal(1024, setting.InternalLUT.width);
            Assert.Equal(32, setting.InternalLUT.height);
        }
    }
}
