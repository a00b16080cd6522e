/*
 * Spin receives the cursor position; MoveVector is a Point, the type
 * IPrizeWalk59Context.MoveCursor accepts.
 */
namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59Spinner
		{
			Point MoveVector { get; }

			void Spin(Point cursorPosition);
		}
	}
}
