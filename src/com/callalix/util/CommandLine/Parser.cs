/*
 * Treats each parameter name as a prefix of each argument and passes the rest of the argument to
 * that parameter's callback. Every matching parameter runs, in argument order.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.util.commandline {
    class Parser {
        public Parser(String[] argv, Parameter[] parameters) {
            foreach (String arg in argv) {
                foreach (Parameter param in parameters) {
                    try {
                        // An argument shorter than the name makes Substring throw, and the catch
                        // treats that as no match. Example: "--autocom=false" passes "false".
                        if (param.GetName() == arg.Substring(0, param.GetName().Length)) {
                            param.GetOnFound()(arg.Substring(param.GetName().Length));
                        }
                    } catch (ArgumentOutOfRangeException) {
                        //swallow obviously
                    }
                }
            }
        }
    }
}
