using Engine;
using GameDesign;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Starts the root as the program does, so that game-design objects register with its module.
    /// </summary>
    public abstract class GameDesignTest : EngineTest
    {
        /// <summary>
        /// Counts its runs and keeps the last context, to time the actions that run others.
        /// </summary>
        protected class CountingAction : GDPhysicalAction
        {
            public int Count;
            public GDContext Last;
            public Vector3 ObjectPosition;

            public override void Execute(ref GDContext context)
            {
                Count++;
                Last = context;
                ObjectPosition = context.CurrentObject != null ? context.CurrentObject.transform.position : Vector3.zero;
            }
        }

        protected static CountingAction Counter()
        {
            return ScriptableObject.CreateInstance<CountingAction>();
        }

        protected static GDActionArray Actions(params GDAction[] actions)
        {
            return Items<GDActionArray>(actions);
        }

        protected GameDesignTest()
        {
            GameManager.LoadRootScene(true);
        }

        /// <summary>
        /// A game-design object of that kind, woken at the position, given to the owner; build adds its other components before it wakes.
        /// </summary>
        protected static T Spawn<T>(string name, GDObjectType type, Vector3 position, GDEntrantObject owner = null, GDObjectCategory category = 0, System.Action<GameObject> build = null) where T : GDObject
        {
            GameObject go = Inactive(name);
            go.transform.position = position;
            T obj = go.AddComponent<T>();
            SetField(obj, "m_objectType", type);
            SetField(obj, "m_objectCategory", category);
            if (build != null)
            {
                build(go);
            }
            go.SetActive(true);
            obj.SetOwner(owner);
            return obj;
        }

        protected static GDObject Spawn(string name, GDObjectType type, Vector3 position, GDEntrantObject owner = null, GDObjectCategory category = 0, System.Action<GameObject> build = null)
        {
            return Spawn<GDObject>(name, type, position, owner, category, build);
        }

        /// <summary>
        /// A design asset with its fields set as in the inspector.
        /// </summary>
        protected static T Asset<T>(params object[] fields) where T : ScriptableObject
        {
            return Set(ScriptableObject.CreateInstance<T>(), fields);
        }

        protected static GDConditionArray Conditions(params GDCondition[] conditions)
        {
            return Items<GDConditionArray>(conditions);
        }
    }
}
