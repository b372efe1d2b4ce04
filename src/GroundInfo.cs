/*
 * Keeps an estimate of the ground under a body: a position and an orientation whose up axis is the
 * plane normal. The matrices and plane are rebuilt from those two, and projection passes vectors
 * through unchanged while invalid. lerpToNewState moves a quarter of the way toward each valid new
 * sample, or snaps to it after an invalid state.
 */
using UnityEngine;
using Engine;

public class GroundInfo {
	public Quaternion	m_orientation;
	public	Matrix4x4	m_matrix3x3;
	public	Matrix4x4	m_invMatrix3x3; 
	public	Vector3		m_pos;
	public	Engine.Plane	m_plane;
	public	bool		m_bValid;
	
	public GroundInfo(){
		reset();
	}
	
	public void reset(){
		m_pos = Vector3.zero;
		m_orientation = Quaternion.identity;
		m_matrix3x3 = Matrix4x4.identity;
		m_invMatrix3x3 = Matrix4x4.identity;
		m_bValid = false;
		m_plane.reset();
	}
	
	public void	generateGroundPlane(){
		if (m_bValid){
			Vector3 normal = m_orientation * Vector3.up;
			m_plane.generate(m_pos, normal);
			
			m_matrix3x3 = Matrix4x4.TRS(Vector3.zero, m_orientation, Vector3.one);
			// Rotation only, so the transpose is its inverse.
			m_invMatrix3x3 = m_matrix3x3.transpose;
		}
	}
	
	public Vector3 projectVectorOnToGround(Vector3 vec3){
		if (m_bValid){
			return m_plane.projectVectorOnToPlane(vec3);
		} 
		return vec3;
	}
	
	public void lerpToNewState(GroundInfo newGroundInfo){
		if (m_bValid && newGroundInfo.m_bValid){
			// E.g. a position of 0 moving toward 4 becomes 1.
			m_pos = Vector3.Lerp(m_pos, newGroundInfo.m_pos, 0.25f);
			m_orientation = Quaternion.Slerp(m_orientation, newGroundInfo.m_orientation, 0.25f);
			generateGroundPlane();
			m_bValid = true;
		} else if (!m_bValid && newGroundInfo.m_bValid){
			m_pos = newGroundInfo.m_pos;
			m_orientation = newGroundInfo.m_orientation;
			m_bValid = true;
			generateGroundPlane();
		} else {
			// Marks the ground invalid but leaves the old position, orientation and plane in
			// place.
			m_bValid = false;
		}
	}
}
