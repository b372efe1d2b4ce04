/*
 * Mutable record of a contact with another vehicle: the vehicle, its world position and velocity,
 * contact point, normal, impulse and relative velocity. Set overwrites every field at once, so one
 * instance can be reused for each contact.
 */
using UnityEngine;
using GameDesign;

public class VehicleContactData
{
	public GDVehicleObject m_vehicleObject = null;
	public Vector3 m_avrgContactPos = Vector3.zero;		// In world-space. , collision.contacts[totalContacts].point
	public Vector3 m_vehiclePos = Vector3.zero;			// In world-space. , gameObject.transform.position
	public Vector3 m_vehicleVelocity = Vector3.zero;	// In world-space. , gameObject.rigidbody.velocity
	public Vector3 m_normal = Vector3.zero;
	public float m_impulseStength;
	public Vector3 m_relativeVelocity = Vector3.zero;

	public VehicleContactData ()
	{
	}

	public void Set(GDVehicleObject vehicle,
						Vector3 vehiclePosition,
						Vector3 vehicleVelocity,
						Vector3 pos,
						Vector3 normal,
						float impulse,
						Vector3 relativeVelocity)
	{
		m_vehicleObject = vehicle;
		m_vehiclePos = vehiclePosition;
		m_vehicleVelocity = vehicleVelocity;
		// Set's pos argument fills the contact point, while vehiclePosition fills m_vehiclePos.
		m_avrgContactPos = pos;
		m_normal = normal;
		m_impulseStength = impulse;
		m_relativeVelocity = relativeVelocity;
	}
}
