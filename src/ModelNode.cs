using UnityEngine;
using System;
using Engine;

/// <summary>
/// Named model part that records its start local pose so it can be restored later.
/// </summary>
public class ModelNode : MonoBehaviour
{
	public static readonly string s_defaultName = "<GameObjectName>";
	/// <summary>
	/// Hash of the placeholder name; a node whose name hashes to this takes its game object's name
	/// instead.
	/// </summary>
	public static readonly int s_defaultNameHash = HashUtils.HashString(s_defaultName);

	[SerializeField]
	private string m_name = "<GameObjectName>";
	private int m_nameHash;
	private Engine.GenericTransform m_initialLocalTransform;

	private Transform m_transform;	// Optimization - Just caching this

	public Transform	Transform			{ get { return m_transform; } }
	public string		Name				{ get { return m_name; } }
	public int			NameHash			{ get { return m_nameHash; } }
	public Engine.GenericTransform	InitialLocalTransform	{ get { return m_initialLocalTransform; } }

	public virtual void ResetTransform()
	{
		m_initialLocalTransform.CopyToLocal(this.transform);
	}

	public virtual void RefreshInitialTransform()
	{
		m_initialLocalTransform.CopyFromLocal(this.transform);
	}

	public virtual void Awake()
	{
		m_transform			= transform;
		m_nameHash			= HashUtils.HashString(m_name);
		if (m_nameHash == s_defaultNameHash)
		{
			// If we did not define a name for this model node, then the name of
			// the game object will be the default name
			// We want to remove the potential "(Clone)" part of the instance's gamabject
			// because we want this node to work with the animations that use the same name
			// but without the "(Clone)" part
			string gameobjectName = gameObject.name;
            if (gameobjectName.EndsWith("(Clone)"))
            {
				// 7 is the length of "(Clone)".
				gameobjectName = gameobjectName.Remove(gameobjectName.Length - 7);
			}
			m_nameHash = HashUtils.HashString(gameobjectName);
		}
		// Captures the pose at Awake as the pose ResetTransform returns to.
		RefreshInitialTransform();
	}
}
