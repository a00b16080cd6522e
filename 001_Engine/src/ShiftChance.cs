/*
 * Lists shift counts from none to three plus DontCare; NoShift is zero and the default.
 */
namespace Engine
{
	public enum ShiftChance
	{
		NoShift,
		Shift1,
		Shift2,
		Shift3,
		DontCare,
	}



}
