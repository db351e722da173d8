/*
 * Parses Intel HEX text into a list of address and data blocks. The constructor splits the text at
 * each colon, drops whatever comes before the first one and hands the records in order to
 * AnalyseHexEntry. That method checks each checksum and keeps data records with their full 32-bit
 * address. Extended linear address records set the upper 16 bits for the data records that follow,
 * and an end-of-file record must come last.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Collections;
using System.Security.Cryptography;
using smart2_Firmware_Updater.com.callalix.smart.exceptions;

namespace smart2_Firmware_Updater.com.callalix.util {
    class IntelHEX32 {
        public class Entry {
            public int _address;
            public byte[] _data;

            public Entry(int address, byte[] data) {
                this._address = address;
                this._data = data;
            }
        }

        private class RecordType {
            public const int DATA = 0x00;
            public const int END_OF_FILE = 0x01;
            public const int EXTENDED_LINEAR_ADDRESS = 0x04;
        }

        /// <summary>
        /// Filled in file order, and FirmwareUpdate writes the entries in this same order.
        /// </summary>
        public List<Entry> _list = new List<Entry>();

        public IntelHEX32(String data) {
            List<String> hex32fileEntries = new List<String>();
            hex32fileEntries.AddRange(data.Split(':'));
            hex32fileEntries.RemoveAt(0);

            AnalyseHexEntry(hex32fileEntries.GetEnumerator());
        }

        /// <summary>
        /// Reads two hex digits per byte. An odd digit count makes Substring throw, and non-hex
        /// characters make Convert throw.
        /// </summary>
        private byte[] StringToByteArray(string hex) {
            int numberChars = hex.Length;
            byte[] bytes = new byte[numberChars / 2];
            for (int i = 0; i < numberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return bytes;
        }

        private void AnalyseHexEntry(IEnumerator hex32fileEntry) {
            int additional_addr = 0;

            while (hex32fileEntry.MoveNext()) {
                // Trim removes the line break that Split leaves at the end of each record.
                String entry = hex32fileEntry.Current.ToString().Trim();
                byte[] line = StringToByteArray(entry);

                // Record layout is length, 16-bit big-endian address, type, data, then checksum.
                int len = line[0];
                int addr = 0;
                addr += line[1] << 8;
                addr += line[2];
                int type = line[3];
                byte[] data = new byte[len];
                Array.Copy(line, 4, data, 0, len);
                byte crcGiven = line[4 + len];

                // Byte addition wraps, so the checksum is the two's complement of the sum of all
                // bytes before it. Example: 04+00+00+00+01+02+03+04 = 0x0E gives 0xF2.
                byte crcCalculated = 0;
                for (int i = 0; i < line.Length - 1; i++) {
                    crcCalculated += line[i];
                }
                crcCalculated = (byte)(~crcCalculated + 1);

                if (crcGiven != crcCalculated) {
                    throw new ChecksumException("Checksum error.");
                }

                switch (type) {
                    case RecordType.DATA:
                        _list.Add(new Entry(addr + additional_addr, data));
                        break;
                    case RecordType.END_OF_FILE:
                        //Stream continues but shouldn't -> maybe user manipulated this - critical
                        if (hex32fileEntry.MoveNext()) {
                            throw new Exception("End of file was announced but is not.");
                        }
                        break;
                    // Example: data 1D 00 sets 0x1D000000, so a following data record at 0x0010 is
                    // stored at 0x1D000010. The value holds until the next record of this type.
                    case RecordType.EXTENDED_LINEAR_ADDRESS:
                        additional_addr = 0;
                        additional_addr += data[0] << (3 * 8); //important regarding msb
                        additional_addr += data[1] << (2 * 8);
                        break;
                    default:
                        throw new Exception("Unknown record type: " + type);
                }
            }
        }
    }
}
