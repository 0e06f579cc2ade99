/*
 * Starts a thread-pool worker in the constructor that calls func until it succeeds or maxRetries
 * retries are used up. The worker sleeps for an exponentially growing delay between attempts.
 * Callers poll IsDone and then read Result.
 */
using System;
using System.Diagnostics;
using System.Threading;
using RC.UI;
using UnityEngine;
using Debug = UnityEngine.Debug;

class ThreadOperationWithRetry<T>
{
    public ThreadOperationWithRetry(Func<OperationResult> func, int maxRetries, TimeSpan firstRetryTimeout)
    {
        ThreadPool.QueueUserWorkItem(s =>
        {
            int retryCount = 0;
            while (true)
            {
                var sw = Stopwatch.StartNew();
                var result = func();
                sw.Stop();
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log("NTP.ThreadOperationWithRetry : thread func duration: " + sw.Elapsed);
                }

                if (result.IsSuccess)
                {
                    Result = result;
                    break;
                }

                // With maxRetries 3 and a first timeout of 1s, the sleeps are 1s, 2s and 4s across
                // four calls, and the fourth failure is kept as Result.
                if (retryCount >= maxRetries)
                {
                    if (SplashDevMenu.isLogDebugInfo)
                    {
                        Debug.Log("NTP.ThreadOperationWithRetry : max retries reached");
                    }
                    Result = result;
                    break;
                }

                var retryDelay = GetExponentialDelay(firstRetryTimeout, retryCount);
                retryCount++;
                if (SplashDevMenu.isLogDebugInfo)
                {
                    Debug.Log(String.Format("NTP.ThreadOperationWithRetry : retry #{0}, delay {1}", retryCount, retryDelay));
                }

                Thread.Sleep(retryDelay);
            }

            // This volatile write comes after Result is assigned, so a reader that sees IsDone as
            // true also sees Result. If func throws, this line is never reached and IsDone stays
            // false.
            isDone = true;
        });
    }
    public bool IsDone { get { return isDone; } }
    public OperationResult Result { get; private set; }

    TimeSpan GetExponentialDelay(TimeSpan firstRetryDelay, int retryCount)
    {
        // Multiplies the first delay's ticks by 2^retryCount, so retry 0 waits exactly the first
        // delay.
        var delay = TimeSpan.FromTicks((long)(firstRetryDelay.Ticks * Math.Pow(2, retryCount)));
        return delay;
    }

    volatile bool isDone;

    public struct OperationResult
    {
        public bool IsSuccess { get; set; }

        public T Result { get; set; }
    }
}
