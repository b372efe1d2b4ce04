/*
 * ModelNode for vehicle parts. On Awake it records a transform snapshot, its mesh renderer and
 * filter, the mesh bounds and the original parent. UpdateNode and UpdateWheelRollingAndSteering do
 * nothing here, and subclasses such as the wheel override them.
 */
using UnityEngine;
using Engine;

public class ModelNodeVehicle : ModelNode
{
	public enum VehicleNodeType
	{
		Wheel_FL,
		Wheel_FR,
		Wheel_BL,
		Wheel_BR,
		Body,
		Generic,
	};

	public VehicleNodeType	m_nodeType;
	
	private Engine.GenericTransform	m_initialTransform;

	protected Bounds m_bounds;

	protected MeshRenderer m_meshRenderer;
	protected MeshFilter m_meshFilter;

	protected Transform m_initialParentTransfom;

	public Engine.GenericTransform	InitialTransform { get { return m_initialTransform; } }

	public Transform	InitialParentTransform				{ get { return m_initialParentTransfom; } }

	public Bounds		Bounds				{ get { return m_bounds; } }

	public override void Awake()
	{
		// Runs first so the name hash and InitialLocalTransform are set before the
		// vehicle-specific state.
		base.Awake();

		m_initialTransform	= new GenericTransform(transform);

		m_meshRenderer = GetComponent<MeshRenderer>();
		m_meshFilter = GetComponent<MeshFilter>();

		// Bounds come from sharedMesh, so they are in mesh space without transform scale, and a
		// MeshFilter must exist on this object.
		m_bounds = m_meshFilter.sharedMesh.bounds;

		// The parent is kept so callers can still find the original hierarchy after the node is
		// reparented.
		m_initialParentTransfom = this.transform.parent;
	}

	public void SetRenderEnabled(bool enabled)
	{
		m_meshRenderer.enabled = enabled;
	}
	public void SetPosition(Vector3 position)
	{
		this.transform.position = position;
	}

	// This function is called just after solving a frame
	// to update the node with the solved coordinates
	public virtual void UpdateNode(bool reset)
	{
	}

	public virtual void UpdateWheelRollingAndSteering(Vector3 forward, float steeringAngle, float timeScale)
	{
	}
}
