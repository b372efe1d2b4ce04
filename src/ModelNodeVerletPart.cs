/*
 * Vehicle model node that only adds a public IgnoreVerlet flag and a PositionStrength value.
 */
using UnityEngine;
using Engine;

public class ModelNodeVerletPart : ModelNodeVehicle
{
	public bool IgnoreVerlet = false;
	public float PositionStrength = 1.0f;
}
