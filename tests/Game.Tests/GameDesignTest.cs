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
            GDActionArray array = new GDActionArray(actions.Length);
            for (int i = 0; i < actions.Length; i++)
            {
                array[i] = actions[i];
            }
            return array;
        }

        protected GameDesignTest()
        {
            GameManager.LoadRootScene(true);
        }

        /// <summary>
        /// A game-design object of that kind, woken at the position, given to the owner.
        /// </summary>
        protected static T Spawn<T>(string name, GDObjectType type, Vector3 position, GDEntrantObject owner = null, GDObjectCategory category = 0) where T : GDObject
        {
            GameObject go = Inactive(name);
            go.transform.position = position;
            T obj = go.AddComponent<T>();
            SetField(obj, "m_objectType", type);
            SetField(obj, "m_objectCategory", category);
            go.SetActive(true);
            obj.SetOwner(owner);
            return obj;
        }

        protected static GDObject Spawn(string name, GDObjectType type, Vector3 position, GDEntrantObject owner = null, GDObjectCategory category = 0)
        {
            return Spawn<GDObject>(name, type, position, owner, category);
        }

        /// <summary>
        /// A design asset with its fields set as in the inspector.
        /// </summary>
        protected static T Asset<T>(params object[] fields) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            for (int i = 0; i < fields.Length; i += 2)
            {
                SetField(asset, (string)fields[i], fields[i + 1]);
            }
            return asset;
        }

        protected static GDConditionArray Conditions(params GDCondition[] conditions)
        {
            GDConditionArray array = new GDConditionArray(conditions.Length);
            for (int i = 0; i < conditions.Length; i++)
            {
                array[i] = conditions[i];
            }
            return array;
        }
    }
}
