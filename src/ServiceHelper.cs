using System;
using log4net;

namespace TORTEZA.Sys.ServiceHelper
{
    /// <summary>
    /// What the writers share: the logger and the folder for files whose paths are too long.
    /// </summary>
    public static class Message
    {
        public static ILog ObjLogger = LogManager.GetLogger(typeof(Message));

        /// <summary>The folder, under the short folder path, that takes files whose paths are too long.</summary>
        public static string IssueFileFolderName = "IssueFiles";

        /// <summary>The last file moved into the issue-file folder.</summary>
        public static string IssueFilePath;
    }
}
