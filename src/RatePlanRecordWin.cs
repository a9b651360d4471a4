/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace tallenor
{
	class RatePlanRecordWin
	{
		public RatePlanRecordWin()
		{
		}
	}
}
