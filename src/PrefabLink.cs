using UnityEngine;
using Engine;

public class PrefabLink : MonoBehaviour
{
	[SerializeField]
	GameObject m_prefab;
	public GameObject Prefab { get { return m_prefab; } }
	
	public void Awake()
	{
		if (m_prefab != null)
		{
			// Spawns the linked prefab under this object; nothing happens when no prefab is set.
			var		instance		= GameObject.Instantiate(m_prefab);
			// DontSave keeps the spawned copy from being written with the scene.
			instance.hideFlags = HideFlags.DontSave;
			instance.name = m_prefab.name;		// remove (Clone) from name so nav point lookup works
			Transform			parent			= transform;
			Transform			child			= instance.transform;

			//	set parent and copy local position
			Quaternion orientation = child.rotation;	//explicitly preserve orientation (fix for some weird prefab casting shadows)
			// Parenting comes before the identity copy so the child lands on this object's origin.
			child.SetParent(parent);
			GenericTransform.Identity.CopyToLocal(child);	// copy identity - parent's local transform has already been set
			// Start world rotation is reused as local rotation, replacing the identity rotation
			// just set.
			child.localRotation = orientation;
		}
	}
}
