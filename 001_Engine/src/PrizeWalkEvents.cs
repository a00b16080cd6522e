/*
 * Splits event output into a receiver that takes single events and a writer that nests events in
 * groups opened and closed by Begin/EndEventGroup.
 */
namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59EventReceiver
		{
			void Add(PrizeWalk59Event @event);
		}

		public interface IPrizeWalk59EventWriter
		{
			/// <summary>
			/// The new() constraint lets an implementation construct the group from its type alone.
			/// </summary>
			void BeginEventGroup<T>() where T : PrizeWalk59EventGroup, new();
			void BeginEventGroup(PrizeWalk59EventGroup @event);
			void EndEventGroup();
			void WriteEvent(PrizeWalk59Event @event);
			void Reset();
		}
	}
}
