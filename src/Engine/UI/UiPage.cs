using System;
using System.Collections.Generic;
using System.Reflection;
using Player;
using UnityEngine;

namespace Engine.UI
{
    /// <summary>
    /// A page of the UI, run by its system: Initialise once, then Open each time it is shown,
    /// GameUpdate every frame and GameHandleInput per player while it is on, Close when another
    /// page takes over and Deactivate when it has gone. The page keeps a selection among its
    /// widgets and a current set of actions; its [UiActionable] handlers are reached by name.
    /// </summary>
    public abstract class UiPage : MonoBehaviour
    {
        public enum EState
        {
            eState_Off,
            eState_On,
        }

        /// <summary>
        /// The name of the action set SetActions() picks.
        /// </summary>
        public const string c_defaultActions = "default";

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_handlers = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>
        /// The page's action sets, as its view gives them.
        /// </summary>
        public List<UiActionSet> m_actionSets = new List<UiActionSet>();

        protected EState m_state = EState.eState_Off;

        /// <summary>
        /// True while the move that opens or closes the page is a Forward, false for a Back.
        /// </summary>
        protected bool m_isTransitionForward;

        protected UiSelectable m_currentSelected;

        private UiActionSet m_currentActions;

        public EState State
        {
            get { return m_state; }
        }

        public UiSelectable CurrentSelectable
        {
            get { return m_currentSelected; }
        }

        /// <summary>
        /// The action set in use, or null when the page has none of the name asked for.
        /// </summary>
        public UiActionSet CurrentActions
        {
            get { return m_currentActions; }
        }

        public abstract int GetPageId();

        public virtual bool IsPauseable()
        {
            return false;
        }

        /// <summary>
        /// The camera the page is seen with: the game's, unless the page shows a scene of its own.
        /// </summary>
        public virtual CameraID GetCameraId()
        {
            return CameraID.GameCamera0;
        }

        /// <summary>
        /// Called by the page's system before a move opens or closes it.
        /// </summary>
        public void SetTransitionDirection(bool forward)
        {
            m_isTransitionForward = forward;
        }

        /// <summary>
        /// Called once, when the system takes the page.
        /// </summary>
        public virtual void Initialise()
        {
        }

        /// <summary>
        /// Shows the page, with its default actions; the selection comes back to where it was,
        /// or to the first widget that can take it.
        /// </summary>
        public virtual void Open(UiPage originatorPage)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            m_state = EState.eState_On;
            if (m_currentSelected == null || !CanSelect(m_currentSelected))
            {
                List<UiSelectable> selectables = GetSelectables();
                SetSelected(selectables.Count > 0 ? selectables[0] : null, false);
            }
            SetActions();
        }

        /// <summary>
        /// Starts leaving the page for the causative page (null when none).
        /// </summary>
        public virtual void Close(UiPage causativePage, bool force = false)
        {
            m_state = EState.eState_Off;
        }

        /// <summary>
        /// Ends leaving: the page is hidden, unless it was opened again meanwhile.
        /// </summary>
        public virtual void Deactivate()
        {
            if (m_state == EState.eState_Off && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }
        }

        public virtual void GameUpdate(UiTimeDelta timeDelta)
        {
        }

        /// <summary>
        /// The persona's input of this frame: first to the selected widget, then up and down move
        /// the selection, else the first action of the current set whose input was given runs.
        /// </summary>
        public virtual void GameHandleInput(Persona persona)
        {
            if (m_currentSelected != null && m_currentSelected._HandleInput(persona))
            {
                return;
            }
            if (UiInput.WasPressed(persona, UiInput.EInputType.Up))
            {
                MoveSelection(-1);
                return;
            }
            if (UiInput.WasPressed(persona, UiInput.EInputType.Down))
            {
                MoveSelection(1);
                return;
            }
            if (m_currentActions == null)
            {
                return;
            }
            for (int i = 0; i < m_currentActions.m_actions.Count; ++i)
            {
                UiActionSet.Action action = m_currentActions.m_actions[i];
                if (UiInput.WasPressed(persona, action.m_input))
                {
                    InvokeAction(action.m_handler);
                    return;
                }
            }
        }

