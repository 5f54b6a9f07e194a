/*
 * Names two places state can be kept: cookies or the session.
 */
namespace MileRix.Security.SecurityLoginControl
{
	public enum StateType
	{
		Cookie,
		Session
	}
}
