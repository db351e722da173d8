/*
 * Tests Retry.When: the action runs once, plus up to the given number of retries while it throws
 * the named exception type; any other exception ends it at once.
 */
using System;
using smart2_Firmware_Updater.com.callalix.util;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    public class RetryTest {
        [Fact]
        public void RunsAgainUpToItsCountThenLetsTheExceptionThrough() {
            int runs = 0;
            // A count of 2 means three runs here: two timeouts, then success on the third.
            Retry.When<TimeoutException>(2, 0, delegate {
                if (++runs < 3) {
                    throw new TimeoutException();
                }
            });
            Assert.Equal(3, runs);

            runs = 0;
            Assert.Throws<TimeoutException>(() => Retry.When<TimeoutException>(2, 0, delegate {
                runs++;
                throw new TimeoutException();
            }));
            Assert.Equal(3, runs);
        }

        [Fact]
        public void AnotherExceptionPassesAtOnce() {
            int runs = 0;
            Assert.Throws<InvalidOperationException>(() => Retry.When<TimeoutException>(2, 0, delegate {
                runs++;
                throw new InvalidOperationException();
            }));
            Assert.Equal(1, runs);
        }
    }
}
