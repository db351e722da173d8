// Stand-in for a Callalix smart2 device at the far end of the serial cable (here a pty).
// It speaks Commander's framing and answers ReadVersion and the PIC32 bootloader commands
// from program flash, external flash and external EEPROM held in memory; it prints a line for
// each command it handles. It is not the device's firmware.
// Usage: smart2device DEVICE_END [MAJOR.MINOR]
using System;
using System.Collections.Generic;
using System.IO;

class Smart2Device {
    const byte STX = 0x0F;
    const byte ETX = 0x04;
    const byte DLE = 0x05;
    const int EEPROM_SIZE = 0x20000;

    static readonly Dictionary<int, string> names = new Dictionary<int, string> {
        { 0x20, "EraseProgramFlash" }, { 0x21, "WriteProgramFlash" }, { 0x22, "ReadProgramFlash" },
        { 0x23, "VerifyProgramFlash" }, { 0x24, "ReadExternalEEPROM" }, { 0x25, "WriteExternalEEPROM" },
        { 0x26, "ReadExternalFlash" }, { 0x27, "WriteExternalFlash" }, { 0x28, "EraseExternalFlash" },
        { 0x29, "VerifyExternalFlash" }, { 0x2A, "VerifyExternalEEPROM" }, { 0x2B, "Reset" }
    };

    readonly Stream port;
    readonly int[] startVersion;
    int[] version;
    byte[] lastEEPROMAnswer;
    // program flash, external EEPROM, external flash
    readonly Dictionary<int, byte>[] memories = { new Dictionary<int, byte>(), new Dictionary<int, byte>(), new Dictionary<int, byte>() };

    Smart2Device(Stream port, int[] startVersion) {
        this.port = port;
        this.startVersion = startVersion;
        this.version = startVersion;
    }

    static void Main(string[] args) {
        string[] v = (args.Length > 1 ? args[1] : "2.1").Split('.');
        int[] version = { int.Parse(v[0]), v.Length > 1 ? int.Parse(v[1]) : 0 };
        Stream port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        Console.WriteLine("smart2 stand-in ready on " + args[0] + ", version " + version[0] + "." + version[1]);
        new Smart2Device(port, version).Run();
    }

    void Run() {
        while (true) {
            byte[] body = ReadFrame();
            if (body != null && body.Length > 0) {
                Handle(body);
            }
        }
    }

    // body of the next frame with a good checksum, or null
    byte[] ReadFrame() {
        while (ReadByte() != STX) { }
        if (ReadByte() != STX) {
            return null;
        }
        List<byte> bytes = new List<byte>();
        int sum = 0;
        for (int b = ReadByte(); b != ETX; b = ReadByte()) {
            if (b == DLE) {
                b = ReadByte();
            }
            bytes.Add((byte)b);
            sum += b;
        }
        if (bytes.Count == 0 || (sum & 0xFF) != 0) {
            Console.WriteLine("frame with a wrong checksum dropped");
            return null;
        }
        bytes.RemoveAt(bytes.Count - 1);
        return bytes.ToArray();
    }

    int ReadByte() {
        int b = port.ReadByte();
        if (b < 0) {
            throw new EndOfStreamException();
        }
        return b;
    }

    void Handle(byte[] body) {
        int cmd = body[0];
        if (cmd == 0x00 && body.Length == 2 && body[1] == 0x02) {
            Console.WriteLine("ReadVersion " + version[0] + "." + version[1]);
            Send(0x00, 0x02, (byte)version[1], (byte)version[0]);
            return;
        }
        if (!names.ContainsKey(cmd)) {
            Console.WriteLine("unknown command 0x" + cmd.ToString("X2"));
            return;
        }
        switch (cmd) {
            case 0x20:
                Log(cmd, 0, 0);
                Memory(cmd).Clear();
                Send(cmd, 0);
                break;
            case 0x28: {
                int length = Int(body, 1, 4);
                int address = Int(body, 5, 4);
                Log(cmd, address, length);
                for (int i = 0; i < length; i++) {
                    Memory(cmd).Remove(address + i);
                }
                Send(cmd, 0);
                break;
            }
            case 0x21:
            case 0x25:
            case 0x27: {
                int length = Int(body, 1, 2);
                int address = Int(body, 3, 4);
                Log(cmd, address, length);
                for (int i = 0; i < length; i++) {
                    Memory(cmd)[Address(cmd, address + i)] = body[7 + i];
                }
                Send(cmd, 0);
                break;
            }
            case 0x22:
            case 0x24:
            case 0x26: {
                int length = Int(body, 1, 2);
                int address = Int(body, 3, 4);
                Log(cmd, address, length);
                byte[] answer = new byte[8 + length];
                Array.Copy(body, answer, 7);
                for (int i = 0; i < length; i++) {
                    byte value;
                    answer[8 + i] = Memory(cmd).TryGetValue(Address(cmd, address + i), out value) ? value : (byte)0xFF;
                }
                if (cmd == 0x24) {
                    lastEEPROMAnswer = answer;
                }
                Send(answer);
                break;
            }
            case 0x23:
            case 0x29:
            case 0x2A:
                Log(cmd, 0, 0);
                Send(cmd, 0, 1);
                if (cmd == 0x23 && version[0] == 100 && version[1] == 1 && lastEEPROMAnswer != null) {
                    Send(lastEEPROMAnswer);
                }
                break;
            case 0x2B:
                Log(cmd, 0, 0);
                Send(cmd);
                version = version[0] == 100 ? startVersion : new int[] { 100, 1 };
                break;
        }
    }

    // the memory a command works on
    Dictionary<int, byte> Memory(int cmd) {
        return memories[cmd <= 0x22 ? 0 : cmd <= 0x25 ? 1 : 2];
    }

    // a serial EEPROM takes addresses modulo its size
    static int Address(int cmd, int address) {
        return cmd == 0x24 || cmd == 0x25 ? address % EEPROM_SIZE : address;
    }

    static int Int(byte[] body, int start, int count) {
        int value = 0;
        for (int i = count - 1; i >= 0; i--) {
            value = (value << 8) | body[start + i];
        }
        return value;
    }

    static void Log(int cmd, int address, int length) {
        Console.WriteLine(names[cmd] + " address 0x" + address.ToString("X8") + " length " + length);
    }

    void Send(params byte[] body) {
        List<byte> frame = new List<byte> { STX, STX };
        int sum = 0;
        foreach (byte b in body) {
            Escape(frame, b);
            sum += b;
        }
        Escape(frame, (byte)(-sum & 0xFF));
        frame.Add(ETX);
        port.Write(frame.ToArray(), 0, frame.Count);
        port.Flush();
    }

    void Send(int cmd, params byte[] rest) {
        byte[] body = new byte[rest.Length + 1];
        body[0] = (byte)cmd;
        rest.CopyTo(body, 1);
        Send(body);
    }

    static void Escape(List<byte> frame, byte b) {
        if (b == STX || b == ETX || b == DLE) {
            frame.Add(DLE);
        }
        frame.Add(b);
    }
}
