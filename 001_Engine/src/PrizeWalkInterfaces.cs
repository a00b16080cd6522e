/*
 * Splits token handling into three roles: collecting at a point, dispensing the next token for a
 * column index, and queueing tokens to resolve together.
 */
namespace Engine
{
	namespace Machine.M59.PrizeWalk
	{
		public interface IPrizeWalk59TokenConsumer
		{
			void CollectTokenAt(Point point);
		}

		public interface IPrizeWalk59TokenDispenser
		{
			PrizeWalk59Token DispenseNextTokenForColumn(int columnIndex);
		}

		public interface IPrizeWalk59TokenResolver
		{
			void EnqueueToken(PrizeWalk59Token token);
			void ResolveQueuedTokens();
		}
	}
}
