/*
 * Watches for an uploaded firmware ZIP on a background thread and installs it once the file stops
 * growing. The archive's embedded info XML must name the configured firmware. After that, every
 * entry is extracted over the application directory and the device reboots. Each file about to be
 * overwritten is first renamed with a trailing mark. Marked files are deleted when the thread next
 * starts, or moved back if the install throws. A shared static message carries status text for
 * display, and a small XML status file is written when an upload is rejected or fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.IO;
using System.Xml;
using System.Xml.Linq;

using Ionic.Zip;

namespace ZallaNex
{
    public static class FwUpdate
    {
        private const string MODULE_NAME = "FmwUpdate";
        private const string FW_INFO_FILE = "FirmwareInfo.xml";
        const string FW_UPDATE_PWD = "<FW_UPDATE_PASSWORD>";

        /// <summary>
        /// Suffix added to a file that is being replaced, e.g. "app.exe" becomes "app.exe___".
        /// CleanOldFirmware deletes such files and RestoreOldFirmware renames them back.
        /// </summary>
        const string DELETE_MARK = "___";

        

        private static Thread mainThread;
        private static string fwUpdateFile;
        private static string baseDir;
        /// <summary>
        /// Set by Shutdown and read by the worker loop once per iteration.
        /// </summary>
        private static bool stopThread = false;
        /// <summary>
        /// Set by the worker thread itself; Initialize and Shutdown poll it to learn whether the
        /// loop has started or ended.
        /// </summary>
        private static bool isRunning = false;
        private static string fwMessage = "";

        public static int Initialize()
        {
            try
            {
                baseDir = FileSystem.AppPath + "\\";
                fwUpdateFile = FileSystem.FW_UPDATE_FILE;

                mainThread = new Thread(FwUpdateThread);
                stopThread = false;
                mainThread.Start();

                // Waits at most 50 × 100 ms = 5 s for the worker to report itself running. Returns
                // 0 on success, -1 on timeout and -255 if starting the thread threw.
                for (int i = 0; i < 50; i++)
                {
                    if (isRunning)
                    {
                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Driver is running");
                        return 0;
                    }
                    Thread.Sleep(100);
                }
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, "Driver is not running - TIMEOUT");
                return -1;
            }
            catch (Exception ex)
            {
                SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Driver initialization error. {0}\r\n{1}", ex.Message, ex.StackTrace));
            }
            return -255;
        }

        public static void Shutdown()
        {
            stopThread = true;
            // Gives the loop up to 50 × 100 ms = 5 s to notice the flag and exit, then returns
            // whether or not it has stopped.
            for (int i = 50; isRunning && i > 0; i--)
            {
                Thread.Sleep(100);
            }
        }


        public static bool IsRunning
        {
            get
            {
                return isRunning;
            }

        }

        public static string Message
        {
            get
            {
                return fwMessage;
            }
            set
            {
                fwMessage = value;
            }
        }

        public static void ClearMessage()
        {
            fwMessage = "";
        }
        ////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        //   Main fw_update thread
        //

        private static void FwUpdateThread()
        {
            long fileSize = 0;
            int timeout = 0;
            isRunning = true;
            // Created once and refreshed on each poll, because FileInfo caches the length from its
            // last read.
            FileInfo FInfo = new FileInfo(fwUpdateFile);

            // Files marked during an earlier update are removed once, before polling begins.
            CleanOldFirmware(baseDir);

            while (!stopThread)
            {

                try
                {
                    if (File.Exists(fwUpdateFile))
                    {
                        FInfo.Refresh();
                        // Each poll is about 1 s apart. A changed length resets the counter, so
                        // the install starts only on the fourth poll in a row with the same length
                        // (timeout reaching 4).
                        if (fileSize != FInfo.Length)
                        {
                            fileSize = FInfo.Length;
                            timeout = 0;
                        }
                        else
                        {
                            if (++timeout > 3)
                            {
                                try
                                {

                                    // ZIP file size hasn't change during the last 3 seconds ...
                                    if (CheckFirmware())
                                    {
                                        fwMessage = "New firmware uploaded. <br /> Installing ... Please wait !";
                                        OEConsole.WriteLine("New firmware uploaded.  Installing ...");
                                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "New firmware uploaded. Installing ...");

                                        // Update Firmware (ZIP archive)
                                        UpdateFirmware();
                                        fwMessage = "New firmware successfully installed. <br /> Rebooting device ... Please wait !";
                                        OEConsole.WriteLine("New firmware successfully installed. Rebooting device ...");
                                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "New firmware successfully installed");

                                        Thread.Sleep(1000);
                                        Program.Shutdown();
                                        SysBoot.Reboot(SysBoot.RebootRequest.FirmwareUpdate);

                                    }
                                    else
                                    {
                                        fwMessage = "Invalid firmware detected. <br /> Update aborted !";
                                        OEConsole.WriteLine("Invalid firmware detected. Update aborted !");
                                        SysLog.Write(SysLog.LogType.Info, MODULE_NAME, "Invalid firmware detected. Update aborted !");
                                        // The rejected upload has already been deleted inside
                                        // CheckFirmware, so the next poll sees no file and resets
                                        // the counters.
                                        BuildFirmwareFile("Invalid firmware detected");
                                    }
                                }
                                catch (Exception e)
                                {
                                    fwMessage = string.Format("Firmware update failed. <br />{0}", e.Message);
                                    OEConsole.WriteLine(string.Format("Firmware update failed ({0})", e.Message));
                                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}", e.Message));
                                    BuildFirmwareFile("Firmware update failed (Exception)");

                                    // Moves any marked originals back over files that were partly
                                    // extracted. The upload is then deleted so the same archive is
                                    // not retried.
                                    RestoreOldFirmware(baseDir);

                                    File.Delete(fwUpdateFile);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With no file present the counters return to zero, so the next upload is
                        // timed from scratch.
                        fileSize = 0;
                        timeout = 0;
                    }

                    Thread.Sleep(1000);
                }
                catch (Exception ex)
                {
                    // Keeps the loop alive after an unexpected error; an exception thrown here
                    // skips that iteration's one-second sleep.
                    SysLog.Write(SysLog.LogType.Error, MODULE_NAME, string.Format("Software Exception. {0}\r\n{1}", ex.Message, ex.StackTrace));
                }
            }
            isRunning = false;

        }

        //
        // Check the firmware before installing it !!!
        //


        public static bool CheckFirmware()
        {
            // Looks only for a non-directory entry named exactly FirmwareInfo.xml. It extracts
            // that entry to memory, decrypting it if needed, and parses it as ASCII. It then
            // compares the Name child of the first FirmwareInfo element with the configured
            // firmware name. The scan stops at the first such entry. Errors from reading or
            // parsing propagate to the caller.
            bool ok= false;

            if (File.Exists(fwUpdateFile))
            {

                using (ZipFile zip = ZipFile.Read(fwUpdateFile))
                {
                    foreach (ZipEntry e in zip)
                    {
                        if (!e.IsDirectory && e.FileName == FW_INFO_FILE)
                        {
                            MemoryStream os = new MemoryStream();

                            if (e.UsesEncryption)
                                e.ExtractWithPassword(os, FW_UPDATE_PWD);
                            else
                                e.Extract(os);

                            XmlDocument doc = new XmlDocument();
                            // With no resolver, loading the XML does not fetch external entities
                            // or DTDs.
                            doc.XmlResolver = null;
                            byte[] buffer = os.ToArray();
                            doc.LoadXml(System.Text.Encoding.ASCII.GetString(buffer, 0, buffer.Length));

                            XmlNodeList FInfo = doc.GetElementsByTagName("FirmwareInfo");
                            XmlNode name = FInfo[0].SelectSingleNode("Name");
                             if (name.InnerText == SysConfig.FirmwareName )
                            {
                                ok = true;
                            }

                            break;
                         }
                  
                    }
                }
                // An archive without a matching info entry is deleted here, so the caller does not
                // need to remove it.
                if (!ok)
                    File.Delete(fwUpdateFile);
 

            }
            return ok;
        }

        private static void UpdateFirmware()
        {
            string fileName, delFileName;
            // Runs in two passes: every entry name is validated before anything is extracted, so
            // one bad name aborts the update with no files touched.
            using (ZipFile zip = ZipFile.Read(fwUpdateFile))
            {
                foreach (ZipEntry e in zip)
                {
                    if (!IsEntryInsideBaseDir(e.FileName))
                        throw new IOException("Invalid file name in firmware archive");
                }

                foreach (ZipEntry e in zip)
                {
                    if (!e.IsDirectory)
                    {
                         fileName = string.Format("{0}{1}", baseDir, e.FileName);
                         // The info entry is used only for validation and is not installed.
                         if (e.FileName == FW_INFO_FILE)
                             continue;
                         
                        // Rename the file to be deleted on the next reboot !!
                         if (File.Exists(fileName))
                        {
                            delFileName = string.Format("{0}{1}", fileName, DELETE_MARK);
                            File.Delete(delFileName);
                            File.Move(fileName, delFileName);
                        }


                        // Now update the file ...

                        if (e.UsesEncryption)
                            e.ExtractWithPassword(baseDir, ExtractExistingFileAction.OverwriteSilently, FW_UPDATE_PWD);
                        else
                            e.Extract(baseDir, ExtractExistingFileAction.OverwriteSilently);
                    }

                }
            }
            // Removes the upload so the polling loop does not install it again.
            File.Delete(fwUpdateFile);
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Rejects an empty name, any colon, a leading slash or backslash, and any segment of two
        /// or more characters made only of spaces and dots. For example, "bin/../x.dll" fails on
        /// "..", while "./a.dll" passes because "." has length 1.
        /// </summary>
        private static bool IsEntryInsideBaseDir(string entryName)
        {
            if (string.IsNullOrEmpty(entryName))
                return false;
            if (entryName.IndexOf(':') >= 0 || entryName[0] == '/' || entryName[0] == '\\')
                return false;
            foreach (string part in entryName.Split('/', '\\'))
            {
                if (part.Length > 1 && part.TrimEnd(' ', '.').Length == 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Recurses through all subdirectories. A file that cannot be deleted is reported on the
        /// console and skipped, but errors while listing a directory propagate.
        /// </summary>
        private static void CleanOldFirmware(string targetDirectory)
        {
            string[] fileEntries = Directory.GetFiles(targetDirectory);
            foreach (string fileName in fileEntries)
            {
                try
                {
                    if (fileName.EndsWith(DELETE_MARK))
                        File.Delete(fileName);

                }
                catch (Exception e)
                {
                    OEConsole.WriteLine("Cleaning : " + e.Message);
                }
            }

            // Recurse into subdirectories of this directory.
            string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
            foreach (string subdirectory in subdirectoryEntries)
                CleanOldFirmware(subdirectory);
        }


        /// <summary>
        /// Strips the mark from each marked file, e.g. "cfg.xml___" becomes "cfg.xml", and moves it
        /// back over the newly extracted file, recursing into subdirectories. The first exception
        /// silently ends the whole restore.
        /// </summary>
        private static void RestoreOldFirmware(string targetDirectory)
        {
            try
            {
                string[] fileEntries = Directory.GetFiles(targetDirectory);
                string orgFileName;
                foreach (string file in fileEntries)
                {

                    if (file.EndsWith(DELETE_MARK))
                    {
                        orgFileName = file.Remove(file.Length - DELETE_MARK.Length, DELETE_MARK.Length);
                        File.Delete(orgFileName);
                        File.Move(file, orgFileName);
                    }
                }

                // Recurse into subdirectories of this directory.
                string[] subdirectoryEntries = Directory.GetDirectories(targetDirectory);
                foreach (string subdirectory in subdirectoryEntries)
                    RestoreOldFirmware(subdirectory);
            }
            catch { }

        }



        public static void BuildFirmwareFile(string status)
        {
            // Writes Name, Version and Status under a Firmware root, overwriting any earlier
            // status file.
            new XDocument(
            new XElement("Firmware",
                new XElement("Name", SysConfig.FirmwareName),
                new XElement("Version", SysConfig.FirmwareVersion),
                new XElement("Status", status))).Save(FileSystem.FW_INFO_FILE);

        }


    }
}
