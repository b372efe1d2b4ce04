namespace GameDesign
{
    using Engine;
    using UnityEngine;

    /// <summary>
    /// An action that is a abstract class for all actions
    /// </summary>
    /// <example> Examples of actions include:
    /// <list type="bullet">
    /// <item><description> Apply damage to a GDObject </description></item>
    /// <item><description> Fire a projectile </description></item>
    /// <item><description> Spawn a deployable </description></item>
    /// <item><description> Modify an object state </description></item>
    /// </list>
    /// </example>
    [GameAsset(8,Category = "GameDesignAction",PrefixWithType = true, RemovePrefix = "GDAction"), DebugLogOptions(0x43E0DC, typeof(GDAction), ShowLog = DebugEntryManager.ShowLogMode.On, ShowTimeStamp = false, ShowHierarchyIndicator=false, ShowPropertyLayout = true)]
    public abstract class GDAction : GDElement
    {
        /// <summary>
        /// Actions may change the context for actions they run themselves, and are expected to put
        /// back any field they change, as the actions here do with CurrentTarget and CurrentObject.
        /// </summary>
        public abstract void Execute(ref GDContext context);
    }
}
