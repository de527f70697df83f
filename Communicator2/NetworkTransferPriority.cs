/*
 * Ranks network transfers as low, normal or high, numbered 0, 1 and 2.
 */
namespace Communicator2
{
	public enum NetworkTransferPriority {low=0,normal,high};
}
