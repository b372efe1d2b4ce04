/*
 * Abstract base for cooldown assets, which are registered as game assets. Each subclass builds a
 * per-weapon runtime instance through CreateInstance; the asset holds the settings and the
 * instance holds the changing state.
 */
using Engine;

namespace GameDesign
{

    [GameAsset( 8, Category = "GameDesignCooldown", PrefixWithType = true, RemovePrefix = "GDCooldown" )]
    [DebugLogOptions( 0xFFE322, typeof( GDCooldown ),
        ShowLog             = DebugEntryManager.ShowLogMode.On,
        ShowTimeStamp       = false,
        ShowHierarchyIndicator = false,
        ShowPropertyLayout  = true 
    )]
    public abstract class GDCooldown : GDElement
    {
        /// <summary>
        /// The owner passed here becomes the weapon component that the returned instance reads.
        /// </summary>
        public abstract GDCooldownInstance CreateInstance( GDWeaponComponent owner );
    }

}
