/*
 * Empty class with no members, so only its type can mean anything.
 */
namespace FenraVel.Common.PCL.ViewModels.Messages
{
	public class DisplayUpgradeForAdFreeMessage
	{
	}
}
