/*
 * Entry point that reads command-line switches, chooses the firmware text and then runs the main
 * form. Parser calls each registered callback whose name prefixes an argument, and the callbacks
 * fill the two static fields. If no readable --updatefile was given, the firmware becomes the text
 * after the last ENDOFPROGRAM marker in the application's own executable. Without that marker a
 * message is shown and Main returns before any window opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using smart2_Firmware_Updater.com.callalix.util.commandline;

namespace smart2_Firmware_Updater {
    static class Program {
        /// <summary>
        /// Firmware text for the update. It stays null until --updatefile or the embedded-data
        /// fallback below sets it, and it is public static so it can still be read after Main sets
        /// it.
        /// </summary>
        public static String _updateFileString = null;
        /// <summary>
        /// Stays true unless --autocom= is given with false in any letter case; every other value
        /// leaves it unchanged.
        /// </summary>
        public static bool _useAutoCom = true;

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] argv) {
            String CLIUsage = "CLI Usage: " + Environment.NewLine
                + "    ApplicationName.exe [--help|?|/?|/help] [--updatefile={filename}] [--autocom=false|true]" + Environment.NewLine
                + "Parameters:" + Environment.NewLine
                + "   --help | ?      =>   if set, shows this help" + Environment.NewLine
                + "   --updatefile=   =>   if set, updater uses this file instead of attached firmware file" + Environment.NewLine
                + "   --autocom=      =>   if false, updater asks for serial port and won't use auto com port finder";

            List<Parameter> parameters = new List<Parameter>();
            // All four help spellings share this callback. Environment.Exit ends the process at
            // once, so no later argument is parsed and no form opens.
            Action<String> ShowHelpMessage = (String param) => {
                MessageBox.Show(CLIUsage);
                Environment.Exit(0);
            };
            parameters.Add(new Parameter("--help", ShowHelpMessage));
            parameters.Add(new Parameter("/help", ShowHelpMessage));
            parameters.Add(new Parameter("?", ShowHelpMessage));
            parameters.Add(new Parameter("/?", ShowHelpMessage));
            // Arguments are handled left to right, so a later --updatefile overrides an earlier
            // one. One that names a missing file resets the field to null, which brings back the
            // embedded firmware.
            parameters.Add(new Parameter("--updatefile=", (String param) => {
                if (File.Exists(param)) {
                    _updateFileString = File.ReadAllText(param);
                } else {
                    _updateFileString = null;
                }
            }));
            parameters.Add(new Parameter("--autocom=", (String param) => {
                if (param.ToLower() == "false") {
                    _useAutoCom = false;
                }
            }));

            new Parser(argv, parameters.ToArray());

            if (_updateFileString == null) {
                _updateFileString = File.ReadAllText(Application.ExecutablePath);
                String splitString = "ENDOFPROGRAM";
                int start = _updateFileString.LastIndexOf(splitString, StringComparison.Ordinal);
                if (start == -1) {
                    MessageBox.Show("File corrupted - no embedded firmware data found."
                        + Environment.NewLine +
                        "Please download the update again.");
                    return;
                } else {
                    _updateFileString = _updateFileString.Substring(start + splitString.Length);
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
