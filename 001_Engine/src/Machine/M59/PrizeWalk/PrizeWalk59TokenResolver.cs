/*
 * Collects tokens and resolves them in the order they were queued, each at most once per batch.
 */
using System.Collections.Generic;
using System.Linq;

namespace Engine.Machine.M59.PrizeWalk
{
    public class PrizeWalk59TokenResolver : IPrizeWalk59TokenResolver
    {
        private readonly Queue<PrizeWalk59Token> TokenQueue = new Queue<PrizeWalk59Token>();

        public void EnqueueToken(PrizeWalk59Token token)
        {
            if (!TokenQueue.Contains(token))
            {
                TokenQueue.Enqueue(token);
            }
        }

        public void ResolveQueuedTokens()
        {
            // Copying and then clearing means tokens queued while this batch resolves wait for the
            // next call instead of joining this one.
            var q = new Queue<PrizeWalk59Token>(TokenQueue);
            TokenQueue.Clear();

            while (q.Any())
            {
                var token = q.Dequeue();
                token.Resolve();
            }
        }
    }
}
