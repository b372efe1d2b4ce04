using Engine;
using Engine.UI;
using Gameplay;
using Player;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A vehicle's tile on the vehicle selection: its name, greyed out when the vehicle is not
    /// allowed, with the shared cursor and lock marks, or in local play one cursor and one lock
    /// mark per player (the page's per-player lists), through which each player moves their own
    /// cursor.
    /// </summary>
    public class UiButtonVehicle : UiButton
    {
        public VehicleProperties m_vehicleProperties;

        [ShowInUiEditor] public UiText m_name;
        [ShowInUiEditor] public GameObject m_disabled;
        [ShowInUiEditor] public GameObject m_highlight;
        [ShowInUiEditor] public GameObject m_locked;
        [ShowInUiEditor] public GameObjectFixedArray m_playerCursors = new GameObjectFixedArray(0);
        [ShowInUiEditor] public GameObjectFixedArray m_playerLocked = new GameObjectFixedArray(0);

        private UiSelectable[] m_currentList;
        private UiSelectable[] m_lastList;

        public VehicleProperties GetVehicleProperties()
        {
            return m_vehicleProperties;
        }

        /// <summary>
        /// Shows whether the vehicle can be picked and, with showName, its name.
        /// </summary>
        public void Set(bool showName)
        {
            SetShown(m_disabled, !interactable);
            if (showName)
            {
                m_name.text = m_vehicleProperties.LocalisationTag;
            }
        }

        /// <summary>
        /// The players' current and last (locked) selections, by player; null for the shared
        /// cursor.
        /// </summary>
        public void SetSelectableList(UiSelectable[] current, UiSelectable[] last)
        {
            m_currentList = current;
            m_lastList = last;
        }

        /// <summary>
        /// The shared cursor is on the tile (selectable) or its vehicle is locked in (selected).
        /// </summary>
        public void SetSelectable(bool selectable, bool selected)
        {
            SetShown(m_highlight, selectable);
            SetShown(m_locked, selected);
        }

        /// <summary>
        /// With per-player cursors, left/up and right/down move the persona's own cursor to the
        /// previous or next tile that can be picked; otherwise the button's own input.
        /// </summary>
        public override bool _HandleInput(Persona persona)
        {
            if (m_currentList != null)
            {
                int step = UiInput.WasPressed(persona, UiInput.EInputType.Left) || UiInput.WasPressed(persona, UiInput.EInputType.Up) ? -1
                    : UiInput.WasPressed(persona, UiInput.EInputType.Right) || UiInput.WasPressed(persona, UiInput.EInputType.Down) ? 1 : 0;
                UiButtonVehicle next = step != 0 ? GetNeighbour(step) : null;
                if (next != null)
                {
                    GetOwnerPage().SetSelected(persona.LobbyIndex, next, false);
                    return true;
                }
            }
            return base._HandleInput(persona);
        }

        /// <summary>
        /// The next tile in that direction that can be picked, wrapping round; null when none.
        /// </summary>
        private UiButtonVehicle GetNeighbour(int step)
        {
            UiButtonVehicle[] tiles = GetOwnerPage().GetComponentsInChildren<UiButtonVehicle>();
            int index = System.Array.IndexOf(tiles, this);
            for (int i = 1; i < tiles.Length; ++i)
            {
                UiButtonVehicle tile = tiles[(index + step * i + tiles.Length * i) % tiles.Length];
                if (tile.interactable)
                {
                    return tile;
                }
            }
            return null;
        }

        void Update()
        {
            if (m_currentList == null)
            {
                return;
            }
            for (int i = 0; i < m_playerCursors.Length && i < m_currentList.Length; ++i)
            {
                SetShown(m_playerCursors[i], m_currentList[i] == this);
                SetShown(m_playerLocked[i], m_lastList[i] == this);
            }
        }

        private static void SetShown(GameObject go, bool shown)
        {
            if (go.activeSelf != shown)
            {
                go.SetActive(shown);
            }
        }
    }
}
