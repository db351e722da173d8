/*
 * Tests that Parser runs the action of each parameter whose name begins an argument, and passes
 * the rest of that argument as the value.
 */
using System;
using System.Collections.Generic;
using smart2_Firmware_Updater.com.callalix.util.commandline;
using Xunit;

namespace smart2_Firmware_Updater.Tests {
    public class ParserTest {
        [Fact]
        public void HandsTheValuesToTheirActions() {
            List<String> found = new List<String>();
            new Parser(new String[] { "?", "--updatefile=fw.hex", "--autocom=false" }, new Parameter[] {
                new Parameter("--help", p => found.Add("help")),
                new Parameter("--updatefile=", p => found.Add("file " + p)),
                new Parameter("--autocom=", p => found.Add("autocom " + p))
            });

            // "?" runs no action, not even the --help one.
            Assert.Equal(new String[] { "file fw.hex", "autocom false" }, found);
        }
    }
}
