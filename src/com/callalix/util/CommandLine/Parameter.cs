/*
 * Pairs a parameter name with a callback taking a string, both fixed by the constructor and read
 * through getters; no parsing happens here.
 */
using System;

namespace smart2_Firmware_Updater.com.callalix.util.commandline
{
    class Parameter
    {
        protected string _name;
        protected Action<string> _onFound;

        public Parameter(string name, Action<string> onFound)
        {
            _name = name;
            _onFound = onFound;
        }

        public string GetName()
        {
            return _name;
        }

        public Action<string> GetOnFound()
        {
            return _onFound;
        }
    }
}
