/*
 * State asset whose runtime instances are GDStateCatapultingInstance objects.
 */
using UnityEngine;

namespace GameDesign
{
	public class GDStateCatapulting : GDState
	{
		public override GDStateInstance CreateInstance( GDObject owner )
		{
			return new GDStateCatapultingInstance( this, owner );
		}
	}
}
