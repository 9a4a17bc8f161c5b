/*
 * Wraps one INI file, whose path is fixed at construction, around the Windows profile functions in
 * kernel32 so callers can list sections and read or write keys as typed values. Every typed Read
 * goes through the string Read, converts the text with System.Convert, and reports failure by
 * returning false and storing a message in LastError instead of throwing. Every typed Write turns
 * its value into text with ToString and passes it to the string Write. No file handle is kept
 * open; each call reaches the file by path, so an instance holds only the path and the last error
 * text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics.Eventing.Reader;

using System.Runtime.InteropServices;
using System.Management;
using Newtonsoft.Json.Linq;

namespace QuavaLor
{
    namespace common
    {
        /// <summary>
        /// One instance serves one file path; LastError is shared by all Read overloads, so read it
        /// right after the call whose false result it explains.
        /// </summary>
        class Ini
        {
            #region INI

            /// <summary>
            /// No CharSet is given, so the ANSI form of each function is bound. A path without a
            /// directory makes Windows look in the Windows directory, not the working directory.
            /// </summary>
            [DllImport("kernel32")]
            private static extern long WritePrivateProfileString(string sSection, string sKey, string sValue, string sPath);

            [DllImport("kernel32")]
            private static extern int GetPrivateProfileString(string sSection, string sKey, string sDefault, System.Text.StringBuilder sReturn, int nSize, string sPath);

            /// <summary>
            /// Fills the buffer with section names separated by single nulls and ended by a double
            /// null; ReadSection decodes that layout.
            /// </summary>
            [DllImport("kernel32.dll")]
            private static extern int GetPrivateProfileSectionNames(byte[] lpszReturnBuffer, int nSize, string lpFileName);

            private string _sIniPath = "";

            /// <summary>
            /// Holds the message from the most recent failed typed Read; a later success never
            /// clears it, so an old message can remain.
            /// </summary>
            public string LastError { get { return _sLastError; } }

            private string _sLastError = "";
            /// <summary>
            ///
            /// </summary>
            /// <param name="sIniPath"></param>ini路径
            public Ini(string sIniPath) { _sIniPath = sIniPath; }

            public List<string> ReadSection()
            {
                // The names of all sections, with their separators, must fit in these 20480 bytes,
                // or the API cuts the list short.
                byte[] SectionNameBytes = new byte[1024 * 20];
                GetPrivateProfileSectionNames(SectionNameBytes, 1024 * 20, _sIniPath);
                // Encoding.Default matches the ANSI bytes. For example, "A\0Bc\0\0" followed by
                // unused zero bytes trims to "A\0Bc" and splits to ["A","Bc"]. A missing file
                // gives an empty list.
                string[] SectionName = System.Text.Encoding.Default.GetString(SectionNameBytes).Trim('\0').Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);

                List<string> ls = new List<string>();
                foreach (string section in SectionName)
                {
                    ls.Add(section);
                }
                return ls;
            }

            /// <summary>
            ///
            /// </summary>
            /// <param name="sSection"></param>类别小段
            /// <param name="sKey"></param>例如:FileFullPath
            /// <returns></returns>
            public string Read(string sSection, string sKey)
            {
                // The API copies at most 1023 characters plus a terminator, so longer values come
                // back cut.
                StringBuilder strSB = new StringBuilder(1024);
                // A missing section or key yields the "" default, which looks the same as a key
                // set to empty.
                GetPrivateProfileString(sSection, sKey, "", strSB, (1024), _sIniPath);
                return strSB.ToString();
            }

            /// <summary>
            /// Always returns true, since the string form has no conversion that can fail.
            /// </summary>
            public bool Read(string sSection, string sKey, ref string sValue)
            {
                sValue = Read(sSection, sKey);
                return true;
            }

            /// <summary>
            ///
            /// </summary>
            /// <param name="sSection"></param>
            /// <param name="sKey"></param>
            /// <param name="bValue"></param>
            /// <returns>
            ///  true 读取成功，false 读取失败
            /// </returns>
            public bool Read(string sSection, string sKey, ref bool bValue)
            {
                try
                {
                    // Reset first so a failed conversion leaves false in the caller's variable
                    // rather than its earlier value.
                    bValue = false;
                    // Accepts "True" or "false" in any case, as written by Write(bool); "1", "yes"
                    // or a missing key ("") throw FormatException and lead to false.
                    bValue = Convert.ToBoolean(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    // The fixed prefix names the target type and the exception text follows it.
                    _sLastError = "字符串轉bool錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref short nValue)
            {
                try
                {
                    nValue = 0;
                    // Out-of-range text such as "40000" throws OverflowException, and empty or
                    // non-numeric text throws FormatException; both end in the catch.
                    nValue = Convert.ToInt16(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉Int16錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref int nValue)
            {
                try
                {
                    nValue = 0;
                    // A sign and surrounding whitespace are accepted, but group separators are
                    // not, so "1,000" fails.
                    nValue = Convert.ToInt32(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉Int32錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref long nValue)
            {
                try
                {
                    nValue = 0;
                    nValue = Convert.ToInt64(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉Int64錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref float fValue)
            {
                try
                {
                    fValue = 0;
                    // Parsing uses the current culture and also allows group separators. Under a
                    // comma-decimal culture such as German, "1.5" reads as 15, so values
                    // round-trip only when writer and reader share a culture.
                    fValue = Convert.ToSingle(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉float錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref double fValue)
            {
                try
                {
                    fValue = 0;
                    fValue = Convert.ToDouble(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉double錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref ushort nValue)
            {
                try
                {
                    nValue = 0;
                    // Negative text such as "-1" throws OverflowException for unsigned types,
                    // returning false with nValue left at 0.
                    nValue = Convert.ToUInt16(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉UInt16錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref uint nValue)
            {
                try
                {
                    nValue = 0;
                    nValue = Convert.ToUInt32(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉UInt32錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref ulong nValue)
            {
                try
                {
                    nValue = 0;
                    nValue = Convert.ToUInt64(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉UInt64錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public bool Read(string sSection, string sKey, ref DateTime dtValue)
            {
                try
                {
                    // Unlike the other overloads, dtValue is not reset first, so on failure it
                    // keeps the caller's value; parsing follows the current culture.
                    dtValue = Convert.ToDateTime(Read(sSection, sKey));
                }
                catch (Exception err)
                {
                    _sLastError = "字符串轉DateTime錯誤, " + err.Message;
                    return false;
                }
                return true;
            }

            public void Write(string sSection, string sKey, string sValue)
            {
                // The API creates the file, section and key when missing; a null sKey removes the
                // whole section and a null sValue removes the key. The result of the call is not
                // checked.
                WritePrivateProfileString(sSection, sKey, sValue, _sIniPath);
            }

            public void Write(string sSection, string sKey, bool bValue)
            {
                // Writes "True" or "False", which Read(bool) parses back.
                Write(sSection, sKey, bValue.ToString());
            }

            public void Write(string sSection, string sKey, short nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, int nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, long nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, ushort nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, uint nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, ulong nValue)
            {
                Write(sSection, sKey, nValue.ToString());
            }

            public void Write(string sSection, string sKey, float fValue)
            {
                // Uses the current culture's decimal separator; see the float Read for what that
                // does to a later read.
                Write(sSection, sKey, fValue.ToString());
            }

            public void Write(string sSection, string sKey, double fValue)
            {
                Write(sSection, sKey, fValue.ToString());
            }

            public void Write(string sSection, string sKey, DateTime dtValue)
            {
                // The current culture's general format drops fractional seconds, so a value read
                // back loses its sub-second part.
                Write(sSection, sKey, dtValue.ToString());
            }

            #endregion INI
        }
    }
}
