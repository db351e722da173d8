/*
 * Sends one Command at a time to the device over IRS232 and returns it once processBinary has
 * consumed the response body. Execute holds a static lock and runs write, receive and parse on a
 * worker thread bounded by Join; on timeout it may reopen the port, interrupts the worker until it
 * stops and throws TimeoutException for Retry.When. CreateFrameFromCommand frames the request,
 * ReceiveFrame reads up to an unescaped ETX, and ExtractBody checks borders and checksum before
 * unescaping. For VerifyProgramFlash on a device reporting version 100.1, a ReadExternalEEPROM
 * runs first and one extra frame is read afterwards.
 */
using smart2_Firmware_Updater.com.callalix.rs232;
using smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command;
using smart2_Firmware_Updater.com.callalix.smart.command;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;
using smart2_Firmware_Updater.com.callalix.util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ThreadState = System.Threading.ThreadState;

namespace smart2_Firmware_Updater.com.callalix.smart
{
    class Commander
    {

        /// <summary>
        /// Control bytes of the frame format: STX twice opens a frame, ETX closes it, and a DLE in
        /// front of a body or checksum byte marks that byte as data.
        /// </summary>
        private class EscSeq
        {
            public const byte STX = 0x0F;
            public const byte ETX = 0x04;
            public const byte DLE = 0x05;

            /// <summary>
            /// True for exactly the three control bytes; the sender escapes every byte for which
            /// this holds.
            /// </summary>
            public static bool IsSpecialByte(byte b)
            {
                switch (b)
                {
                    case EscSeq.STX:
                    case EscSeq.ETX:
                    case EscSeq.DLE:
                        return true;
                }
                return false;
            }
        }

        // protect concurrent requests
        static private Object syncLock = new Object();
        /// <summary>
        /// Port shared by every Execute call and by the frame helpers; Execute reopens it after a
        /// timeout when autoRetry is set.
        /// </summary>
        private IRS232 _rs;

        public Commander(IRS232 rs)
        {
            _rs = rs;
        }

        public Command Execute(Command cmd, int timeout_ms = 5000, bool autoRetry = true)
        {
            lock (syncLock)
            {
                ReadVersion readVersionCmd = null;
                if (cmd is VerifyProgramFlash)
                {
                    // Runs a full nested Execute first; the lock is re-entrant for the same
                    // thread, so this does not deadlock.
                    readVersionCmd = (ReadVersion)Execute(new ReadVersion());
                }

                // The type test must stay first: readVersionCmd is null for every other command,
                // and && skips the version calls then.
                if (cmd is VerifyProgramFlash && readVersionCmd.getVersion().major == 100 && readVersionCmd.getVersion().minor == 1)
                {
                    Execute(new ReadExternalEEPROM(0, 1));
                }

                // autoRetry false passes zero instead of two to Retry.When and also skips ReOpen
                // on timeout.
                int tries = 2;
                if (!autoRetry)
                {
                    tries = 0;
                }

                Retry.When<TimeoutException>(tries, 1000, delegate
                {
                    bool thread_gracefully_ended = false;
                    Exception thread_exception = null;

                    Thread t = new Thread(new ThreadStart(delegate
                    {
                        thread_exception = null;
                        byte[] bbuf;
                        try
                        {
                            // Framing happens inside the worker so errors from getBinary are
                            // captured like any other.
                            bbuf = CreateFrameFromCommand(cmd);
                            int[] ibuf = new int[bbuf.Length];
                            bbuf.CopyTo(ibuf, 0);
                            // A checksum failure resends the same frame and reads a fresh
                            // response.
                            Retry.When<ChecksumException>(2, 300, delegate
                            {
                                _rs.WriteBytes(ibuf);
                                // ReceiveFrame blocks without its own limit; only the Join timeout
                                // bounds it.
                                byte[] body = ExtractBody(ReceiveFrame());
                                cmd.processBinary(body);
                            });

                            if (cmd is VerifyProgramFlash && readVersionCmd.getVersion().major == 100 && readVersionCmd.getVersion().minor == 1)
                            {
                                // Reads and discards the frame that follows the verify response in
                                // the 100.1 case.
                                ReceiveFrame(); // EEPROM command result
                            }
                            thread_gracefully_ended = true;
                        }
                        catch (Exception e)
                        {
                            thread_exception = e;
                        }
                    }));
                    t.Start();

                    if (!t.Join(timeout_ms))
                    {
                        // as we have not received any bytes and did not process them
                        // we reopen com here
                        if (autoRetry)
                        {
                            _rs.ReOpen();
                        }
                        // Interrupt only takes effect while the worker waits or sleeps, as in
                        // ReceiveFrame's 1 ms poll; the resulting ThreadInterruptedException lands
                        // in the worker's catch and lets it end.
                        while (t.ThreadState != ThreadState.Stopped)
                        {
                            if (t.ThreadState == ThreadState.WaitSleepJoin)
                            {
                                t.Interrupt();
                            }
                            Thread.Sleep(5);
                        }
                        throw new TimeoutException();
                    }
                    else
                    {
                        if (!thread_gracefully_ended)
                        {
                            if (thread_exception != null)
                            {
                                // Rethrows the worker's exception on the calling thread, so
                                // callers see FatalResponseException or ChecksumException
                                // directly.
                                throw thread_exception;
                            }
                            throw new Exception("Unknown error. Please restart firmware update.");
                        }
                    }

                });
            }

            return cmd;
        }

