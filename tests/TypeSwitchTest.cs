/*
 * Tests that TypeSwitch.Do runs the first case, in list order, whose type the value is an instance
 * of, and runs the default when none matches.
 */
using System;
using smart2_Firmware_Updater.com.callalix.util;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    public class TypeSwitchTest {
        [Fact]
        public void RunsTheFirstCaseWhoseTypeMatchesElseTheDefault() {
            String ran = null;
            TypeSwitch.CaseInfo[] cases = {
                TypeSwitch.Case<ArgumentException>(delegate() { ran = "argument"; }),
                TypeSwitch.Case<SystemException>(delegate() { ran = "system"; }),
                TypeSwitch.Case<TimeoutException>(delegate() { ran = "timeout"; }),
                TypeSwitch.Default(delegate { ran = "default"; })
            };

            TypeSwitch.Do(new TimeoutException(), cases);
            // TimeoutException derives from SystemException, so the earlier SystemException case
            // wins over the exact one.
            Assert.Equal("system", ran);

            TypeSwitch.Do(new Exception(), cases);
            Assert.Equal("default", ran);
        }
    }
}
