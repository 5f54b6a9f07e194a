/*
 * Selects which control class SetButton uses for both the OK and the clear control.
 */
namespace MileRix.Security.SecurityLoginControl
{
	public enum LoginButtonType
	{
		Button,
		LinkButton,
		ImageButton
	}
}
