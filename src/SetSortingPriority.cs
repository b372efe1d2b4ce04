/*
 * Applies m_Priority as the sorting order of this object's MeshRenderer once, in Awake, in edit
 * mode as well as in play mode.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class SetSortingPriority : MonoBehaviour{

	public int m_Priority;
    private Renderer m_Renderer;

    void Awake()
    {
        m_Renderer = GetComponent<MeshRenderer>();
        if(m_Renderer != null)
        {
            m_Renderer.sortingOrder = m_Priority;
        }
    }
}
