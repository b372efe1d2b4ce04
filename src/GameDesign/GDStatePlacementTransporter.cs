/*
 * A timed state asset whose only behaviour is creating a placement-transporter instance for an
 * owner.
 */
namespace GameDesign
{
	using System;
	using UnityEngine;

    [Serializable]
	public class GDStatePlacementTransporter : GDStateTimed
	{
		public GDStatePlacementTransporter()
		{
		}

		public override GDStateInstance CreateInstance(GDObject owner)
		{
			return new GDStatePlacementTransporterInstance(this, owner);
		}
	}
}
