/*
 * Checks a download server for newer BIOS, driver or GPU firmware for a display adapter, and
 * returns an UpdateInfo for the first newer item or null. Check picks a checker by kind, and each
 * checker downloads an INI file to the temp folder through GetIni, reads it with Ini and compares
 * the offered versions with the installed one. BIOS and driver INIs list numbered Item sections
 * that ParseIni reads, while firmware uses one shared INI keyed by subsystem id. The server comes
 * from QUAVALOR_UPDATE_SERVER when that variable is set.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;
using QuavaLor.common;

namespace QuavaLor
{
    public class Update
    {
        public enum Type
        {
            Driver,
            Software,
            Firmware,
            Bios
        }

        /// <summary>
        /// This is read once, when the class is first used. An empty string here makes MatchOS
        /// reject every driver item.
        /// </summary>
        static string OS = OSVersion();

        //Download server; the environment variable QUAVALOR_UPDATE_SERVER points a run at another one
        static string Server
        {
            get { return Environment.GetEnvironmentVariable("QUAVALOR_UPDATE_SERVER") ?? @"https://download.vendor.example/"; }
        }

        //Check file size
        static long GetFileSize(string sUrl)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(sUrl);

            httpWebRequest.AllowAutoRedirect = true;
            httpWebRequest.KeepAlive = false;
            httpWebRequest.ProtocolVersion = HttpVersion.Version10;
            httpWebRequest.ServicePoint.ConnectionLimit = 24;

            // Any failure, including HTTP error statuses for which GetResponse throws, yields 0
            // instead of an exception.
            try
            {
                using (var response = httpWebRequest.GetResponse())
                {
                    return response.ContentLength;
                }
            }
            catch
            {
                return 0;
            }
        }

        //Download method
        static bool Download(string sUrl, string sSavePath)
        {
            try
            {
                WebResponse myWebResponse = WebRequest.Create(sUrl).GetResponse();
                if (myWebResponse == null)
                    return false;

                using (myWebResponse)
                using (Stream responseStream = myWebResponse.GetResponseStream())
                using (Stream fileStream = new FileStream(sSavePath, FileMode.Create))
                {
                    // Copies the body in 1 KB chunks until Read returns 0. Any exception, such as
                    // a failed file create or a dropped connection, reports false.
                    byte[] buff = new byte[1024];
                    long lTotal = 0;
                    int  count = responseStream.Read(buff, 0, buff.Length);


                    while (count > 0)
                    {
                        // Direct content to file stream
                        fileStream.Write(buff, 0, count);

                        lTotal += count;

                        // Read from response and write to file again
                        count = responseStream.Read(buff, 0, buff.Length);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Software and any other kind return null. BIOS and driver lookups use only the model
        /// name, while firmware needs the whole display record for its SSID and PID.
        /// </summary>
        public static UpdateInfo Check(Type type, GvDisplay disp, string sVersion)
        {

            switch (type)
            {
                case Type.Bios:
                    return CheckBios(disp.info.Modelname, sVersion);
                case Type.Driver:
                    return CheckDriver(disp.info.Modelname, sVersion);
                case Type.Firmware:
                    return CheckFirmware(disp, sVersion);
                default:
                    return null;
            }
        }

        static UpdateInfo  CheckFirmware(GvDisplay disp, string sVersion)
        {
            var update = new UpdateInfo();

            // The random query value makes each request URL differ, and GetIni drops it when
            // naming the temp file.
            var ini = GetIni(Server + @"FileList/vga_files/vga_bios/VGA_FW/NewFlash.ini?rand=" + new Random().Next().ToString());

            if (ini == null)
                return null;

            // Section names are the SSID as four uppercase hex digits, so SSID 0x1A2B gives 1A2B.
            // The fallback appends an underscore and the PID to that name.
            var sSection    = disp.info.SSID.ToString("X4");
            var sProgram    = "";
            ini.Read(sSection, "Program", ref sProgram);

            //if no match, retry with SSID and Device Id
            if (String.IsNullOrEmpty(sProgram))
            {
                sSection    = disp.info.SSID.ToString("X4") + "_" + disp.info.PID;
                if (!ini.Read(sSection, "Program", ref sProgram))
                {
                    return null;        //still no match
                }
            }

            var iVersion    = 0;
            var lVer        = 0;

            //Today, gpu firmware version is ingeter only with 'F' prefix.
            Int32.TryParse(sVersion.Replace("F", ""), out lVer);

            // Every F is removed from the installed version before parsing, so F12 becomes 12, and
            // unparsable text leaves lVer at 0. An INI Version of 13 then passes the check, while
            // 12 or lower returns null.
            ini.Read(sSection, "Version", ref iVersion);
            if (iVersion <= lVer)
            {
                return null;
            }

            var sSubffix =  ini.Read(sSection, "Subffix");
            if (string.IsNullOrEmpty(sSubffix))
            {
                sSubffix = ".zip";      //Default is zip file
            }

            // With Program ABC and no Subffix key, the result points at ABC.zip and gets the name
            // F13.zip for version 13. Its size comes from a separate request and is 0 if that
            // request fails.
            update.Url          = Server + @"FileList/vga_files/vga_bios/VGA_FW/" + sProgram + sSubffix;
            update.Version      = "F" + iVersion.ToString();
            update.Name         = update.Version + sSubffix;
            update.FileSize     = (ulong)GetFileSize(update.Url);

            var sDesc    = ini.Read(sSection, "Desc");
            // The pattern removes everything from a < to the next >, so <b>New</b> fan curve
            // becomes New fan curve.
            sDesc        = Regex.Replace(sDesc, "<(.[^>]*)>", "", RegexOptions.IgnoreCase);
            update.Descriptions = sDesc;

            return update;
        }

        static UpdateInfo CheckBios(string sModelname, string sVersion)
        {
            var list     = ParseIni(Server + "FileList/vga_files/vga_bios/" + sModelname + "/" + sModelname + ".ini",
                Type.Bios, sModelname);

            if (list == null)
                return null;

            // Items are checked in INI order and the first newer one is returned, which need not
            // be the highest. Model names without GV- use the plain numeric comparison, and GV-
            // models use the letter-digit BIOS scheme.
            foreach (var item in list)
            {
                if (sModelname.IndexOf("GV-") < 0) 
                {
                    if (FirmwareVerCompare(item.Version, sVersion))
                    {
                        return item;
                    }
                }
                else
                {
                    if (BiosVerCompare(item.Version, sVersion))
                    {
                        return item;
                    }
                }
            }
                
            return null;
        }

        static UpdateInfo CheckDriver(string sModelname, string sVersion)
        {
            var list = ParseIni(Server + "FileList/vga_files/vga_driver/" + sModelname + "/" + sModelname + ".ini",
                Type.Driver);

            if (list == null)
                return null;

            foreach (var item in list)
            {
                if (!MatchOS(item.OS))
                    continue;

                // System.Version needs dotted numeric strings such as 1.2.3. A malformed version
                // in the INI or in the argument throws instead of returning null.
                if (new Version(item.Version) > new Version(sVersion))
                {
                    return item;
                }
            }

            return null;
        }

        //Get Ini file
        static Ini GetIni(string sUrl)
        {
            //ini file name
            var sPath = Path.GetTempPath() + DateTime.Now.ToString("yyyyMMddHHmmssffff") + "_" + Path.GetFileName(sUrl).Split('?')[0];

            // The temp file name is a timestamp prefix plus the URL's file name without its query,
            // so NewFlash.ini?rand=5 gives NewFlash.ini, and repeated checks do not overwrite each
            // other.
            if (!Download(sUrl, sPath)) 
            {
                return null;
            }

            return new Ini(sPath);
        }

        // Parse Ini file of Driver or BIOS
        static List<UpdateInfo> ParseIni(string sUrl,Type type, string sModelname = "")
        {

            var ini = GetIni(sUrl);
            if (ini == null)
                return null;

            var results  = new List<UpdateInfo>();

            // Sections Item0, Item1 and so on are read until one has no version key, so a gap in
            // the numbering ends the list early. BIOS lists are read through BiosVer and driver
            // lists through DriverVer.
            for (int i = 0; /*Until no match*/; i++)
            {
                var item  = new UpdateInfo();

                var sSection      = "Item" + i.ToString();
                //Version
                item.Version     = ini.Read(sSection, type == Type.Bios ? "BiosVer" : "DriverVer");
                // An empty version marks the end of the list. Further on, a non-numeric FileSize
                // makes Convert.ToUInt64 throw out of the whole parse.
                if (string.IsNullOrEmpty(item.Version))
                    break;

                //Name
                item.Name= ini.Read(sSection, "FileToDn");

                //File size
                item.FileSize = Convert.ToUInt64(ini.Read(sSection, "FileSize"));


                //Release date
                item.ReleasedDate           = ini.Read(sSection, "Time");

                // Description, and strip Html tags
                var sDesc                    = ini.Read(sSection, "Desc");
                sDesc                        = Regex.Replace(sDesc, "<(.[^>]*)>", "", RegexOptions.IgnoreCase);
                item.Descriptions            = sDesc;


                //OS
                item.OS                      = ini.Read(sSection, "OS");

                //Generate url
                item.Url                      = (type == Type.Bios ?
                     Server + @"FileList/vga_files/vga_bios/" + sModelname + "/" :
                     Server + @"FileList/Driver/")
                     + ini.Read(sSection, "FileToDn");

                // BIOS files are fetched from the model's own folder and drivers from one shared
                // Driver folder, both named by FileToDn.
                results.Add(item);

            }

            return results;
        }

        //Check if OS match. The format in ini file looks like this : OS=Win7_32bit,Win7_64bit,Win567_32bit,Win567_64bit,Win8_32bit,Win8_64bit
        static bool MatchOS(string sOS)
        {
            // Each tag is a substring test on the INI list, paired with a substring test on the
            // WMI caption and the operating system's bitness rather than the process's. Only the
            // Win7, Win8, Win10 and Win11 tags are recognized, so other entries never match, and
            // the Windows 8 test also matches a caption containing Windows 8.1.
            if (sOS.IndexOf("Win7_32bit") >= 0)
            {
                if (OS.IndexOf("Windows 7") >= 0 && !Environment.Is64BitOperatingSystem)
                    return true;
            }


            if (sOS.IndexOf("Win7_64bit") >= 0)
            {
                if (OS.IndexOf("Windows 7") >= 0 && Environment.Is64BitOperatingSystem)
                    return true;
            }



            if (sOS.IndexOf("Win8_32bit") >= 0)
            {
                if (OS.IndexOf("Windows 8") >= 0 && !Environment.Is64BitOperatingSystem)
                    return true;
            }


            if (sOS.IndexOf("Win8_64bit") >= 0)
            {
                if (OS.IndexOf("Windows 8") >= 0 && Environment.Is64BitOperatingSystem)
                    return true;
            }


            if (sOS.IndexOf("Win10_32bit") >= 0)
            {
                if (OS.IndexOf("Windows 10") >= 0 && !Environment.Is64BitOperatingSystem)
                    return true;
            }


            if (sOS.IndexOf("Win10_64bit") >= 0)
            {
                if (OS.IndexOf("Windows 10") >= 0 && Environment.Is64BitOperatingSystem)
                    return true;
            }



            if (sOS.IndexOf("Win11_32bit") >= 0)
            {
                if (OS.IndexOf("Windows 11") >= 0 && !Environment.Is64BitOperatingSystem)
                    return true;
            }


            if (sOS.IndexOf("Win11_64bit") >= 0)
            {
                if (OS.IndexOf("Windows 11") >= 0 && Environment.Is64BitOperatingSystem)
                    return true;
            }



            return false;
        }

        //Get OS Version
        public static string OSVersion()
        {
            // Returns the Caption of the first Win32_OperatingSystem instance, or an empty string
            // when WMI fails or gives none.
            try
            {
                ManagementObject mngObj = GetMngObj("Win32_OperatingSystem");
                if (mngObj == null)
                    return string.Empty;

                return mngObj["Caption"] as string;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        static ManagementObject GetMngObj(string className)
        {
            ManagementClass mngClass = new ManagementClass(className);
            // Returns the first non-null instance, or null when the class has none.
            foreach (ManagementObject mngObj in mngClass.GetInstances())
            {
                if (mngObj != null)
                    return mngObj;
            }
            return null;
        }

        static bool FirmwareVerCompare(string sVer1, string sVer2)
        {
            // Trim removes F only at the ends, so F12 and F9 compare as 12 and 9 and yield true.
            // Any other non-digit text makes Convert.ToInt32 throw.
            sVer1 = sVer1.Trim(new char[] {'F'});
            sVer2 = sVer2.Trim(new char[] {'F'});

            return Convert.ToInt32(sVer1) > Convert.ToInt32(sVer2);

        }

        static int ToInt(string sData)
        {
            // Maps one digit or uppercase letter to a value from 0 to 35, so A gives 10. Anything
            // else gives -1.
            return "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(sData);
        }
        static bool BiosVerCompare(string sVer1, string sVer2) 
        {
            // Versions of different lengths never count as newer, so F5 against F5a returns false
            // either way round.
            if (sVer1.Length != sVer2.Length)
            {
                return false;
            }

            // The second character is the main version, such as the 5 in F5b. The third is the
            // sub-version, and any later characters are ignored.
            var sMainVer1    = sVer1.Substring(1,1).ToUpper();
            var sMainVer2    = sVer2.Substring(1, 1).ToUpper();

            var iMainVer1    = ToInt(sMainVer1);
            var iMainVer2    = ToInt(sMainVer2);

            if ( iMainVer1 < 0 || iMainVer2 < 0)
            {
                return false;
            }

            //for BIOS like F4, there is no sub-ver: newer only when the main version is higher
            if (sVer1.Length <= 2)
            {
                // For two-character versions only the main part decides: F4 against F3 gives 4 >
                // 3, which is true.
                return iMainVer1 > iMainVer2;
            }

            var sSubVer2     = sVer2.Substring(2, 1).ToUpper();
            var sSubVer1     = sVer1.Substring(2, 1).ToUpper();
            var iSubVer1     = String.IsNullOrEmpty(sSubVer1) ? 0 : ToInt(sSubVer1);
            var iSubVer2     = String.IsNullOrEmpty(sSubVer2) ?    0  : ToInt (sSubVer2);
            
            // If exactly one sub-version character falls outside 0-9 and A-Z, the pair returns
            // false. If both fall outside, the main versions decide alone.
            if ((iSubVer1 < 0 && iSubVer2 >= 0) ||
                (iSubVer2 < 0 && iSubVer1 >= 0))
            {
                return false;
            }
            else if (iSubVer1 < 0 && iSubVer2 < 0)
            {
                if (iMainVer1 > iMainVer2)
                    return true;

                return false;
            }
            else
            {
                // With valid sub-versions the main version decides first. F5b against F5a has
                // equal mains, and B = 11 > A = 10, so it is newer.
                if (iMainVer1 != iMainVer2)
                    return iMainVer1 > iMainVer2;
                if (iSubVer1 > iSubVer2)
                    return true;
                return false;

            }
        }

    }
}
