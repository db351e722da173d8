/*
 * Runs the first case that fits an object's runtime type, in the order the cases are given.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.util {
    static class TypeSwitch {
        public static void Do(
            object source,
            params CaseInfo[] cases) {
            // A null source throws here, because GetType needs an instance.
            var type = source.GetType();
            foreach (var entry in cases) {
                // IsDefault is tested first, so a default case, whose Target is null, never
                // reaches IsAssignableFrom. A default or a base type listed early wins over the
                // cases after it, and if nothing matches, nothing runs.
                if (entry.IsDefault || entry.Target.IsAssignableFrom(type)) {
                    entry.Action(source);
                    break;
                }
            }
        }

        public static CaseInfo Case<T>(Action action) {
            return new CaseInfo() {
                Action = x => action(),
                Target = typeof(T)
            };
        }

        public static CaseInfo Case<T>(Action<T> action) {
            return new CaseInfo() {
                Action = x => action((T)x),
                Target = typeof(T)
            };
        }

        public static CaseInfo Default(Action action) {
            return new CaseInfo() {
                Action = x => action(),
                IsDefault = true
            };
        }

        public class CaseInfo {
            public bool IsDefault { get; set; }
            public Type Target { get; set; }
            public Action<object> Action { get; set; }
        }
    }
}
