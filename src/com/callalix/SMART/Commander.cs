using smart2_Firmware_Updater.com.callalix.rs232;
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

        private class EsqSeq
        {
            public const byte STX = 0x0F;
            public const byte ETX = 0x04;
            public const byte DLE = 0x05;

            public static bool IsSpecialByte(byte b)
            {
                switch (b)
                {
                    case EsqSeq.STX:
                    case EsqSeq.ETX:
                    case EsqSeq.DLE:
                        return true;
                }
                return false;
            }
        }

        // protect concurrent requests
        static private Object syncLock = new Object();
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
                if (cmd is smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command.VerifyProgramFlash)
                {
                    readVersionCmd = (ReadVersion)Execute(new ReadVersion());
                }

                if (cmd is smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command.VerifyProgramFlash && readVersionCmd.getVersion().major == 100 && readVersionCmd.getVersion().minor == 1)
                {
                    Execute(new smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command.ReadExternalEEPROM(0, 1));
                }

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
                            bbuf = CreateFrameFromCommand(cmd);
                            int[] ibuf = new int[bbuf.Length];
                            bbuf.CopyTo(ibuf, 0);
                            Retry.When<ChecksumException>(2, 300, delegate
                            {
                                _rs.WriteBytes(ibuf);
                                byte[] body = ExtractBody(ReceiveFrame());
                                cmd.processBinary(body);
                            });

                            if (cmd is smart2_Firmware_Updater.com.callalix.smart.bootloaderpic32.command.VerifyProgramFlash && readVersionCmd.getVersion().major == 100 && readVersionCmd.getVersion().minor == 1)
                            {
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
                                throw thread_exception;
                            }
                            throw new Exception("Unknown error. Please restart firmware update.");
                        }
                    }

                });
            }

            return cmd;
        }

        // cmd --> frame (Esquema-XP: recommended framing)
        protected byte[] CreateFrameFromCommand(Command cmd)
        {
            var buf = new Queue<byte>();

            // leading frame: STX STX
            buf.Enqueue(EsqSeq.STX);
            buf.Enqueue(EsqSeq.STX);

            int checksum = 0;
            foreach (var b in cmd.getBinary())
            {
                if (EsqSeq.IsSpecialByte(b))
                {
                    buf.Enqueue(EsqSeq.DLE);
                }
                checksum += (int)b;
                buf.Enqueue(b);
            }

            // calc checksum: Esquema XP recommended algo (see a proper book for
            // explanation of what is done here)
            checksum &= 0xFF; // binary AND 0xFF
            checksum = 0xFF - checksum + 1;

            if (EsqSeq.IsSpecialByte((byte) checksum))
            {
                buf.Enqueue(EsqSeq.DLE);
            }
            
            buf.Enqueue((byte)(checksum & 0xFF)); // and only use LSB to avoid unwanted sign extension

            // frame end: ETX
            buf.Enqueue(EsqSeq.ETX);

            return buf.ToArray();
        }

        // always blocking call
        protected byte[] ReceiveFrame()
        {
            var frame = new Queue<byte>();
            while (true)
            {
                if (_rs.ReadBytesAvailable() > 0)
                {
                    break;
                }

                Thread.Sleep(1);
            }

            byte b;
            if ((b = (byte)_rs.ReadByte()) != EsqSeq.STX)
            {
                throw new FatalResponseException("Unexpected character: " + b);
            }
            frame.Enqueue(EsqSeq.STX);
            if ((b = (byte)_rs.ReadByte()) != EsqSeq.STX)
            {
                throw new FatalResponseException("Unexpected character: " + b);
            }
            frame.Enqueue(EsqSeq.STX);

            bool done = false;
            byte prev = 0;
            while (!done)
            {
                int readByte = _rs.ReadByte();
                if (readByte == EsqSeq.ETX && prev != EsqSeq.DLE) 
                {
                    done = true;
                }

                frame.Enqueue((byte)readByte);
                prev = (prev == EsqSeq.DLE) ? (byte) 0 : (byte) readByte; // an escaped DLE escapes nothing
            }

            return frame.ToArray();
        }

        // frame --> body (separate checksum verification from escape sequence removal)
        protected byte[] ExtractBody(byte[] frame)
        {
            byte[] body = new byte[frame.Length];
            int bodylen = 0;

            if (frame[0] != EsqSeq.STX || frame[1] != EsqSeq.STX || frame[frame.Length - 1] != EsqSeq.ETX)
            {
                throw new FatalResponseException("Invalid frame");
            }

            // calculate checksum over frame body (ignore escape characters and terminating byte)
            int checksum = 0;
            for (int i = 2; i < frame.Length - 2; i++)
            {
                if (frame[i] == EsqSeq.DLE)
                {
                    i++; // escaped byte follows
                }
                if (i < frame.Length - 2)
                {
                    checksum += frame[i];
                }
            }

            // Esquema XP recommended algo (see a proper book for explanation of what is done here)
            checksum = (~checksum + 1) & 0xFF;

            // verify checksum with received checksum (at the end of the response)
            if (checksum != frame[frame.Length - 2])
            {
                throw new ChecksumException("Checksum error!");
            }

            for (int i = 0; i < frame.Length - 2; i++)
            {
                if (frame[2 + i] == EsqSeq.DLE)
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

            byte[] retBuf = new byte[bodylen - 2];
            Array.Copy(body, 0, retBuf, 0, bodylen - 2);

            return retBuf;
        }
    }

}
