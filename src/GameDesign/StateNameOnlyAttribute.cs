/*
 * Attribute deriving from ElementNameOnlyAttribute and adding no members.
 */
namespace GameDesign
{
	public class StateNameOnlyAttribute : ElementNameOnlyAttribute
	{

	}
}