        // cmd --> frame: STX STX, body (special bytes escaped by DLE), checksum, ETX
        protected byte[] CreateFrameFromCommand(Command cmd)
        {
            var buf = new Queue<byte>();

            // leading frame: STX STX
            buf.Enqueue(EscSeq.STX);
            buf.Enqueue(EscSeq.STX);

            int checksum = 0;
            foreach (var b in cmd.getBinary())
            {
                if (EscSeq.IsSpecialByte(b))
                {
                    buf.Enqueue(EscSeq.DLE);
                }
                checksum += b;
                buf.Enqueue(b);
            }

            // calc checksum: two's complement of the sum of the body bytes
            checksum &= 0xFF; // binary AND 0xFF
            // Example: body 0x10 0x05 sums to 0x15, giving 0xFF - 0x15 + 1 = 0xEB. A sum of 0x00
            // gives 0x100, which the byte casts below turn into 0x00.
            checksum = 0xFF - checksum + 1;

            // The checksum is escaped too; a body sum of 0xFC yields 0x04, sent as DLE 0x04.
            if (EscSeq.IsSpecialByte((byte) checksum))
            {
                buf.Enqueue(EscSeq.DLE);
            }
            
            buf.Enqueue((byte)(checksum & 0xFF)); // and only use LSB to avoid unwanted sign extension

            // frame end: ETX
            buf.Enqueue(EscSeq.ETX);

            return buf.ToArray();
        }

        // always blocking call
        protected byte[] ReceiveFrame()
        {
            // The returned frame keeps STX STX, the DLE escapes, the checksum and the ETX for
            // ExtractBody.
            var frame = new Queue<byte>();
            while (true)
            {
                // Waits in 1 ms sleeps until a byte arrives; this sleep is where Execute's
                // Interrupt reaches the worker.
                if (_rs.ReadBytesAvailable() > 0)
                {
                    break;
                }

                Thread.Sleep(1);
            }

            byte b;
            // A response must start with STX STX; anything else is reported by its decimal value.
            if ((b = (byte)_rs.ReadByte()) != EscSeq.STX)
            {
                throw new FatalResponseException("Unexpected character: " + b);
            }
            frame.Enqueue(EscSeq.STX);
            if ((b = (byte)_rs.ReadByte()) != EscSeq.STX)
            {
                throw new FatalResponseException("Unexpected character: " + b);
            }
            frame.Enqueue(EscSeq.STX);

            bool done = false;
            byte prev = 0;
            while (!done)
            {
                int readByte = _rs.ReadByte();
                // An ETX preceded by an escaping DLE is data and does not end the frame.
                if (readByte == EscSeq.ETX && prev != EscSeq.DLE) 
                {
                    done = true;
                }

                frame.Enqueue((byte)readByte);
                // Example: in DLE DLE ETX the second DLE is escaped data and resets prev to 0, so
                // the ETX ends the frame; in DLE ETX it would not.
                prev = (prev == EscSeq.DLE) ? (byte) 0 : (byte) readByte; // an escaped DLE escapes nothing
            }

            return frame.ToArray();
        }

        // frame --> body (separate checksum verification from escape sequence removal)
        protected byte[] ExtractBody(byte[] frame)
        {
            byte[] body = new byte[frame.Length];
            int bodylen = 0;

            if (frame[0] != EscSeq.STX || frame[1] != EscSeq.STX || frame[frame.Length - 1] != EscSeq.ETX)
            {
                throw new FatalResponseException("Invalid frame");
            }

            // calculate checksum over frame body (ignore escape characters and terminating byte)
            int checksum = 0;
            // Index 2 up to Length - 3 covers the escaped body; Length - 2 holds the checksum.
            for (int i = 2; i < frame.Length - 2; i++)
            {
                if (frame[i] == EscSeq.DLE)
                {
                    i++; // escaped byte follows
                }
                // Stops an escaped checksum, whose DLE sits at Length - 3, from being added to the
                // sum.
                if (i < frame.Length - 2)
                {
                    checksum += frame[i];
                }
            }

            // two's complement of the sum of the body bytes
            checksum = (~checksum + 1) & 0xFF;

            // verify checksum with received checksum (at the end of the response)
            if (checksum != frame[frame.Length - 2])
            {
                throw new ChecksumException("Checksum error!");
            }

            // Unescapes body, checksum and ETX together. Example: 0F 0F 10 05 05 EB 04 decodes to
            // 10 05 EB 04, bodylen 4.
            for (int i = 0; i < frame.Length - 2; i++)
            {
                if (frame[2 + i] == EscSeq.DLE)
                {
                    body[bodylen] = frame[2 + i + 1];
                    ++i;
                }
                else
                {
                    body[bodylen] = frame[2 + i];
                }

                bodylen++;
            }

            // Drops the trailing checksum and ETX; in the example above the result is 10 05.
            byte[] retBuf = new byte[bodylen - 2];
            Array.Copy(body, 0, retBuf, 0, bodylen - 2);

            return retBuf;
        }
    }

}