        /// <summary>
        /// Moves the page's selection to the item, one of the page's widgets or null. Without
        /// force a greyed-out item is refused. True when the selection changed.
        /// </summary>
        public bool SetSelected(UiSelectable item, bool force = true)
        {
            if (item != null && (item.GetOwnerPage() != this || (!force && !item.interactable)))
            {
                return false;
            }
            if (item == m_currentSelected)
            {
                return false;
            }
            UiSelectable old = m_currentSelected;
            m_currentSelected = item;
            if (old != null)
            {
                old.OnDeselect(force);
            }
            if (item != null)
            {
                item.OnSelect(force);
            }
            return true;
        }

        /// <summary>
        /// Moves the selection of the player (id) to the item; pages with one cursor per player
        /// keep their own, the others have the one selection of the page.
        /// </summary>
        public virtual bool SetSelected(int id, UiSelectable item, bool force = true)
        {
            return SetSelected(item, force);
        }

        /// <summary>
        /// The default action set.
        /// </summary>
        protected void SetActions()
        {
            SetActions(c_defaultActions);
        }

        protected void SetActions(string name)
        {
            SetActions(HashUtils.HashString(name));
        }

        /// <summary>
        /// The set whose name has that hash becomes current; none when the page has no such set.
        /// </summary>
        protected void SetActions(int nameHash)
        {
            m_currentActions = null;
            for (int i = 0; i < m_actionSets.Count; ++i)
            {
                if (HashUtils.HashString(m_actionSets[i].m_name) == nameHash)
                {
                    m_currentActions = m_actionSets[i];
                    return;
                }
            }
        }

        /// <summary>
        /// The page's animation runs on unscaled time (true: it goes on while the game is paused)
        /// or on game time.
        /// </summary>
        protected void SetAnimUseUnscaledTime(bool unscaled)
        {
            Animator anim = GetComponent<Animator>();
            if (anim != null)
            {
                anim.updateMode = unscaled ? AnimatorUpdateMode.UnscaledTime : AnimatorUpdateMode.Normal;
            }
        }

        /// <summary>
        /// Runs the page's [UiActionable] handler of that name; false (with a warning) when the
        /// page has none.
        /// </summary>
        public bool InvokeAction(string handlerName)
        {
            MethodInfo method;
            if (handlerName == null || !GetHandlers(GetType()).TryGetValue(handlerName, out method))
            {
                Debug.LogWarning(GetType().Name + " has no UiActionable handler " + handlerName);
                return false;
            }
            ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
            return true;
        }

        /// <summary>
        /// The widgets of the page that can take the selection, in the order of the view.
        /// </summary>
        private List<UiSelectable> GetSelectables()
        {
            List<UiSelectable> result = new List<UiSelectable>();
            UiSelectable[] all = GetComponentsInChildren<UiSelectable>();
            for (int i = 0; i < all.Length; ++i)
            {
                if (CanSelect(all[i]))
                {
                    result.Add(all[i]);
                }
            }
            return result;
        }

        private bool CanSelect(UiSelectable item)
        {
            return item.interactable && item.gameObject.activeInHierarchy && item.GetOwnerPage() == this;
        }

        /// <summary>
        /// Moves the selection to the next (1) or previous (-1) selectable widget, wrapping round.
        /// </summary>
        private void MoveSelection(int step)
        {
            List<UiSelectable> selectables = GetSelectables();
            if (selectables.Count == 0)
            {
                return;
            }
            int index = selectables.IndexOf(m_currentSelected);
            index = index < 0 ? 0 : (index + step + selectables.Count) % selectables.Count;
            SetSelected(selectables[index], false);
        }

        /// <summary>
        /// The public handlers of the type without arguments marked [UiActionable], by name; a
        /// handler hidden by a derived one of the same name gives way to it.
        /// </summary>
        private static Dictionary<string, MethodInfo> GetHandlers(Type type)
        {
            Dictionary<string, MethodInfo> handlers;
            if (s_handlers.TryGetValue(type, out handlers))
            {
                return handlers;
            }
            handlers = new Dictionary<string, MethodInfo>();
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.GetParameters().Length != 0 || method.ReturnType != typeof(void) || !method.IsDefined(typeof(UiActionableAttribute), true))
                {
                    continue;
                }
                MethodInfo existing;
                if (!handlers.TryGetValue(method.Name, out existing) || method.DeclaringType.IsSubclassOf(existing.DeclaringType))
                {
                    handlers[method.Name] = method;
                }
            }
            s_handlers[type] = handlers;
            return handlers;
        }
    }
}
