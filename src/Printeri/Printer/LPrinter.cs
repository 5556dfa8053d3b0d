/*
 * Writes raw bytes to a printer path opened as a file, turning text into exactly one byte per
 * character in the code page chosen by CP. Open must succeed before Print, PrintLine, PrintByte or
 * Close are called, since each of them uses the stream Open creates. Open reports any failure as
 * false instead of throwing.
 */
using System;
using System.IO;
using System.Text;

namespace Printeri.Printer
{
    // sirovi ispis na pisač zadan imenom: uređaj, datoteka ili \\host\PrinterName
    public class LPrinter
    {
        private FileStream fs;

        public string PrinterName { get; set; }
        public string CP { get; set; }

        public bool Open(string name)
        {
            try
            {
                // OpenOrCreate creates the file when the name does not exist yet.
                fs = new FileStream(name, FileMode.OpenOrCreate, FileAccess.Write);
                // When the stream can seek, output is appended to an existing file rather than
                // overwriting it.
                if (fs.CanSeek)
                {
                    fs.Seek(0, SeekOrigin.End);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void PrintByte(byte[] data)
        {
            fs.Write(data, 0, data.Length);
        }

        public void Print(string s)
        {
            PrintByte(Encode(s));
        }

        public void PrintLine(string s)
        {
            // Lines end with "\n" only, with no "\r".
            Print(s + "\n");
        }

        public void Close()
        {
            fs.Close();
        }

        private byte[] Encode(string s)
        {
            Encoding enc;
            // "1250->437" reduces the ten Croatian letters to plain letters before using code page
            // 437. "1250->csdz" swaps them one-for-one for ASCII punctuation and sends ASCII.
            // "1250->1250" keeps code page 1250. Any other value, null included, uses code page
            // 852.
            if (CP == "1250->437")
            {
                s = Replace(s, "čćžšđČĆŽŠĐ", "cczsdCCZSD");
                enc = Encoding.GetEncoding(437);
            }
            else if (CP == "1250->csdz")
            {
                s = Replace(s, "ČĆŽŠĐčćžšđ", "^]@[\\~}`{|");
                enc = Encoding.ASCII;
            }
            else if (CP == "1250->1250")
            {
                enc = Encoding.GetEncoding(1250);
            }
            else
            {
                enc = Encoding.GetEncoding(852);
            }
            // Each character gives one byte: below 0x80 it is copied, otherwise the first byte of
            // its encoding in enc is used. The output length always equals the input length.
            byte[] b = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                // kontrolni znakovi i ASCII idu kao isti bajt
                b[i] = s[i] < 0x80 ? (byte)s[i] : enc.GetBytes(s.Substring(i, 1))[0];
            }
            return b;
        }

        private static string Replace(string s, string from, string to)
        {
            // Characters are mapped by position, from[i] to to[i], so the two strings must have
            // the same length.
            for (int i = 0; i < from.Length; i++)
            {
                s = s.Replace(from[i], to[i]);
            }
            return s;
        }
    }
}
