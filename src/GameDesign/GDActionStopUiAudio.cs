/*
 * Stops each UI audio event whose name hash the base class prepared, looking events up in the
 * shared UI audio cache.
 */
using UI;
using Engine;
using Engine.Audio;

namespace GameDesign
{
    public class GDActionStopUiAudio : GDActionUiAudioBase
    {
        public override void Execute(ref GDContext context)
        {
            UiAudioEventCache cache = GameAssetSystem.GetAsset<UiAudioEventCache>();

            // The hash array is null before OnEnable or after OnDisable; the count is then zero.
            int numEvents = m_eventNameHashes != null ? m_eventNameHashes.Length : 0;

            for (int i = 0; i < numEvents; i++)
            {
                SoundEvent soundEvnt = cache.GetSoundEvent(m_eventNameHashes[i]);

                // Hashes with no matching event are skipped.
                if (soundEvnt != null)
                {
                    soundEvnt.Stop(true);
                }
            }
        }
    }
}
