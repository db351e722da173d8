/*
 * Runs an action until it succeeds, sleeping and retrying on the given exception type; other
 * exceptions propagate immediately.
 */
using System;
using System.Threading;

namespace smart2_Firmware_Updater.com.callalix.util {
    static class Retry {
        public static void When<TException>(int retries, int delay_ms, Action action) where TException : Exception {
            while (true) {
                try {
                    action();
                    return;
                } catch (TException) {
                    // The post-decrement means retries 2 allows three attempts, and zero or less
                    // allows only one.
                    if (retries-- <= 0) {
                        throw;
                    }
                    Thread.Sleep(delay_ms);
                }
            }
        }
    }
}
