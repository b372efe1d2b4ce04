/*
 * Mutable holder for a terrain contact's position, normal and impulse, refilled in place through
 * Set.
 */
using UnityEngine;

public class TerrainContactData
{
	public Vector3 m_pos = Vector3.zero;
	public Vector3 m_normal = Vector3.zero;
	public float m_impulseStength;

	public TerrainContactData ()
	{
	}

	public void Set(Vector3 pos, Vector3 normal, float impulse)
	{
		m_pos = pos;
		m_normal = normal;
		m_impulseStength = impulse;
	}
}
