/*
 * Runs action for each index in the range on one worker per processor, joined through EndInvoke.
 * Workers claim blocks of four from a shared counter under a lock, so order is unfixed and action
 * must tolerate concurrent calls.
 */
using System;

namespace DALVEREX.Telnora
{
    class ParallelOLD
    {
        public delegate void ForDelegate(int i);
        public delegate void ThreadDelegate();

        public static void For(int fromInclusive, int toExclusive, ForDelegate action)
        {
            var chunkSize = 4;
            int threadCount = Environment.ProcessorCount;
            // The first claim yields fromInclusive; for 0 to 10 blocks start at 0, 4 and 8, and
            // the last runs 8 and 9.
            var cnt = fromInclusive - chunkSize;
            var threadDelegate = new ThreadDelegate(() => {
                while (true)
                {
                    var i = 0;
                    lock (typeof(ParallelOLD))
                    {
                        cnt = cnt + chunkSize;
                        i = cnt;
                    }
                    for (var j = i; j < i + chunkSize; j++)
                    {
                        if (j >= toExclusive)
                            return;

                        action(j);
                    }
                }
            });
            var asyncObjects = new IAsyncResult[threadCount];
            for (int i = 0; i < threadCount; i++)
                asyncObjects[i] = threadDelegate.BeginInvoke(null, null);
            for (int i = 0; i < threadCount; i++)
                threadDelegate.EndInvoke(asyncObjects[i]);
        }
    }
}
