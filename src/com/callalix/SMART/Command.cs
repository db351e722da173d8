/*
 * Base for device commands: getBinary builds the request and processBinary checks the reply.
 * getResult throws unless a subclass overrides it.
 */
using System;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.smart {
    abstract class Command {

        public abstract byte[] getBinary();

        public abstract void processBinary(byte[] body);

        public virtual Result getResult() {
            throw new NotSupportedException("This command provides no result.");
        }

    }
}
