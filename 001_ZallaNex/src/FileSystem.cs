/*
 * Builds the absolute paths for the application directory, its config, log, data and web
 * subfolders, and the config, firmware and database files inside them. It exposes these paths
 * through read-only static properties. Initialize must run first, because until it has assigned
 * the fields every property returns null. It takes the base directory from the executing
 * assembly's code base and creates any missing subfolders. It then builds each file path by
 * joining names with backslashes, so every result is a Windows-style path.
 */
using System.IO;
using System.Reflection;


namespace ZallaNex
{
    //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
    //   FILE SYSTEM MODULE
    //
    // This module Centralizes all the "system" paths
    // used for things like accessing various files
    // on a filesystem.
    //
    public static class FileSystem
    {
        // fields
        private static string app_path;
        private static string config_path;
        private static string log_path;
        private static string access_data_path;
        private static string web_path;
        private static string app_exe_file;
        private static string sys_config_file;
        private static string tbs_config_file;
        private static string com1_config_file;
        private static string com2_config_file;
        private static string lon_config_file;
        private static string fw_update_file;
        private static string fw_info_file;
        private static string log_file;
        private static string access_data_file;
        
    //*--*--**--*--**--*--**--*--**--*--**--*--**--*--*
    //   INITIALIZE PATHS
    //
    // This function should get called first in order
    // to read the location of the executing assembly
    // and set up the paths that will be used.
    //
    public static int Initialize()
    {

        // Any exception in the block below goes to the catch and returns -255. Fields assigned
        // before the failure keep their new values, and later ones keep whatever they held before.
        try
        {
            // get the current path this assembly is located at
            app_path = Path.GetDirectoryName(new System.Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
            // construct application EXE file
            app_exe_file = string.Format("{0}\\{1}.exe", app_path, Assembly.GetExecutingAssembly().GetName().Name);
            // calculate dependant paths
            config_path = app_path + "\\config";
            // Example: if the assembly sits in C:\app, these become C:\app\log, C:\app\data and
            // C:\app\web, alongside C:\app\config.
            log_path = app_path + "\\log";
            access_data_path = app_path + "\\data";
            web_path = app_path + "\\web";            
            // if any of the directories don't exist then create them
            if (!Directory.Exists(config_path))
                Directory.CreateDirectory(config_path);
            // Each folder is created only when it is absent, so calling Initialize again leaves
            // existing folders and their contents alone.
            if (!Directory.Exists(log_path))
                Directory.CreateDirectory(log_path);
            if (!Directory.Exists(access_data_path))
                Directory.CreateDirectory(access_data_path);
            if (!Directory.Exists(web_path))
                Directory.CreateDirectory(web_path);
            // now compute the rest of the relevant files
            sys_config_file = config_path + "\\sys_config.xml";
            // These files are only named here, not created or checked, so callers must handle a
            // file that does not exist yet.
            tbs_config_file = config_path + "\\tbs_driver.xml";
            com1_config_file = config_path + "\\com1_driver.xml";
            com2_config_file = config_path + "\\com2_driver.xml";
            lon_config_file = config_path + "\\lon_config.xml";
            // The firmware update and info files sit directly in the application directory, not in
            // the config folder.
            fw_update_file = app_path + "\\fw_update";
            fw_info_file = app_path + "\\firmware.xml";
            // Both database files live in their own subfolders, which were created above so the
            // folders exist before any database is opened there.
            log_file = log_path + "\\syslog.db";
            access_data_file = access_data_path + "\\access_data.db";
            // 0 is the only success code; callers must compare against it, since -255 is the
            // failure value.
            return 0;
        }
        catch
        {
            return -255;
        }
    }


        //
        // Properties
        //
        public static string SYS_CONFIG_FILE
        {
            // Each property returns the field set by Initialize and stays null until Initialize
            // has reached that assignment.
            get { return sys_config_file; }
        }
        public static string TBS_CONFIG_FILE
        {
            get { return tbs_config_file; }
        }
        public static string COM1_CONFIG_FILE
        {
            get { return com1_config_file; }
        }
        public static string COM2_CONFIG_FILE
        {
            get { return com2_config_file; }
        }
        public static string LON_CONFIG_FILE
        {
            get { return lon_config_file; }
        }
        public static string FW_UPDATE_FILE
        {
            get { return fw_update_file; }
        }
        public static string FW_INFO_FILE
        {
            get { return fw_info_file; }
        }
        public static string LOG_DB_NAME
        {
            get { return log_file; }
        }
        public static string ACCESS_DATA_DB_NAME
        {
            get { return access_data_file; }
        }
        /// <summary>
        /// The name is built from the assembly name plus ".exe", whatever the assembly's actual
        /// file name on disk.
        /// </summary>
        public static string AppExeFile
        {
            get { return app_exe_file; }
        }
        public static string AppPath
        {
            get { return app_path; }
        }
        public static string ConfigPath
        {
            get { return config_path; }
        }
        public static string LogPath
        {
            get { return log_path; }
        }
        public static string AccessDataPath
        {
            get { return access_data_path; }
        }
        public static string WebPath
        {
            get { return web_path; }
        }




    }
}
