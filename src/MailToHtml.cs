/*
 * Turns a mail item, or the EML or MSG file behind it, into an HTML page with a header table of
 * sender, recipients, subject and attachments, then places the page and its attachments in the
 * destination folder. SaveMail drives this: it cleans the destination path, renders into a
 * temporary folder through GenerateHtmlFromEml or GenerateHtmlFromMailObject, and for the HTML
 * export copies page and attachments side by side so the page's relative links resolve. Paths over
 * 242 characters are moved to an issue folder, trimmed and numbered, and each move raises
 * onExportFileNameChanged. Disk-full errors raise eDriveFullInfo, and the static ExportType
 * carries the export kind between steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;
using log4net;
using log4net.Config;
using TORTEZA.SysMessagingItems;
using TORTEZA.MessagingHelper;
using TORTEZA.Sys.ServiceHelper;
using TORTEZA.Writer;

using MailBee.Mime;
using MailBee.Outlook;
using MailBee;
using System.Text;
using System.Text.RegularExpressions;

namespace HtmlWriter2
{
    /// <summary>
    /// Each instance keeps its own event subscribers and flags, but ExportType is static, so a
    /// value set during one conversion is seen by every instance afterwards.
    /// </summary>
    public class MailToHtml
    {
        /// <summary>
        /// Raised with no arguments whenever a copy, a folder creation or a write fails with a
        /// disk-full error; raiseEvent catches and logs any exception thrown by a handler.
        /// </summary>
        public delegate void ExportDriveFullInfo();
        public event ExportDriveFullInfo eDriveFullInfo;

        /// <summary>
        /// Raised with the original path and the replacement path or folder when a destination
        /// longer than 242 characters is moved or shortened. The ref overload of
        /// GetShortFilePathIfExceedsLongPath raises it only while m_isRaiseLongFilePath is true,
        /// and ProcessLongPath raises it every time.
        /// </summary>
        public delegate void ExportFileNameChanged(TORTEZA.Writer.ExportFileInfo p_exportFileNameChangedInfo);
        public event ExportFileNameChanged onExportFileNameChanged;

        public const string CLASS_NAME = "MailToHtml";
        /// <summary>
        /// Copied from SaveMail's p_diskFullInfo argument so that GenerateHtmlFromEml, which has no
        /// such parameter, can pass it on to the per-attachment save; when it is false, the save
        /// loops copy nothing.
        /// </summary>
        private bool m_diskFullInfo;
        /// <summary>
        /// Gates the file-name-changed event in the ref overload of
        /// GetShortFilePathIfExceedsLongPath. That method sets it back to true on exit, so clearing
        /// it suppresses the event for the next call only.
        /// </summary>
        private bool m_isRaiseLongFilePath;

        /// <summary>
        /// Set to "HTML" by SaveMail only when no temp folder was supplied, and no method here sets
        /// it back. Once set, it therefore stays "HTML" for every later conversion in the process.
        /// The renderers and SaveMail branch on it to choose between linking files beside the page
        /// and keeping them in the temp folder.
        /// </summary>
        public static string ExportType = string.Empty;
        /// <summary>
        /// Constructer
        /// </summary>
        public MailToHtml()
        {
            // Both flags start true, so the copy loops run and long-path moves are reported until
            // a caller passes otherwise.
            m_diskFullInfo = true;
            m_isRaiseLongFilePath = true;
            // Loads log4net settings from the application configuration; this runs again for every
            // new instance.
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// This Function creates a html form p_Params.objGenericMsgItem mailitem and stored it in the
        /// destination folder (p_Params.DestinationFolderPath) provided. It also
        /// return the destination fileName.
        /// </summary>
        /// <param name="SavedFilePath">Return the Created Html fileName</param>
        /// <param name="p_Params">CreateParams contains the filepath </param>
        /// <returns>true if sucess file is created</returns>
        internal bool SaveMail(CreateParams p_Params, out string SavedFilePath,
            out bool FileNameChanged, bool p_diskFullInfo)
        {
            // Stays false unless the HTML branch finishes both the attachment copy and the page
            // copy; the non-HTML branch returns true directly instead.
            bool rValue = false;
            // This is only a default: the renderer called below overwrites it through its out
            // parameter with the page it wrote, or with an empty string.
            string m_strTempPath = p_Params.TempStorageFolderPath + "\\Sys_Html.html";
            // Filled by SaveAttachToTempFolder with the temp copies; on the EML path it stays
            // empty, so the later copy steps have nothing to copy.
            List<string> AttchList = new List<string>();
            SavedFilePath = null;
            m_diskFullInfo = p_diskFullInfo;
            FileNameChanged = false;
            string rConvertedFilename = null;// Who ever wanna have this file name with extension is should be handy.
            string EmlFilePath = null;
            Mail mail = null;
            bool bMailObjectFlag = false;
            Random rndm = null;
            string TempPath = string.Empty;
            try
            {
                //here we create the htmlfileName -- proper name...
                rConvertedFilename = RemoveInvalidCharsFromFileName(p_Params.DestinationFileNameWithoutExtension);
                // The destination folder is rebuilt segment by segment so that characters invalid
                // in file names are replaced in every folder name except the first. Example:
                // C:\out\a?b becomes C:\out\a_b, and \\srv\share\Q3:plan becomes
                // \\srv\share\Q3_plan.
                string temp = "";
                string[] splitpath = p_Params.DestinationFolderPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; i++)
                {
                    // The first segment is copied together with whatever precedes it in the
                    // original string, so the drive colon in C: and the leading double backslash
                    // of a share path both survive.
                    if (i == 0)
                    {
                        //a share path (\\server\share) keeps its leading backslashes
                        temp = p_Params.DestinationFolderPath.Substring(0, p_Params.DestinationFolderPath.IndexOf(splitpath[i])) + splitpath[i];
                    }
                    else
                    {
                        foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                        {
                            splitpath[i] = splitpath[i].Replace(c, '_');
                        }
                        // Later segments are joined with single backslashes; because empty entries
                        // were removed by the split, runs of backslashes inside the path collapse
                        // to one.
                        temp += @"\" + splitpath[i];
                    }
                }
                // The cleaned folder is written back into p_Params, so the renderers and every
                // later step work with the cleaned path.
                p_Params.DestinationFolderPath = temp;
                // Example: folder C:\out\ and name Re: Plan give C:\out\Re_ Plan.html. The
                // trailing backslash is trimmed first so the separator is not doubled.
                SavedFilePath = p_Params.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + rConvertedFilename + ".html";
                if (p_Params != null)
                {
                    // The generic item must be a Mail here. Any other type throws
                    // InvalidCastException, which the outer catch logs, and SaveMail then returns
                    // false.
                    mail = (Mail)p_Params.objGenericMsgItem;
                    EmlFilePath = mail.m_strEMLFilePath;
                }
                // An empty temp folder path is the signal for the HTML export: ExportType becomes
                // HTML and a unique temp folder name is built.
                if (string.IsNullOrEmpty(p_Params.TempStorageFolderPath))
                {
                    ExportType = "HTML";

                    rndm = new Random();
                    //create unique temp path  
                    TempPath = p_Params.TempStorageFolderPath + "(" + rndm.Next().ToString() + ")";
                    p_Params.TempStorageFolderPath = TempPath;
                }
                //We check the emlfilepath first if not empty we try to convert eml else we convert the mail item 
                if (!string.IsNullOrEmpty(EmlFilePath) && File.Exists(EmlFilePath))
                    GenerateHtmlFromEml(out m_strTempPath, EmlFilePath, p_Params, p_Params.TempStorageFolderPath, true);
                else if (mail != null)
                {
                    //We save all attach to temp folder
                    if (!Directory.Exists(p_Params.TempStorageFolderPath))
                        Directory.CreateDirectory(p_Params.TempStorageFolderPath);
                    // Attachments must be on disk before the page is rendered, because the page
                    // names them and the later copy steps read their paths from AttchList.
                    SaveAttachToTempFolder(mail, p_Params.TempStorageFolderPath, ref AttchList, p_Params);
                    //Then Convert mail item to html file
                    GenerateHtmlFromMailObject(p_Params, out m_strTempPath);
                    //This code executing only in case of converting mailobject for other writers
                    if (p_Params.pdfPageDetails == null && ExportType != "HTML")
                        SaveAllMailObjectAttachmentsToDest(p_Params, AttchList, SavedFilePath, p_diskFullInfo);
                }
                //To avoid conflict in eml attachment saving in OWS we should return
                if (ExportType != "HTML")
                {
                    // Non-HTML exports end here with true, whatever the renderers returned; the
                    // temp folder is not deleted on this path.
                    return true;
                }

                //6222- changes to check Long File Path.
                bMailObjectFlag = GetShortFilePathIfExceedsLongPath(p_Params.ShortFolderPath, ref SavedFilePath);

                // The page path has just been renumbered or shortened if needed. Attachments go
                // into a folder named after the page's cleaned base name, which matches the
                // relative links the renderers wrote.
                rValue = SaveAllAttachmentsToDestFolder(p_Params, AttchList, SavedFilePath, m_strTempPath, p_diskFullInfo);
                // CreateHtml is on the left of && so the page is copied even when an attachment
                // copy failed; the result is true only if both steps succeeded.
                rValue = CreateHtml(SavedFilePath, p_diskFullInfo, m_strTempPath) && rValue;

                //Remove the folder created for Html generation
                if (Directory.Exists(TempPath))
                {
                    try
                    {
                        // A failed delete is ignored so a locked file cannot turn a finished
                        // export into a failure. A caller-supplied temp folder leaves TempPath
                        // empty, so only a folder generated above is ever removed.
                        Directory.Delete(TempPath, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception above, including a wrong item type, is logged here, and SaveMail
                // returns whatever rValue had reached.
                Message.ObjLogger.Error("MailToHtml->SaveMail :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                // Clearing the parameter only drops this method's reference; the caller's
                // CreateParams object is untouched.
                p_Params = null;
                mail = null;
            }
            return rValue;
        }

        /// <summary>
        /// This function checks whether the passed filePath exists.If the same file exists, a new file path is created and returned.
        /// </summary>
        /// <param name="p_strFilePath"></param>
        /// <returns></returns>
        internal string CreateNewFileIsFileExistAlready(string p_strFilePath)
        {
            string folderPath = String.Empty;
            string fileName = string.Empty;
            string fileExt = string.Empty;
            // Numbering starts at 1 and counts up until a free name is found. Example: with
            // C:\out\a.html and C:\out\a(1).html present, C:\out\a(2).html is returned.
            int count = 1;
            try
            {
                fileName = Path.GetFileNameWithoutExtension(p_strFilePath);
                folderPath = Path.GetDirectoryName(p_strFilePath);
                fileExt = Path.GetExtension(p_strFilePath);
                while (File.Exists(p_strFilePath))
                {
                    // Each candidate is built from the original base name rather than the previous
                    // candidate, so suffixes never stack up as a(1)(2).
                    p_strFilePath = folderPath + @"\" + fileName + "(" + count++.ToString() + ")" + fileExt;
                }
            }
            catch (Exception)
            {
            }
            // A path that does not exist comes back unchanged. Exceptions are swallowed, and the
            // last candidate reached is returned.
            return p_strFilePath;
        }

        /// <summary>
        /// This method checks whether the DestinationFilePath exceeds 242 chars.
        /// </summary>
        /// <param name="ShortFolderPath">The short Folder Path</param>
        /// <param name="DestinationFilePath">DestinationFilePath</param>
        /// <returns>true if Destination Path exceeds 242 chars..</returns>
        internal bool GetShortFilePathIfExceedsLongPath(string ShortFolderPath,
            ref string DestinationFilePath)
        {
            // This becomes the return value: it is true only when the path, after any numbering,
            // exceeds 242 characters. The ref path can be rewritten whether or not it is true.
            bool isLongFileName = false;
            string FilePath = DestinationFilePath;

            string FileNameWithoutExtension = null;
            string FileExtension = null;

            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    // An existing target is renumbered before the length test, so the length that
                    // gets checked is that of the numbered name.
                    if (File.Exists(FilePath))
                    {
                        DestinationFilePath = CreateNewFileIsFileExistAlready(FilePath);
                        FilePath = DestinationFilePath;
                    }

                    // Despite the variable name, this still holds the extension until the next
                    // step cuts it off. A name without a dot keeps the whole name, and
                    // FileExtension stays null.
                    FileNameWithoutExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
                    try
                    {
                        if (FileNameWithoutExtension.Contains("."))
                        {
                            FileNameWithoutExtension = FileNameWithoutExtension.Substring(0, FileNameWithoutExtension.LastIndexOf('.'));
                            // FileExtension is taken from the last dot of the full path. For a
                            // file name that contains a dot, this is the same dot that ends the
                            // base name.
                            FileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
                        }
                    }
                    catch (Exception)
                    {
                    }

                    //need to check this in UI case, because of attachment naming convention.
                    if (DestinationFilePath.Length > 242)
                    {
                        isLongFileName = true;
                    }
                    // Paths within the limit skip to the final else branch and come back as they
                    // are, apart from any numbering done above.
                    if (isLongFileName)
                    {
                        // The short folder is chosen in one of three ways. With no short folder
                        // given, the destination's own folder is used. If neither the short folder
                        // nor its issue subfolder exists, the subfolder is created. Otherwise, the
                        // issue subfolder name is appended unless the path already contains it.
                        if (string.IsNullOrEmpty(ShortFolderPath))
                        {
                            //if path is not set get within the Drive only
                            ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                        }
                        //only in RCM
                        else
                        {
                            if (!Directory.Exists(ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName)
                                && !Directory.Exists(ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\"))
                            {
                                try
                                {
                                    Directory.CreateDirectory(ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName);
                                }
                                catch (IOException e)
                                {
                                    // The low 16 bits of the HRESULT hold the Win32 error code.
                                    // For an HRESULT of 0x80070070, the mask 0xFFFF leaves 0x70,
                                    // which is 112.
                                    int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                                    if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                                    {
                                        raiseEvent();
                                    }
                                }
                                // The issue subfolder is used even if creating it failed; the
                                // later CreateDirectory attempt and the copy will then surface the
                                // error.
                                ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName;
                                // ChangedFileName receives the folder the file is moved to, not
                                // the final file path.
                                if (m_isRaiseLongFilePath)
                                {
                                    ExportFileInfo p_exportFileNameChangedInfo = new ExportFileInfo();
                                    p_exportFileNameChangedInfo.OriginalFileName = FilePath;
                                    p_exportFileNameChangedInfo.ChangedFileName = ShortFolderPath;
                                    if (onExportFileNameChanged != null)
                                        onExportFileNameChanged(p_exportFileNameChangedInfo);
                                }
                            }
                            else
                            {
                                // Contains is a substring test on the whole path, so a short
                                // folder that already includes the issue folder name is not nested
                                // a second time.
                                if ((ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\").Contains(Message.IssueFileFolderName))
                                    ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + @"\";
                                else
                                    ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName;
                                if (m_isRaiseLongFilePath)
                                {
                                    ExportFileInfo p_exportFileNameChangedInfo = new ExportFileInfo();
                                    p_exportFileNameChangedInfo.OriginalFileName = FilePath;
                                    p_exportFileNameChangedInfo.ChangedFileName = ShortFolderPath;
                                    if (onExportFileNameChanged != null)
                                        onExportFileNameChanged(p_exportFileNameChangedInfo);
                                }
                            }
                        }
                        try
                        {
                            // Creating the folder here lets the caller copy to the new path
                            // directly; a failure is only logged, and the later copy then fails on
                            // its own.
                            if (!Directory.Exists(ShortFolderPath))
                            {
                                Directory.CreateDirectory(ShortFolderPath);
                            }
                        }
                        catch (Exception ex)
                        {
                            Message.ObjLogger.Error("MailToHtml->GetShortFilePathIfExceedsLongPath :: ", ex);
                            Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                        }

                        // FilePath is rebuilt from the short folder and the base name alone,
                        // dropping the original directory entirely.
                        FilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + FileNameWithoutExtension;
                        int FileNameLength = FileNameWithoutExtension.Length;
                        if (!string.IsNullOrEmpty(FileExtension))
                        {//only in case of wtw              
                            // Trimming counts the extension against the limit. Example: a
                            // 230-character folder, a 20-character name and .html give 256
                            // characters. Each pass cuts one character until 231 + n + 5 is at
                            // most 242, which leaves 6 characters of the name.
                            if (FilePath.Length + FileExtension.Length > 242)
                            {
                                while (FilePath.Length + FileExtension.Length > 242)
                                {
                                    // A name is never cut below one character, so a folder that is
                                    // itself too long leaves the path over the limit.
                                    if (FileNameLength == 1)
                                    {
                                        break;
                                    }
                                    FilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" +
                                        FileNameWithoutExtension.Substring(0, FileNameLength - 1);
                                    FileNameLength--;
                                }
                            }
                            else
                            {
                                DestinationFilePath = FilePath + FileExtension; //need to set in case of IPM.Contact.
                            }
                        }
                        else
                            DestinationFilePath = FilePath + FileExtension;

                        //to check if file exists.
                        string NewFilePath = FilePath + FileExtension;
                        // The trimmed name can collide with an existing file, for example when two
                        // long names share their first characters, so it is renumbered here.
                        if (File.Exists(NewFilePath))
                        {
                            NewFilePath = CreateNewFileIsFileExistAlready(NewFilePath);
                            FilePath = NewFilePath;
                        }
                        else
                            FilePath = FilePath + FileExtension;
                    }
                    else
                    {
                        FilePath = DestinationFilePath;
                    }
                }
                // FilePath holds the final result of every branch and becomes the ref output.
                DestinationFilePath = FilePath;
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetShortFilePathIfExceedsLongPath :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            // Resetting the flag here is what makes a false m_isRaiseLongFilePath suppress the
            // event for a single call only.
            m_isRaiseLongFilePath = true;
            return isLongFileName;
        }

        /// <summary>
        /// This method checks whether the DestinationFilePath exceeds 242 chars.
        /// </summary>
        /// <param name="ShortFolderPath">The short Folder Path</param>
        /// <param name="DestinationFilePath">DestinationFilePath</param>
        /// <param name="SaveFileDirectlyInShortFolderPath">SaveFileDirectlyInShortFolderPath</param>
        /// <returns>returns a DestinationFilePath which is &lt;= 242 chars.</returns>
        internal string GetShortFilePathIfExceedsLongPath(string ShortFolderPath, 
            string DestinationFilePath, bool SaveFileDirectlyInShortFolderPath)
        {
            // Unlike the ref overload, this overload returns the new path and hands the moving,
            // numbering and trimming to ProcessLongPath.
            bool isLongFileName = false;
            string FilePath = DestinationFilePath;
            string FileNameWithoutExtension = null;
            string FileExtension = null;
            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    // When SaveFileDirectlyInShortFolderPath is true, or the destination folder
                    // does not exist, the path goes through ProcessLongPath whatever its length.
                    // Only a path in an existing folder that is within 242 characters is returned
                    // unchanged.
                    if (!SaveFileDirectlyInShortFolderPath)
                    {
                        if (CheckIfFolderIsPresent(DestinationFilePath))
                        {
                            FileNameWithoutExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('\\') + 1);
                            // For a file name without a dot, LastIndexOf returns -1 and Substring
                            // throws; the catch then returns the input path unchanged.
                            FileNameWithoutExtension = FileNameWithoutExtension.Substring(0, FileNameWithoutExtension.LastIndexOf('.'));
                            FileExtension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));

                            if (DestinationFilePath.Length > 242)
                            {
                                isLongFileName = true;
                            }
                            if (isLongFileName)
                            {
                                // CreateIssueFileFolder turns the short folder into its issue
                                // subfolder, creating it if needed, or falls back to the
                                // destination's own folder.
                                ShortFolderPath = CreateIssueFileFolder(ShortFolderPath, DestinationFilePath);

                                string Extension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));

                                bool saveAttachInNativeFormat = false;
                                DestinationFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, Extension, saveAttachInNativeFormat);
                            }
                            else
                            {
                                DestinationFilePath = FilePath;
                            }
                        }
                        else
                        {
                            string Extension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
                            bool saveAttachInNativeFormat = false;

                            DestinationFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, Extension, saveAttachInNativeFormat);
                        }
                    }
                    else
                    {
                        string Extension = DestinationFilePath.Substring(DestinationFilePath.LastIndexOf('.'));
                        bool saveAttachInNativeFormat = false;
                        DestinationFilePath = ProcessLongPath(ShortFolderPath, DestinationFilePath, Extension, saveAttachInNativeFormat);
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetShortFilePathIfExceedsLongPath :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            // Returns the rerouted path. The input comes back unchanged when it was null or empty,
            // or when an exception occurred before it was reassigned.
            return DestinationFilePath;
        }

        /// <summary>
        /// This method raises event "onExportFileNameChanged" , when the file is truncated 
        /// </summary>
        /// <param name="ShortFolderPath"></param>
        /// <param name="FilePath"></param>
        /// <param name="Extension"></param>
        /// <returns></returns>
        private string ProcessLongPath(string ShortFolderPath, string FilePath, string Extension,bool saveAttachInNativeFormat)
        {
            string FileNameWithoutExtension = null;
            string OriginalFilePath = FilePath;
            try
            {
                // The event is raised here whatever m_isRaiseLongFilePath holds; that flag gates
                // only the ref overload.
                ExportFileInfo p_exportFileNameChangedInfo = new ExportFileInfo();
                p_exportFileNameChangedInfo.OriginalFileName= OriginalFilePath;
                ShortFolderPath = CreateIssueFileFolder(ShortFolderPath, OriginalFilePath);
                // Despite the variable name, the extension is kept, because GetNewFileName needs
                // the full name for its existence check.
                FileNameWithoutExtension = OriginalFilePath.Substring(OriginalFilePath.LastIndexOf("\\") + 1).Trim();
                // Message.IssueFilePath is shared state outside this class. It first holds the
                // unnumbered path and, two lines on, the numbered one.
                Message.IssueFilePath = ShortFolderPath + @"\" + FileNameWithoutExtension;
                // Attachment file names in the writers are shortened here as well.
                string NewFileName = this.GetNewFileName(Message.IssueFilePath, saveAttachInNativeFormat);
                Message.IssueFilePath = ShortFolderPath + '\\' + NewFileName;
                // Example: folder D:\issues and name r.pdf, with r.pdf already there, give
                // r(1).pdf. That becomes r(1), and GetShortFilePath returns D:\issues\r(1).pdf
                // when it fits.
                string FileName = GetFileNameWithoutExtension(NewFileName);
                FilePath = GetShortFilePath(ShortFolderPath, FileName, Extension);
                p_exportFileNameChangedInfo.ChangedFileName = FilePath;
                if (onExportFileNameChanged != null)
                    onExportFileNameChanged(p_exportFileNameChangedInfo);
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->ProcessLongPath :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            // If an exception occurs before the reassignment, the original path is returned and no
            // event is raised.
            return FilePath;
        }

        /// <summary>
        /// This method returns NewFilePath.
        /// </summary>
        /// <param name="ShortFolderPath"></param>
        /// <param name="FileNameWithoutExtension"></param>
        /// <param name="FileExtension"></param>
        /// <returns></returns>
        internal string GetShortFilePath(string ShortFolderPath, string FileNameWithoutExtension, string FileExtension)
        {
            string NewFilePath = null;
            try
            {
                // Only folder plus base name is measured against 242; within the limit, the
                // extension is appended without another check, so the full path can exceed 242 by
                // the extension's length.
                NewFilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + FileNameWithoutExtension;
                int FileNameLength = FileNameWithoutExtension.Length;
                if (NewFilePath.Length > 242)
                {
                    // Example: a 240-character folder and a 10-character name give 251 characters.
                    // Each pass shortens the name until 241 + n is at most 242, which leaves 1
                    // character; one character is also the floor.
                    while (NewFilePath.Length > 242)
                    {
                        if (FileNameLength == 1)
                        {
                            break;
                        }
                        NewFilePath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" +
                            FileNameWithoutExtension.Substring(0, FileNameLength - 1);
                        FileNameLength--;
                    }
                }
                else
                {
                    return NewFilePath + FileExtension;
                }

                string fileName = NewFilePath.Substring(NewFilePath.LastIndexOf("\\") + 1);
                string OriginalfileName = fileName;

                // The trimmed name may clash with an existing file. GetNewFileName then returns it
                // numbered, and a difference from the trimmed name reveals the clash.
                string NewFileName = this.GetNewFileName(NewFilePath + FileExtension,false);
                bool fileAlreadyExists = false;
                if (fileName + FileExtension != NewFileName)
                {
                    fileAlreadyExists = true;
                }
                string path = NewFilePath.Substring(0, NewFilePath.LastIndexOf("\\"));
                // The numbered name is cut at the last occurrence of the extension to recover its
                // base.
                string changedFilePath = NewFileName.Substring(0, NewFileName.LastIndexOf(FileExtension));
                NewFilePath = path.TrimEnd(new char[] { '\\' }) + @"\" + changedFilePath;
                // A numbered name can exceed the limit again. In that case the number is kept and
                // characters are taken from the end of the trimmed name instead. Example: trimmed
                // abcdef, numbered abcdef(2).pdf; the suffix (2) has 3 characters, so the name
                // becomes abc(2).
                if (NewFilePath.Length > 242)
                {
                    if (fileAlreadyExists)
                    {
                        int openIndex = NewFileName.LastIndexOf("(");
                        string ext = NewFileName.Substring(openIndex, NewFileName.LastIndexOf(")") - openIndex + 1);
                        string convertedFileName = OriginalfileName;
                        if (OriginalfileName.Length > ext.Length)
                        {
                            convertedFileName = OriginalfileName.Substring(0, OriginalfileName.Length - ext.Length);
                            convertedFileName += ext;
                        }
                        NewFilePath = path.TrimEnd(new char[] { '\\' }) + @"\" + convertedFileName;
                    }
                    else
                    {
                        // A name that was not numbered is returned as it is, even over the limit,
                        // which only happens once the name is down to its one-character floor.
                        return NewFilePath + FileExtension;
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetShortFilePath :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: "+ ex.StackTrace);
            }
            finally
            {
                ShortFolderPath = null;
                FileNameWithoutExtension = null;
            }

            return NewFilePath + FileExtension;
        }

        /// <summary>
        /// This method gets FileNameWithoutExtension
        /// </summary>
        /// <param name="FilePath"></param>
        /// <returns></returns>
        internal string GetFileNameWithoutExtension(string FilePath)
        {
            string FileNameWithoutExtension = null;
            try
            {
                if (!string.IsNullOrEmpty(FilePath))
                {
                    // Takes the text after the last backslash and cuts it at its last dot.
                    // C:\a\b.c.txt gives b.c, a name without a dot is returned whole, and null or
                    // empty input gives null.
                    FileNameWithoutExtension = FilePath.Substring(FilePath.LastIndexOf('\\') + 1);
                    if (FileNameWithoutExtension.Contains("."))
                    {
                        FileNameWithoutExtension = FileNameWithoutExtension.Substring(0, FileNameWithoutExtension.LastIndexOf('.'));
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetFileNameWithoutExtension :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return FileNameWithoutExtension;
        }

        internal string GetNewFileName(string FilePath, bool saveAttachInNativeFormat)
        {
            // Returns a bare file name, never a directory: the first of name, name(1), name(2) and
            // so on that does not exist in the file's folder. Example: with r.pdf and r(1).pdf
            // present, the result is r(2).pdf.
            string NewFileName = null;
            int num = 0;
            string destinationPath = null;
            try
            {
                // A path without a backslash throws here; the catch logs it and null is returned.
                destinationPath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                destinationPath = destinationPath.TrimEnd(new char[] { '\\' });
                string fileWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(FilePath);//to get name of file without extension.
                string extension = System.IO.Path.GetExtension(FilePath);//to get the extension.

                //Condition introduced to make it aplicable for mentioned extensions.
                if (!string.IsNullOrEmpty(extension))
                {
                    if (!extension.Contains("."))
                    {
                        extension = "." + extension;
                    }
                }

                string numberedName = fileWithoutExtension;

                NewFileName = fileWithoutExtension;
                string destinationFileName = destinationPath.TrimEnd(new char[] { '\\' }) + "\\" + numberedName + extension;
                // Each candidate pairs the original base name with the counter, so suffixes do not
                // stack up.
                while (File.Exists(destinationFileName))
                {
                    num = num + 1;
                    numberedName = fileWithoutExtension + "(" + num.ToString() + ")";
                    destinationFileName = destinationPath.TrimEnd(new char[] { '\\' }) + "\\" + numberedName + extension;
                }
                NewFileName = numberedName + extension;
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetNewFileName :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return NewFileName;
        }

        /// <summary>
        /// This method creates Issue File FolderName.
        /// </summary>
        /// <param name="ShortFolderPath"></param>
        /// <param name="DestinationFilePath"></param>
        /// <returns></returns>
        internal string CreateIssueFileFolder(string ShortFolderPath, string DestinationFilePath)
        {
            // Stays null, and is returned as null, only when an exception escapes the inner
            // IOException handler.
            string ShortFolder = null;
            try
            {
                //only in RCM
                if (string.IsNullOrEmpty(ShortFolderPath))
                {
                    // Without a short folder, the file stays in its own directory and no issue
                    // subfolder is created.
                    ShortFolderPath = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf('\\'));
                }
                else
                {
                    if (!Directory.Exists(ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName))
                    {
                        // If the subfolder cannot be created, its path is still returned; later
                        // writes into it surface the failure.
                        try
                        {
                            Directory.CreateDirectory(ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName);
                        }
                        catch (IOException e)
                        {
                            int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                            if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                            {
                                raiseEvent();
                            }
                        }
                        ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName;
                    }
                    else
                    {
                        ShortFolderPath = ShortFolderPath.TrimEnd(new char[] { '\\' }) + "\\" + Message.IssueFileFolderName;
                    }
                }
                ShortFolder = ShortFolderPath;
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->CreateIssueFileFolder :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                DestinationFilePath = null;
            }
            return ShortFolder;
        }

        /// <summary>
        /// This method checks if Folder is present or not.
        /// </summary>
        /// <param name="DestinationFilePath"></param>
        /// <returns>returns true if folder exists</returns>
        private bool CheckIfFolderIsPresent(string DestinationFilePath)
        {
            bool result = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    // Takes everything before the last backslash. A path with no backslash throws,
                    // which is logged and reported as false; null or empty input is also false.
                    string Folder = DestinationFilePath.Substring(0, DestinationFilePath.LastIndexOf("\\"));
                    if (Directory.Exists(Folder))
                    {
                        result = true; ;
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->CheckIfFolderIsPresent :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// This method creates a file in SavedFilePath=Destination folder
        /// </summary>
        /// <param name="SavedFilePath"></param>
        /// <returns>true if file is created</returns>
        private bool CreateHtml(string SavedFilePath, bool p_diskFullInfo, string HtmlCreated)
        {
            bool result = false;
            //To avoid stack overflow
            while (p_diskFullInfo)
            {
                // The rendered temp page is what gets copied to SavedFilePath, overwriting any
                // file there; SaveMail has already numbered the path if a file existed.
                try
                {
                    //Copy the attachments to destination folder
                    System.IO.File.Copy(HtmlCreated, SavedFilePath, true);
                    result = true;
                }
                catch (Exception ex)
                {
                    Message.ObjLogger.Error("MailToHtml->CreateHtml :: ", ex);
                    Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                    // Check if error is DiskFull raise event to raise Info
                    if (ex.Message.Contains("There is not enough space on the disk"))
                    {
                        // Disk-full is recognised by matching this English message text; any other
                        // failure is only logged.
                        raiseEvent();
                        result = false;
                        break;
                    }
                    result = false;
                }
                break;
            }//While
            return result;
        }

        /// <summary>
        /// Save All Attachments in Generated Html Destination
        /// </summary>
        /// <param name="p_Params"></param>
        /// <param name="AttchList"></param>
        /// <param name="SavedFilePath"></param>
        /// <param name="p_diskFullInfo"></param>
        /// <returns></returns>
        private bool SaveAllMailObjectAttachmentsToDest(CreateParams p_Params
            , List<string> AttchList, string SavedFilePath, bool p_diskFullInfo)
        {
            // Starts true, so an empty list or a false p_diskFullInfo returns true without copying
            // anything.
            bool rValue = true;
            string sFinalPath = Path.GetDirectoryName(SavedFilePath);
            string m_strSrcAttchPath = null;
            string m_strDestAttchPath = null;
            try
            {
                //To avoid stack overflow
                while (p_diskFullInfo)
                {
                    try
                    {
                        if (AttchList.Count > 0)
                        {
                            try
                            {
                                // Attachments go into a folder beside the page named after the
                                // cleaned destination base name. GetNewFilePathIfFileAlreadyExists
                                // numbers that folder only when a file, not a folder, already has
                                // the name.
                                sFinalPath = sFinalPath + "\\" + RemoveInvalidCharsFromFileName(p_Params.DestinationFileNameWithoutExtension);
                                sFinalPath = GetNewFilePathIfFileAlreadyExists(sFinalPath);
                                if (!Directory.Exists(sFinalPath))
                                    Directory.CreateDirectory(sFinalPath);
                            }
                            catch (IOException e)
                            {
                                int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                                if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                                {
                                    raiseEvent();
                                }
                            }
                            catch (Exception ex)
                            {
                                // On a non-IO failure, the attachments fall back to an Attach
                                // folder beside the page.
                                sFinalPath = Path.GetDirectoryName(SavedFilePath);
                                sFinalPath += @"\Attach";
                                if (!Directory.Exists(sFinalPath))
                                    System.IO.Directory.CreateDirectory(sFinalPath);
                                Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                            }

                            foreach (string AttchPath in AttchList)
                            {
                                m_strSrcAttchPath = AttchPath;
                                // Keeps only the temp file name after the last backslash, then
                                // places it in the final folder.
                                m_strDestAttchPath = AttchPath.Remove(0, (AttchPath.LastIndexOf("\\") + 1));
                                m_strDestAttchPath = sFinalPath + @"\" + m_strDestAttchPath;
                                m_strDestAttchPath = RemoveInvalidCharsFromFilePath(m_strDestAttchPath);
                                // Each copy gets a free name, so two attachments both called a.pdf
                                // become a.pdf and a(1).pdf instead of one overwriting the other.
                                m_strDestAttchPath = GetNewFilePathIfFileAlreadyExists(m_strDestAttchPath);
                                //Copy the attachments to destination folder
                                System.IO.File.Copy(m_strSrcAttchPath, m_strDestAttchPath, true);
                            }
                        }
                        rValue = true;
                        break;
                    }
                    catch (IOException e)
                    {
                        int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                        if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                        {
                            raiseEvent();
                        }
                        // Any IO error ends the method with false, and the remaining attachments
                        // are not copied.
                        rValue = false;
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Check if error is DiskFull raise event to raise Info
                        if (ex.Message.Contains("There is not enough space on the disk"))
                        {
                            raiseEvent();
                            rValue = false;
                            break;
                        }
                        rValue = false;
                        break;
                    }
                }//while
            }
            catch (Exception ex)
            {
                rValue = false;
                Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return rValue;
        }

        /// <summary>
        /// This method used for normal conversion issue
        /// </summary>
        /// <param name="p_Params"></param>
        /// <param name="AttchList"></param>
        /// <param name="SavedFilePath"></param>
        /// <param name="p_diskFullInfo"></param>
        /// <returns></returns>
        private bool SaveAllAttachmentsToDestFolder(CreateParams p_Params
            , List<string> AttchList, string SavedFilePath,string p_HtmlCreated, bool p_diskFullInfo)
        {
            bool rValue = true;
            string sFinalPath = Path.GetDirectoryName(SavedFilePath);
            string m_strSrcAttchPath = null;
            string m_strDestAttchPath = null;
            // Setting the flag makes both the folder move and each attachment move below raise
            // onExportFileNameChanged.
            m_isRaiseLongFilePath = true;
            try
            {
                //To avoid stack overflow
                while (p_diskFullInfo)
                {
                    try
                    {
                        if (AttchList.Count > 0)
                        {
                            sFinalPath = sFinalPath + "\\" + RemoveInvalidCharsFromFileName(p_Params.DestinationFileNameWithoutExtension);
                            // The folder is handled like a file path: if it is longer than 242
                            // characters, it is moved into the issue folder and its name is
                            // trimmed, and an existing file of that name gets it numbered.
                            bool isLongFileName = GetShortFilePathIfExceedsLongPath(p_Params.ShortFolderPath, ref sFinalPath);

                            try
                            {
                                if (!Directory.Exists(sFinalPath))
                                    Directory.CreateDirectory(sFinalPath);
                            }
                            catch (IOException e)
                            {
                                int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                                if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                                {
                                    raiseEvent();
                                }
                            }
                            catch (Exception ex)
                            {
                                Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                            }

                            foreach (string AttchPath in AttchList)
                            {
                                m_strSrcAttchPath = AttchPath;
                                m_strDestAttchPath = AttchPath.Remove(0, (AttchPath.LastIndexOf("\\") + 1));
                                m_strDestAttchPath = sFinalPath + @"\" + m_strDestAttchPath;
                                m_strDestAttchPath = RemoveInvalidCharsFromFilePath(m_strDestAttchPath);
                                // Each file is shortened separately, because a folder within the
                                // limit can still hold an attachment name that pushes the path
                                // over it.
                                isLongFileName = GetShortFilePathIfExceedsLongPath(p_Params.ShortFolderPath, ref m_strDestAttchPath);

                                // Numbering runs after shortening, so the final name is the one
                                // checked for collisions; if the suffix pushes the path over the
                                // limit, it is trimmed again.
                                m_strDestAttchPath = GetNewFilePathIfFileAlreadyExists(m_strDestAttchPath);
                                //Copy the attachments to destination folder
                                System.IO.File.Copy(m_strSrcAttchPath, m_strDestAttchPath, true);
                            }
                        }
                        rValue = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Check if error is DiskFull raise event to raise Info
                        if (ex.Message.Contains("There is not enough space on the disk"))
                        {
                            raiseEvent();
                            rValue = false;
                            break;
                        }
                        rValue = false;
                        break;
                    }
                }//while
            }
            catch (Exception ex)
            {
                rValue = false;
                Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return rValue;
        }

        /// <summary>
        /// This is multiple file conversion of html, doc, txt, pdf, rtf, ppt,
        /// as there is no control over properties of Mime message attachment.
        /// </summary>
        /// <param name="p_Params"></param>
        /// <param name="p_AttachName"></param>
        /// <param name="p_attach"></param>
        /// <param name="p_diskFullInfo"></param>
        /// <returns></returns>
        private bool SaveAllAttachmentsToDestFolder(CreateParams p_Params, out string p_AttachName,
            MailBee.Mime.Attachment p_attach, bool p_diskFullInfo)
        {
            bool rValue = true;
            string m_strDestAttchPath = null;
            p_AttachName = null;
            string sDestFolderPath = null;
            string sFinalPath = null;
            bool isLongFileName = false;
            // Clearing the flag suppresses the event only for the folder-level call at the top of
            // the loop, because that call sets the flag back to true; the per-file call further
            // down still reports its move.
            m_isRaiseLongFilePath = false;
            try
            {
                //To avoid stack overflow
                while (p_diskFullInfo)
                {
                    try
                    {
                        try
                        {
                            // The folder is built from DestinationFolderPath and the destination
                            // base name, because only the attachment object, not a saved file
                            // path, is available here.
                            sDestFolderPath = p_Params.DestinationFolderPath.TrimEnd(new char[] { '\\' });
                            sFinalPath = sDestFolderPath + "\\" + RemoveInvalidCharsFromFileName(p_Params.DestinationFileNameWithoutExtension);
                            isLongFileName = GetShortFilePathIfExceedsLongPath(p_Params.ShortFolderPath, ref sFinalPath);
                            sFinalPath = RemoveInvalidCharsFromFilePath(sFinalPath);
                            if (!System.IO.Directory.Exists(sFinalPath))
                            {
                                System.IO.Directory.CreateDirectory(sFinalPath);
                            }
                        }
                        catch (IOException e)
                        {
                            int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                            if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                            {
                                raiseEvent();
                            }
                        }
                        catch (Exception)
                        {
                            // Non-IO failures fall back to an Attach folder under the destination
                            // folder.
                            sFinalPath = p_Params.DestinationFolderPath.TrimEnd(new char[] { '\\' }) + @"\Attach";
                            if (!System.IO.Directory.Exists(sFinalPath))
                                System.IO.Directory.CreateDirectory(sFinalPath);
                        }

                        if (p_attach != null)
                        {
                            // Name is preferred over Filename; an attachment with neither is saved
                            // as Attachment with no extension.
                            if (!string.IsNullOrEmpty(p_attach.Name))
                                m_strDestAttchPath = sFinalPath + @"\" + RemoveInvalidCharsFromFileName(p_attach.Name);
                            else if (!string.IsNullOrEmpty(p_attach.Filename))
                                m_strDestAttchPath = sFinalPath + @"\" + RemoveInvalidCharsFromFileName(p_attach.Filename);
                            else
                                m_strDestAttchPath = sFinalPath + @"\Attachment";

                            m_strDestAttchPath = RemoveInvalidCharsFromFilePath(m_strDestAttchPath);
                            isLongFileName = GetShortFilePathIfExceedsLongPath(p_Params.ShortFolderPath, ref m_strDestAttchPath);

                            m_strDestAttchPath = GetNewFilePathIfFileAlreadyExists(m_strDestAttchPath);

                            // Save is called with overwrite on, but the numbering on the previous
                            // line has already avoided existing files.
                            p_attach.Save(m_strDestAttchPath, true);
                            //the link names the file as saved, numbered or shortened
                            string savedFileName = Path.GetFileName(m_strDestAttchPath);
                            //In the following code we are removing the drive from the path
                            sFinalPath = Path.GetDirectoryName(m_strDestAttchPath);
                            // Keeps only the name of the containing folder so the link is relative
                            // to the page. Example: D:\out\Report\a.pdf gives Report, so
                            // p_AttachName becomes Report\a.pdf, which resolves from a page in
                            // D:\out.
                            m_strDestAttchPath = sFinalPath.Remove(0, (sFinalPath.LastIndexOf("\\") + 1));
                            //We don't want to display this text in Attcahment Description.
                            if (m_strDestAttchPath != "CDTPL")
                            {
                                p_AttachName = m_strDestAttchPath + @"\" + savedFileName;
                            }
                            else //When attach folder is created at the destination we must use the destination folder path.
                            {
                                // For this special folder name the link becomes absolute when the
                                // attachment has a Name; otherwise it stays relative.
                                if (!string.IsNullOrEmpty(p_attach.Name))
                                    p_AttachName = sFinalPath + @"\" + savedFileName;
                                else
                                    p_AttachName = m_strDestAttchPath + @"\" + savedFileName;
                            }
                        }
                        rValue = true;
                        break;
                    }
                    catch (Exception ex)
                    {
                        Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                        Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                        // Check if error is DiskFull raise event to raise Info
                        if (ex.Message.Contains("There is not enough space on the disk"))
                        {
                            raiseEvent();
                            rValue = false;
                            break;
                        }
                        rValue = false;
                        break;
                    }
                }//while
            }
            catch (Exception ex)
            {
                rValue = false;
                Message.ObjLogger.Error("MailToHtml->SaveAllAttachmentsToDestFolder :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            return rValue;
        }

        /// <summary>
        /// This method returns new file path with "(1), (2)", if file already exists.
        /// </summary>
        /// <param name="DestinationFilePath">path of deatination folder</param>
        /// <returns></returns>
        internal static string GetNewFilePathIfFileAlreadyExists(string DestinationFilePath)
        {
            // Returns the input path when no file exists there, a numbered path otherwise, and
            // null when an exception occurs, for example for a path without a backslash.
            string NewFilePath = null;
            try
            {
                string FilePath = DestinationFilePath;
                string FileName = GetNewFileName(FilePath);
                NewFilePath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                NewFilePath = NewFilePath + "\\" + FileName;

                // Only numbering can have made the path long at this point, so the excess equals
                // the length the suffix added.
                bool AttchLongPath = IsLongFilePath(NewFilePath);
                if (AttchLongPath)
                {
                    // Example: a 241-character path whose file exists becomes name(1) at 244
                    // characters. Three characters are cut from the base name to return to 241,
                    // and the trimmed name is checked for existence again.
                    FileName = TrimNCharsInFileName(FileName, NewFilePath.Length - FilePath.Length);
                    NewFilePath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                    NewFilePath = NewFilePath + "\\" + FileName;
                    FileName = GetNewFileName(NewFilePath);
                    NewFilePath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                    NewFilePath = NewFilePath + "\\" + FileName;
                    // Renumbering the trimmed name can lengthen it again, so TrimFilePath cuts the
                    // base name until folder plus base fits in 242.
                    if (IsLongFilePath(NewFilePath))
                    {
                        NewFilePath = TrimFilePath(NewFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetNewFilePathIfFileAlreadyExists::" + ex.Message);
                Message.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return NewFilePath;
        }

        /// <summary>
        /// Will Trim MailObjectfilePath
        /// </summary>
        /// <param name="NewFilePath"></param>
        /// <returns></returns>
        internal static string TrimFilePath(string NewFilePath)
        {
            // Gets a free name first, then drops its last character until folder plus base name is
            // at most 242; the extension is added back afterwards and is not counted.
            string OriginalFilePath = null;
            string strExtension = null;
            string OriginalFileNameWithoutExtn = null;
            string Path = null;
            int NewFilePathLength = 0;
            try
            {
                strExtension = System.IO.Path.GetExtension(NewFilePath);//to get the extension.

                //Condition introduced to make it aplicable for mentioned extensions.

                if (!string.IsNullOrEmpty(strExtension))
                {
                    if (!strExtension.Contains("."))
                    {
                        strExtension = "." + strExtension;
                    }
                }
                OriginalFileNameWithoutExtn = GetNewFileName(NewFilePath);
                // The free name must contain a dot; without one, Substring throws and null is
                // returned after logging.
                OriginalFileNameWithoutExtn = OriginalFileNameWithoutExtn.Substring(0, OriginalFileNameWithoutExtn.LastIndexOf('.'));

                Path = NewFilePath.Substring(0, NewFilePath.LastIndexOf('\\'));
                NewFilePathLength = (Path + "\\" + OriginalFileNameWithoutExtn).Length;
                // Example: a 235-character folder and base report(1) give 235 + 1 + 9 = 245. Three
                // characters go, starting with the number suffix, which leaves report at exactly
                // 242.
                while (NewFilePathLength > 242)
                {
                    OriginalFileNameWithoutExtn = OriginalFileNameWithoutExtn.Remove(OriginalFileNameWithoutExtn.Length - 1, 1);

                    NewFilePathLength = (Path + "\\" + OriginalFileNameWithoutExtn).Length;
                }
                OriginalFilePath = Path + "\\" + OriginalFileNameWithoutExtn + strExtension;
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->TrimFilePath :: ", ex);
                Message.ObjLogger.Error("StackTrace :: ", ex);
            }
            return OriginalFilePath;
        }

        /// <summary>
        /// This method checks if file path is long.
        /// </summary>
        /// <param name="DestinationFilePath"></param>
        /// <returns>returns true if file path length is greater than 242.</returns>
        internal static bool IsLongFilePath(string DestinationFilePath)
        {
            bool LongFilePath = false;
            try
            {
                if (!string.IsNullOrEmpty(DestinationFilePath))
                {
                    // The test is strictly greater than 242, so a 242-character path counts as
                    // short; null or empty input is short too.
                    if (DestinationFilePath.Length > 242)
                    {
                        LongFilePath = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->IsLongFilePath :: ", ex);
            }
            return LongFilePath;
        }

        /// <summary>
        /// This method returns new file name.
        /// </summary>
        /// <param name="FilePath">path of destination folder</param>
        /// <returns></returns>
        internal static string GetNewFileName(string FilePath)
        {
            // Same search as the instance method: the first of name.ext, name(1).ext, name(2).ext
            // and so on that is absent from the folder, returned as a bare file name, or null on
            // exception.
            string NewFileName = null;
            int num = 0;
            string destinationPath = null;
            try
            {
                destinationPath = FilePath.Substring(0, FilePath.LastIndexOf('\\'));
                destinationPath = destinationPath.TrimEnd(new char[] { '\\' });
                string fileWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(FilePath);//to get name of file without extension.
                string extension = System.IO.Path.GetExtension(FilePath);//to get the extension.

                //Condition introduced to make it aplicable for mentioned extensions.

                if (!string.IsNullOrEmpty(extension))
                {
                    if (!extension.Contains("."))
                    {
                        extension = "." + extension;
                    }
                }

                string numberedName = fileWithoutExtension;

                NewFileName = fileWithoutExtension;
                string destinationFileName = destinationPath.TrimEnd(new char[] { '\\' }) + "\\" + numberedName + extension;
                while (File.Exists(destinationFileName))
                {
                    num = num + 1;
                    numberedName = fileWithoutExtension + "(" + num.ToString() + ")";
                    //Ex: "IMG_3607.JPG(5).jpeg" - instead of the image pattern must be "IMG_3607(5).JPG.jpeg"
                    destinationFileName = destinationPath.TrimEnd(new char[] { '\\' }) + "\\" + numberedName  + extension;
                }
                NewFileName = numberedName  + extension;
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->GetNewFileName :: ", ex);
                Message.ObjLogger.Error("StackTrace :: ", ex);
            }
            return NewFileName;
        }

        /// <summary>
        /// This method trims the NumOfChars from FileName.
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="NumOfCharsToTrim"></param>
        /// <returns></returns>
        internal static string TrimNCharsInFileName(string FileName, int NumOfCharsToTrim)
        {
            string ModifiedFileName = null;

            try
            {
                // Example: report.pdf with a count of 3 gives rep.pdf. The extension is never
                // trimmed, and a base no longer than the count is kept whole. A name without a
                // dot, or a negative count, throws inside and null is returned.
                if (!string.IsNullOrEmpty(FileName))
                {
                    string strExt = FileName.Substring(FileName.LastIndexOf('.'));
                    string strFileName = FileName.Substring(0, FileName.LastIndexOf('.'));
                    if(strFileName.Length > NumOfCharsToTrim)
                        FileName = strFileName.Substring(0, strFileName.Length - NumOfCharsToTrim);
                    ModifiedFileName = FileName + strExt;
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml -> TrimNCharsInFileName :: Error due to  " + ex.Message);
                Message.ObjLogger.Error("Stack Strace :: " + ex.StackTrace);
            }
            return ModifiedFileName;
        }

        /// <summary>
        /// Save the message Attchment to Temp strage loaction for Html Conversion
        /// </summary>
        /// <param name="p_mail"></param>
        /// <param name="p_strTempPath"></param>
        /// <param name="AttchList"></param>
        private void SaveAttachToTempFolder(Mail p_mail, string p_strTempPath, ref List<string> AttchList, CreateParams p_Params)
        {
            MailManipulator objMailManipulator = null;
            // The converter's license key is set before any MsgConvert instance is created.
            MsgConvert.LicenseKey = "YOUR_MAILBEE_LICENSE_KEY";
            MsgConvert msgConverter = null;
            int emlCount = 0;
            int msgCount = 0;
            try
            {
                objMailManipulator = new MailManipulator();
                msgConverter = new MsgConvert();
                // An attachment whose processing throws is logged and skipped, so AttchList lists
                // only files that were written.
                if (p_mail.Attachments != null)
                {
                    // saving the attachments to temporary folder.
                    foreach (TORTEZA.SysMessagingItems.Attachment att in p_mail.Attachments)
                    {
                        try
                        {
                            // Embedded mail marked .eml is written as an EML file in the temp
                            // folder.
                            if ((att.IsEmbeded) && (att.Extension.ToLower() == ".eml"))
                            {
                                Mail embededMessageItem = (Mail)att.EmbeddedMessage;
                                string FilePath = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName) + att.Extension;
                                // A clash is resolved with the count of .eml attachments already
                                // written. Example: a second attachment named note becomes
                                // note(1).eml, because the first one raised the count to 1.
                                if (File.Exists(FilePath))
                                    FilePath = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName) + "(" + emlCount + ")" + att.Extension;

                                objMailManipulator.convertEmailItemToEml(ref embededMessageItem, FilePath, p_strTempPath);

                                AttchList.Add(FilePath);
                                emlCount++;
                            }
                            else if (att.Extension.ToLower() == ".msg")
                            {
                                // An .msg attachment is rebuilt by writing an intermediate EML and
                                // converting it to MSG; the EML is deleted afterwards, and only
                                // the MSG path is listed.
                                Mail embededMessageItem = (Mail)att.EmbeddedMessage;
                                string FilePathEml = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName) + ".eml";
                                string FilePathMsg = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName) + att.Extension;
                                // Same numbering as above, using the count of MSG attachments
                                // written so far.
                                if (File.Exists(FilePathMsg))
                                    FilePathMsg = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName) + "(" + msgCount + ")" + att.Extension;
                                // Both paths are cleaned after numbering, so the name used for
                                // writing is the same one that gets listed.
                                FilePathEml = RemoveInvalidCharsFromFilePath(FilePathEml);
                              
                                FilePathMsg = RemoveInvalidCharsFromFilePath(FilePathMsg);

                                objMailManipulator.convertEmailItemToEml(ref embededMessageItem, FilePathEml, p_strTempPath);

                                msgConverter.EmlToMsg(FilePathEml, FilePathMsg);
                                AttchList.Add(FilePathMsg);
                                if( !string.IsNullOrEmpty(FilePathEml) && File.Exists(FilePathEml))
                                        File.Delete(FilePathEml);

                                msgCount++;
                            }
                            else
                            {
                                saveAttchmentToDisk(att, p_strTempPath);
                                AttchList.Add(p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName));
                            }
                        }
                        catch (Exception ex)
                        {
                            Message.ObjLogger.Error("MailToHtml->SaveAttachToTempFolder :: ", ex);
                            Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                        }
                    }//foreach
                }//if
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->SaveAttachToTempFolder :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                //freeing up the memory for resources
                objMailManipulator = null;
                msgConverter = null;
            }
        }//

        /// <summary>
        /// Save Message Attachment to temp Location
        /// </summary>
        /// <param name="att"></param>
        /// <param name="p_strTempPath"></param>
        private void saveAttchmentToDisk(TORTEZA.SysMessagingItems.Attachment att, string p_strTempPath)
        {
            string FilePath = null;
            System.IO.FileStream _FileStream = null;
            try
            {
                // Example: attachment Q3: plan.pdf in C:\tmp\x becomes C:\tmp\x\Q3_ plan.pdf.
                FilePath = p_strTempPath + @"\" + RemoveInvalidCharsFromFileName(att.FileName);
                FilePath = RemoveInvalidCharsFromFilePath(FilePath);
                // FileMode.Create truncates any existing file of that name rather than failing.
                _FileStream = new System.IO.FileStream(FilePath,
                        System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                // An attachment with no byte array still produces an empty file.
                if (att.AsArray != null)
                    _FileStream.Write(att.AsArray, 0, att.AsArray.Length);
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->saveAttchmentToDisk :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
                //the caller lists only the attachments that were written
                throw;
            }
            finally
            {
                if (_FileStream != null)
                {
                    // The stream is closed in finally so a failed write does not leave the file
                    // locked for the later copy.
                    _FileStream.Close();
                    _FileStream = null;
                }
            }
        }//

        /// <summary>
        /// Create a folder whith name FolderName in the directory PathToCreateFolderIn
        /// </summary>
        /// <param name="PathToCreateFolderIn"></param>
        /// <param name="FolderName"></param>
        /// <param name="FolderCreated"></param>
        /// <returns></returns>
        internal string CreateFolder(string PathToCreateFolderIn, string FolderName, out bool FolderCreated)
        {
            // On an IOException, null is returned and FolderCreated stays false; a disk-full code
            // also raises eDriveFullInfo.
            string returnValue = null;
            FolderCreated = false;
            try
            {
                string strFolderName = PathToCreateFolderIn + @"\" + FolderName;
                if (!System.IO.Directory.Exists(strFolderName) && strFolderName.Length < 245)
                {
                    System.IO.Directory.CreateDirectory(strFolderName);
                    returnValue = strFolderName;
                    FolderCreated = true;
                }
                else
                {
                    returnValue = strFolderName;
                    FolderCreated = true;
                }
            }
            catch (IOException e)
            {
                int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                {
                    raiseEvent();
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->CreateFolder :: ", ex);
                Message.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            finally
            {
                PathToCreateFolderIn = null;
                FolderName = null;
            }
            return returnValue;
        }

        //Added the following method to remove the invalid characters from the file 
        public string RemoveInvalidCharsFromFileName(string filename)
        {
            // Every character invalid in a file name, backslash and colon included, becomes an
            // underscore, so this method is for single names, not paths. Example: Q3: plan/notes?
            // gives Q3_ plan_notes_. Null input throws inside and null is returned after logging.
            string sb = filename;
            try
            {
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    sb = sb.Replace(c, '_');
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->RemoveInvalidCharsFromFileName :: ", ex);
                Message.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            return sb;
        }

        public string RemoveInvalidCharsFromFilePath(string p_strFilePath)
        {
            string status = p_strFilePath;
            string tempPath = null;
            string tempStr = null;
            try
            {
                // The text before the first backslash, such as C:, is kept untouched so the drive
                // colon survives; the rest has invalid path characters replaced. Example:
                // C:\out\a:b?.txt gives C:\out\a_b_.txt. A path that starts with a backslash has
                // an empty root, so the whole path is cleaned.
                tempPath = p_strFilePath.Substring(0, p_strFilePath.IndexOf("\\", 0));
                tempStr = p_strFilePath.Substring(p_strFilePath.IndexOf("\\", 0));
                foreach (char c in Path.GetInvalidPathChars())
                {
                    tempStr = tempStr.Replace(c, '_');
                }
                tempStr = tempStr.Replace(@"*", "_");
                tempStr = tempStr.Replace(@"""", "_");
                tempStr = tempStr.Replace(@"?", "_");
                tempStr = tempStr.Replace(@"/", "_");
                tempStr = tempStr.Replace(@">", "_");
                tempStr = tempStr.Replace(@"<", "_");
                tempStr = tempStr.Replace(@":", "_");
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->RemoveInvalidCharsFromFilePath :: " + ex.Message);
                Message.ObjLogger.Error("StackTrace ::" + ex.StackTrace);
            }
            // If the path has no backslash, Substring throws, both parts stay null, and the
            // concatenation returns an empty string.
            return tempPath + tempStr;
        }

        /// <summary>
        /// Escapes only angle brackets, so header text cannot open tags. Ampersands and quotes pass
        /// through, and a second call changes nothing because no brackets are left.
        /// </summary>
        private string _FormatHtmlTag(string src)
        {
            src = src.Replace(">", "&gt;");
            src = src.Replace("<", "&lt;");
            return src;
        }
        /// <summary>
        /// This method converts a email to html
        /// p_Params.objGenericMsgItem passed should be a mail item
        /// </summary>
        /// <param name="p_Params">objGenericMsgItem passed should be a mail item</param>
        /// <param name="htmlFileName">returns the html file name created in the temp storage folder
        /// </param>
        /// <returns>True if convrsion happen</returns>
        private bool GenerateHtmlFromMailObject(CreateParams p_Params, out string htmlFileName)
        {
            Mail objMail = null;
            bool returnValue = true;
            htmlFileName = null;
            string emailContent = null;
            System.Text.StringBuilder sb = null;
            string[] Bccs = null;
            StringBuilder sbHtml = new System.Text.StringBuilder();
            try
            {
                objMail = (Mail)p_Params.objGenericMsgItem;
                if (objMail != null)
                {
                    // The split result only decides whether a Bcc row appears; the row shows the
                    // raw BCC string.
                    if (objMail.BCC != null)
                        Bccs = objMail.BCC.Split(new char[] { ';' });
                    emailContent = objMail.HTMLBody;
                    //we need to do the below as somecontent does not have HTML body
                    //but have plain text
                    //for eg MSG file with RTF content and only RTF was cnverted to HTML
                    //no HTML body
                    if (string.IsNullOrEmpty(emailContent) && !string.IsNullOrEmpty(objMail.Body))
                    {
                        // Plain text becomes HTML by turning each newline into <br>; markup
                        // characters in the text are left as they are.
                        emailContent = "<html>" + objMail.Body.Replace("\n", "<br>") + "</html>";
                    }
                    sb = new System.Text.StringBuilder();
                    // PDF rendering uses the configured font, size and color; other exports use a
                    // fixed Courier New/Arial face at size 4.
                    if (p_Params.pdfPageDetails != null)
                        sb.Append("<html><font face=\"" + p_Params.pdfPageDetails.Font_Family + "\" size=" + p_Params.pdfPageDetails.Font_Size + " color=" + p_Params.pdfPageDetails.Font_Color + ">");
                    else
                        sb.Append("<html><font face=\"Courier New,Arial\" size=4>");
                    sb.Append("<table>");
                    if (!string.IsNullOrEmpty(objMail.SenderName))
                        sb.Append("<tr><td style = 'vertical-align:top;'><b>From:</b> </td><td>" + _FormatHtmlTag(objMail.SenderName) + "</td></tr>");
                    // The Sent row is always written, using the default string form of SentOn.
                    sb.Append("<tr><td><b>Sent:</b> </td><td>" + _FormatHtmlTag(objMail.SentOn.ToString()) + "</td></tr>");
                    //To
                    if (objMail.To != null)
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'><b>To:</b> </td>");
                        sb.Append("<td>" + _FormatHtmlTag(objMail.To) + "</td>");                 
                        sb.Append("</tr>");
                        sb.Append("<br>");
                    }
                    //CC
                    if (objMail.CC != null)
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'><b>Cc:</b> </td>");
                        sb.Append("<td>" + _FormatHtmlTag(objMail.CC) + "</td>");
                        sb.Append("</tr>");
                        sb.Append("<br>");
                    }
                    //BCC
                    if (Bccs != null)
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'><b>Bcc:</b> </td>");
                        sb.Append("<td>" + _FormatHtmlTag(objMail.BCC) + "</td>");
                        sb.Append("</tr>");
                        sb.Append("<br>");
                    }
                    if (objMail.Subject != null)
                        sb.Append(string.Format("<tr><td style = 'vertical-align:top;'><b>Subject:</b>{0}<br>\r\n</td>"
                            , "<td>" + _FormatHtmlTag(objMail.Subject) + "</td>"));
                    sb.Append("</tr>");
                    sb.Append("<br>");
                    if (objMail.Attachments != null)
                    {
                        if (objMail.Attachments.Count > 0)
                        {
                            sb.Append("<tr><td style = 'vertical-align:top;'><b>Attachments:</b></td>");
                            sb.Append("<b>Attachment:</b> ");
                            for (int i = 0; i < objMail.Attachments.Count; i++)
                            {
                                string AttachmentFileName = null;
                                TORTEZA.SysMessagingItems.Attachment objAttachment = (TORTEZA.SysMessagingItems.Attachment)objMail.Attachments[i];
                                if (objAttachment.FileName != null)
                                    AttachmentFileName = objAttachment.FileName;
                                else if (objAttachment.DisplayName != null)
                                    AttachmentFileName = objAttachment.DisplayName;
                                else
                                    AttachmentFileName = "Attach";
                                // winmail.dat is left out of the list by an exact, case-sensitive
                                // name match.
                                if (string.Compare(AttachmentFileName, "winmail.dat") == 0)
                                {
                                    continue;
                                }
                                // Names longer than 104 characters are cut to their first 96 plus
                                // the extension. Example: a 120-character name ending in .docx
                                // becomes 96 characters plus .docx, 101 in all.
                                if (AttachmentFileName.Length - 4 > 100)//window 260 char limitation so restricted to 100 chars for filename, extension and attachname. Extension length may vary.
                                {
                                    string strFileName = AttachmentFileName;
                                    string strExt = string.Empty;

                                    if (strFileName.Contains("."))
                                        strExt = strFileName.Substring(strFileName.LastIndexOf("."));
                                    AttachmentFileName = AttachmentFileName.Substring(0, 96) + strExt;
                                }

                                //the HTML export links the copies beside the page, other writers read the temp folder
                                string fileName = string.Format(@"{0}\{1}", ExportType == "HTML"
                                     ? RemoveInvalidCharsFromFileName(p_Params.DestinationFileNameWithoutExtension) : p_Params.TempStorageFolderPath, AttachmentFileName);
                                // PDF output lists names without links. Other outputs link each
                                // name, with a comma after every entry except the one at the last
                                // index.
                                if (p_Params.pdfPageDetails == null)
                                {
                                    if (i == objMail.Attachments.Count - 1)
                                        sbHtml.Append("<a href='" + fileName + "'><font color='blue'><u>" + AttachmentFileName + "</u></font></a>");
                                    else
                                        sbHtml.Append("<a href='" + fileName + "'><font color='blue'><u>" + AttachmentFileName + "</u></font></a>,");

                                }
                                else//below code is used in OWS RCM for PDF
                                {
                                    if (i == objMail.Attachments.Count - 1)                                       
                                        sbHtml.Append("<font color='blue'><u>" + AttachmentFileName + "</u></font>");
                                    else                                      
                                        sbHtml.Append("<font color='blue'><u>" + AttachmentFileName + "</u></font>,");
                                }
                                // An inline part referenced as cid:ID in the body is pointed at
                                // the same file the list links to; a hidden part without a content
                                // ID is appended below a rule as an image.
                                if (!string.IsNullOrEmpty(objAttachment.ContentID) &&
                                    objAttachment.ContentID.Length > 0 && emailContent != null)
                                {
                                    emailContent = emailContent.Replace("cid:" + objAttachment.ContentID, fileName);
                                }
                                else if (objAttachment.Hidden)
                                {
                                    emailContent += string.Format("<hr><img src=\"{0}\">", fileName);
                                }

                            }
                        }//if

                    }//if
                    sb.Append("<td>" + sbHtml.ToString() + "</td>");
                    sb.Append("</tr>");
                    sb.Append("</table>");
                    // Modified the code to check if HTML has any meta tags with charset UTF-8 
                    // if the charset set to anything else it will break the processing 
                    Regex obMetaTag = new Regex("(<meta[^>]*charset[ \t]*=[ \t\"]*)([^<> \r\n\"]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (emailContent != null)
                    {
                        emailContent = obMetaTag.Replace(emailContent, "$1utf-8");
                        // If the body had no charset meta at all, one is placed at the very front
                        // of the header so the page is still read as UTF-8.
                        if (!obMetaTag.IsMatch(emailContent))
                        {
                            sb.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                        }
                    }
                    //following should happen in all conditions
                    emailContent = ProcessTags(emailContent);
                    // A horizontal rule and a span capped at 700 pixels with word wrap separate
                    // the header table from the body.
                    emailContent = (sb.ToString() + "<hr><span style='max-width:700px;word-wrap:break-word;'>" + emailContent + "</span></table></body></html>");
                }
                // this case happens when pdf generation is called
                // we  Generate pdf file from Html string
                if (p_Params.pdfPageDetails == null)
                {
                    //Need to copy the html into a file
                    if (!Directory.Exists(p_Params.TempStorageFolderPath))
                    {
                        Directory.CreateDirectory(p_Params.TempStorageFolderPath);
                    }
                    // The page always has this fixed name in the temp folder, which is where
                    // SaveMail's CreateHtml step copies it from.
                    htmlFileName = p_Params.TempStorageFolderPath + @"\Sys_Html.html";
                    using (System.IO.FileStream fs = new System.IO.FileStream
                        (htmlFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        // The body string is encoded as UTF-8, which agrees with the charset meta
                        // forced above.
                        byte[] info = new UTF8Encoding(true).GetBytes(emailContent);
                        fs.Write(info, 0, info.Length);
                    }
                }
                else//THis is application only in RCM code.
                {
                    //This below code used to generate mail According to the font type and size and color.
                    p_Params.HtmlContent = emailContent;
                }
                objMail = null;
            }
            catch (IOException e)
            {
                // IO errors leave returnValue true; a disk-full code also raises eDriveFullInfo.
                int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                {
                    raiseEvent();
                }
            }
            catch (Exception ex)
            {
                returnValue = false;
                Message.ObjLogger.Error("MailToHtml->convertMailToHtml :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
            finally
            {
                if (sb != null)
                    sb = null;
                if (sbHtml != null)
                    sbHtml = null;
                if (objMail != null)
                {
                    objMail = null;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Raises eDriveFullInfo when anyone has subscribed; an exception thrown by a handler is
        /// logged and not passed on.
        /// </summary>
        private void objMethods_eDriveFullInfo()
        {
            try
            {
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->objMethods_eDriveFullInfo :: ", ex);
                Message.ObjLogger.Error(" StackTrace:: " + ex.StackTrace);
            }
        }

        public bool GenerateHtmlFromEml(out string htmlFileName, string emlFile, CreateParams objWriterParam, string tempFolder,bool p_MailBee)
        {
           
            // Stays true on the MSG redirect and on IO errors; only other exceptions set it to
            // false.
            bool rValue = true;
                      
            System.Text.StringBuilder sb = null;
            htmlFileName = string.Empty;
            char[] tosplit = { ';' };           
            System.DateTime dt;
            MailMessage objMailMessage = null;
            System.Text.StringBuilder sbHtml = new System.Text.StringBuilder();
            // The caller's item supplies the sent time and sender name, and it receives the To, CC
            // and BCC strings read from the file, so this method writes back into
            // objGenericMsgItem.
            Mail objMail = (Mail)objWriterParam.objGenericMsgItem;
            // AttachmentsName is replaced with a new empty list on every call, so names from an
            // earlier call are discarded.
            objWriterParam.AttachmentsName = new System.Collections.ArrayList();
            MailBee.Mime.Attachment objAttachment = null;
            int AttchmentsCount;
            // Three parsers read the same file: Chilkat for recipient lists and the plain body,
            // Aspose for priority and raw headers, and MailBee for the HTML body, addresses,
            // subject and attachments.
            Chilkat.Email email = new Chilkat.Email();
            Aspose.Email.MailMessage aspose_msg = new Aspose.Email.MailMessage();
            Aspose.Email.Mime.HeaderCollection headers = null;
            StringBuilder sbHeader = null;
            try
            {
                string font;
                if (objWriterParam.pdfPageDetails != null)
                {
                    font = "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">";
                }
                else
                {
                    font = "<font size=4 color=black face=\"Arial\">";
                }

                dt = objMail.SentOn; //From OBJECT

                string EmlPath = null, EmlFolderPath;
                // An MSG file is first converted to an EML beside it, and the method calls itself
                // on that file. The EML stays on disk, and this call returns true whatever the
                // inner call returns.
                if (emlFile.EndsWith(".msg", StringComparison.OrdinalIgnoreCase))
                {
                    EmlFolderPath = Path.GetDirectoryName(emlFile);
                    EmlPath = EmlFolderPath + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(emlFile) + ".eml";
                    MailBee.Global.LicenseKey = "YOUR_MAILBEE_LICENSE_KEY";
                    MsgConvert objMsgToEml = new MailBee.Outlook.MsgConvert();
                    objMsgToEml.MsgAsUnicode = true;

                    objMsgToEml.MsgToEml(emlFile, EmlPath);
                    objMsgToEml = null;
                    GenerateHtmlFromEml(out htmlFileName, EmlPath, objWriterParam, tempFolder, p_MailBee);
                    EmlPath = null;
                    return true;
                }
               
                objMailMessage = new MailMessage();
                if (!string.IsNullOrEmpty(emlFile) && File.Exists(emlFile))
                    objMailMessage.LoadMessage(emlFile);
                aspose_msg = Aspose.Email.MailMessage.Load(emlFile);
                email.LoadEml(emlFile);
                int iter = 0;

                string To = string.Empty;

                while ((email.GetTo(iter) != null))
                {

                    To = To + " " + email.GetTo(iter);
                    iter++;
                }
                // Semicolons in the collected text become comma-space, then angle brackets are
                // escaped so display forms like Name <addr> show literally.
                To = _FormatHtmlTag(To.Replace(";", ", "));
                iter = 0;
                string Cc = string.Empty;
                while ((email.GetCC(iter) != null))
                {

                    Cc = Cc + " " + email.GetCC(iter);
                    iter++;
                }
                Cc = _FormatHtmlTag(Cc.Replace(";", ", "));
                iter = 0;

                string Bcc = string.Empty;
                while ((email.GetBcc(iter) != null))
                {

                    Bcc = Bcc + " " + email.GetBcc(iter);
                    iter++;
                }
                Bcc = _FormatHtmlTag(Bcc.Replace(";", ", "));

                string MsgBody = email.Body;
                // Body precedence is MailBee's HTML body first, then Chilkat's plain body with
                // CRLF turned into <br>, then MailBee's plain text. When both Chilkat's body and
                // the HTML body are empty, a text body part is tried before falling back.
                if (string.IsNullOrEmpty(MsgBody) && string.IsNullOrEmpty(objMailMessage.BodyHtmlText))
                {
                    // The loop keeps overwriting MsgBody, so the last non-empty text part wins.
                    foreach (TextBodyPart bodyPart in objMailMessage.BodyParts) if (!string.IsNullOrEmpty(bodyPart.Text)) MsgBody = bodyPart.Text;
                }
               
                if (!string.IsNullOrEmpty(objMailMessage.BodyHtmlText)) MsgBody = objMailMessage.BodyHtmlText;
                else if (!string.IsNullOrEmpty(MsgBody))
                {
                    MsgBody = "<html>" + MsgBody.Replace("\r\n", "<br>") + "</html>";
                }
                else MsgBody = "<html>" + objMailMessage.BodyPlainText.Replace("\r\n", "<br>") + "</html>";
                
                sb = new System.Text.StringBuilder();
                // Aspose's priority enum is shown by its name, and the Importance row appears
                // whenever that string is non-empty.
                String Priority = aspose_msg.Priority.ToString();
                // The header builder opens the document: html, then a head with a charset meta and
                // the style for the indented test paragraph class.
                sb.Append("<html xmlns:v=urn:schemas-microsoft-com:vmlxmlns:o=urn:schemas-microsoft-com:office:officexmlns:w=urn:schemas-microsoft-com:office:wordxmlns:m=http://schemas.microsoft.com/office/2004/12/ommlxmlns=http://www.w3.org/TR/REC-html40><head><meta http-equiv=Content-Typecontent=text/html;charset=UTF-8></meta>");
                          
                sb.Append("<style> p.test{margin-top: 0.8cm ;margin-left: 0.8cm ;margin-right: 0.8cm ;}</style></head>");
                sb.Append("<body><font face=\"Courier New,Arial\" size=4>");
                sb.Append("<p class='test'>");
                sb.Append("<table>");
                sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Sent:</b> </font></td>");
                sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + dt.ToString() + "</dt></font></span></td>");
                sb.Append("</tr>");

                string senderName = objMail.SenderName;
                string fromAddress = string.Empty;
                if(objMailMessage.From!=null)
                {
                    // The From row shows the MailBee From string, with double quotes removed and
                    // brackets escaped, when it contains an angle bracket; otherwise it shows the
                    // item's sender name.
                    fromAddress = objMailMessage.From.ToString();
                    fromAddress = fromAddress.Replace("\"", "");
                }
                else if (objMail.SenderName!=null &&(fromAddress!=objMail.SenderName))
                {
                    fromAddress = objMail.SenderName;
                    }

                sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>From:</b> </font>");
              if(fromAddress!=null && fromAddress.Contains("<") || fromAddress.Contains(">"))
                {
                    sb.Append("<td><dt>" + font + _FormatHtmlTag(fromAddress) + "</font></dt></td>");
                }
                else
                sb.Append("<td>" + font + "<dt>" + senderName + "</dt></font></td>");

                sb.Append("</tr>");
                //To
                EmailAddressCollection colTo = objMailMessage.To;
                // Each recipient row appears when MailBee's collection is non-null, but its text
                // comes from the Chilkat list built above; the one-address and many-address
                // branches write the same row.
                if (colTo != null)
                {
                    // The item's To is overwritten with MailBee's string, and that is the value
                    // later users of the item see.
                    objMail.To = objMailMessage.To.ToString();
                    string[] tos = objMail.To.Split(tosplit, StringSplitOptions.RemoveEmptyEntries);
                    if (tos.Length > 1)
                    {
                        string toBind = "";
                        foreach (string ToAddress in tos)
                        {
                            if (!string.IsNullOrEmpty(ToAddress))
                                toBind = toBind + "\n" + ToAddress + ";";
                        }
                        if (!string.IsNullOrEmpty(toBind))
                            toBind = toBind.TrimEnd(new char[] { ';' });
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>To:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + To + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                    else
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>To:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + To + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                }
                //CC
                EmailAddressCollection colCC = objMailMessage.Cc;
                if (colCC != null)
                {
                    objMail.CC = objMailMessage.Cc.ToString();
                    string[] tos = objMail.CC.Split(tosplit, StringSplitOptions.RemoveEmptyEntries);
                    if (tos.Length > 1)
                    {
                        string toBind = "";
                        foreach (string ToAddress in tos)
                        {
                            if (!string.IsNullOrEmpty(ToAddress))
                                toBind = toBind + "\n" + ToAddress + ";";
                        }
                        if (!string.IsNullOrEmpty(toBind))
                            toBind = toBind.TrimEnd(new char[] { ';' });
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Cc:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + Cc + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                    else
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Cc:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + Cc + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                }
                EmailAddressCollection colBcc = objMailMessage.Bcc;
                if (colBcc != null)
                {
                    objMail.BCC = objMailMessage.Bcc.ToString();
                    string[] tos = objMail.BCC.Split(tosplit, StringSplitOptions.RemoveEmptyEntries);
                    if (tos.Length > 1)
                    {
                        string toBind = "";
                        foreach (string ToAddress in tos)
                        {
                            if (!string.IsNullOrEmpty(ToAddress))
                                toBind = toBind + "\n" + ToAddress + ";";
                        }
                        if (!string.IsNullOrEmpty(toBind))
                            toBind = toBind.TrimEnd(new char[] { ';' });
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Bcc:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + Bcc + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                    else
                    {
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Bcc:</b> </font></td>");
                        sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + Bcc + "</dt></font></span></td>");
                        sb.Append("</tr>");
                    }
                }
                if (!string.IsNullOrEmpty(Priority))
                {
                    sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Importance:</b> </font></td>");
                    sb.Append("<td><span style='max-width:700px;word-wrap:break-word;'>" + font + "<dt>" + Priority + "</dt></font></span></td>");
                    sb.Append("</tr>");
                }

                // The subject is escaped before the charset regex runs, so the regex cannot match
                // inside it, and the UTF-8 meta is therefore always put at the front of the
                // header.
                string subject = _FormatHtmlTag(objMailMessage.Subject);

                Regex obMetaTag = new Regex("(<meta[^>]*charset[ \t]*=[ \t\"]*)([^<> \r\n\"]*)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                subject = obMetaTag.Replace(subject, "$1utf-8");
                if (!obMetaTag.IsMatch(subject))
                {
                    sb.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                }
                subject = ProcessTags(subject);
                // The second escape finds no angle brackets left, so it changes nothing.
                sb.Append(string.Format("<tr> <td style = 'vertical-align:top;'>" + font + "<b>Subject:</b>{0}\r\n</font></td>"
                  , "<td><dt>" + font + _FormatHtmlTag(subject) + "</font></dt></td>"));
                sb.Append("</tr>");

                // The item's own list sets the count first, but a non-empty MailBee collection
                // replaces it, so the loop follows the file's attachments whenever the file has
                // any.
                ArrayList AttList = objWriterParam.objGenericMsgItem.Attachments; //From OBJECT

                AttchmentsCount = 0;
                MailBee.Mime.AttachmentCollection AttColl = objMailMessage.Attachments;
                if (AttList != null)
                    if (AttList.Count > 0)
                        AttchmentsCount = AttList.Count;
                if (AttColl != null)
                    if (AttColl.Count > 0)
                        AttchmentsCount = AttColl.Count;

                //From Eml
                if (AttchmentsCount > 0)
                {
                    try
                    {
                        if (!Directory.Exists(tempFolder)) Directory.CreateDirectory(tempFolder);
                        sb.Append("<tr><td style = 'vertical-align:top;'>" + font + "<b>Attachments:</b></font></td>");
                        for (int i = 0; i < AttchmentsCount; i++)
                        {
                            string AttachmentFileName = null;
                            // Indices beyond the MailBee collection keep the attachment object
                            // from the previous pass.
                            if (AttColl.Count > 0)
                                if (AttColl.Count > i)
                                    objAttachment = AttColl[i];
                            string ext = System.IO.Path.GetExtension(objAttachment.Filename);
                           
                            if (!string.IsNullOrEmpty(objAttachment.Filename))
                                AttachmentFileName = objAttachment.Filename;
                            else
                                AttachmentFileName = "Attach";
                            if (System.IO.Path.GetExtension(objAttachment.Filename) == null || System.IO.Path.GetExtension(objAttachment.Filename) == "")
                            {
                                if (ext != null && AttachmentFileName != null)
                                {
                                    if (!string.IsNullOrEmpty(AttachmentFileName))
                                    {
                                        if (string.IsNullOrEmpty(System.IO.Path.GetExtension(AttachmentFileName)) && !string.IsNullOrEmpty(ext))
                                            AttachmentFileName += ext;
                                    }
                                    else AttachmentFileName = "Attach.eml";
                                }

                            }
                            // winmail.dat is skipped by an exact, case-sensitive name match, as in
                            // the mail-object renderer.
                            if (string.Compare(AttachmentFileName, "winmail.dat") == 0)
                            {
                                continue;
                            }
                            // Same limit as the mail-object renderer: names over 104 characters
                            // become their first 96 plus the extension.
                            if (AttachmentFileName.Length - 4 > 100)//window 260 char limitation so restricted to 100 chars for filename, extension and attachname. Extension length may vary.
                            {
                                string strFileName = AttachmentFileName;
                                string strExt = string.Empty;

                                if (strFileName.Contains("."))
                                    strExt = strFileName.Substring(strFileName.LastIndexOf("."));
                                AttachmentFileName = AttachmentFileName.Substring(0, 96) + strExt;
                            }


                            // The default target is the cleaned name in the temp folder; the HTML
                            // branch replaces it with the relative link returned by the
                            // per-attachment save.
                            string fileName = string.Format(@"{0}\{1}",
                                 tempFolder, RemoveInvalidCharsFromFileName(AttachmentFileName));

                            // The HTML export saves each attachment straight into the destination,
                            // beside the page. The last entry's visible text is a separator plus
                            // the saved file name; earlier entries show the attachment name.
                            if (ExportType == "HTML")
                            {
                                SaveAllAttachmentsToDestFolder(objWriterParam, out fileName, objAttachment, m_diskFullInfo);
                                
                                if (i == AttchmentsCount - 1)
                                    sbHtml.Append("<a href='" + fileName + "'><font color='blue'><u>" + Path.DirectorySeparatorChar + Path.GetFileName(fileName) + "</u></font></a>");
                                else
                                    sbHtml.Append("<a href='" + fileName + "'><font color='blue'><u>" + AttachmentFileName + "</u></font></a>,");

                            }
                            else
                            {

                                // Other exports write only inline parts and image files to the
                                // temp folder, which is enough for images in the body; every name
                                // is still recorded in AttachmentsName.
                                if (objAttachment != null && (objAttachment.IsInline || objAttachment.IsFile && objAttachment.ContentType.Contains("image")))
                                    objAttachment.Save(fileName, true);

                                objWriterParam.AttachmentsName.Add(fileName);
                                //below code is used in OWS RCM for PDF
                                if (objWriterParam.pdfPageDetails != null)
                                {
                                    if (i == AttchmentsCount - 1)
                                        sbHtml.Append("<font size=" + objWriterParam.pdfPageDetails.Font_Size + " font color='blue' face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\"'><u>" + AttachmentFileName + "\n</u></font>");
                                    else
                                        sbHtml.Append("<font size=" + objWriterParam.pdfPageDetails.Font_Size + " font color='blue' face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\"'><u>" + AttachmentFileName + "\n</u></font>,");

                                }
                                else
                                {
                                    if (i == AttchmentsCount - 1)
                                        sbHtml.Append("<font color='blue'><u>" + AttachmentFileName + "\n</u></font>");
                                    else
                                        sbHtml.Append("<font color='blue'><u>" + AttachmentFileName + "\n</u></font>,");

                                }

                            }
                               
                            // A body reference cid:ID is replaced with the file path or link
                            // chosen above, so inline images resolve against the saved copy.
                            if (objAttachment != null && !string.IsNullOrEmpty(objAttachment.ContentID) &&
                                objAttachment.ContentID.Length > 0)
                            {
                                MsgBody = MsgBody.Replace("cid:" + objAttachment.ContentID, fileName);
                            }
                            else if (objAttachment != null && string.Compare(objAttachment.ContentType, 0, "image/", 0, "image/" .Length, true) == 0)
                            {
                                // Image parts without a content ID are appended below a rule; the
                                // content-type prefix image/ is matched case-insensitively.
                                MsgBody += string.Format("<hr><img src=\"{0}\">", fileName);
                            }

                        }//for
                    }
                    catch (Exception ex)
                    {
                        // For the HTML export, a failure in the loop is only logged and the list
                        // stops where it failed. Other exports rebuild the list from the item's
                        // own attachments, each name followed by its extension or .eml.
                        if (ExportType == "HTML")
                        {
                            Message.ObjLogger.Error("MailToHtml->GenerateHtmlFromEml :: ", ex);
                        }
                        else
                        {
                            string AttachmentFilename;
                            for (int i = 0; i < AttList.Count; i++)
                            {

                                TORTEZA.SysMessagingItems.Attachment att = (TORTEZA.SysMessagingItems.Attachment)AttList[i];

                                if (att.Extension != null)
                                {
                                    AttachmentFilename = att.FileName + att.Extension;

                                }
                                else
                                {
                                    AttachmentFilename = att.FileName + ".eml";
                                }
                                sbHtml.Append("<font size=" + objWriterParam.pdfPageDetails.Font_Size + " font color='blue' face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\"'><u>" + AttachmentFilename + "\n</u></font>");
                            }
                        }
                    }
                }
                sb.Append("<td>" + sbHtml.ToString() + "</td>");
                sb.Append("</tr>");
                sb.Append("</table>");
                
                // The same charset rewrite, now applied to the body. A body without a charset meta
                // adds a second UTF-8 meta at the front of the header.
                MsgBody = obMetaTag.Replace(MsgBody, "$1utf-8");
                if (!obMetaTag.IsMatch(MsgBody))
                {
           
                    sb.Insert(0, "<meta HTTP-EQUIV=\"Content-Type\" Content=\"text-html; charset=utf-8\">");
                }
                if (objWriterParam.pdfPageDetails != null)
                {
                    // For PDF output, font and span tags in the body are replaced with the
                    // configured font before the tag-closing pass.
                    MsgBody = ApplyFontSizeFontandFontclr(MsgBody, objWriterParam);
                }
                // ProcessTags self-closes meta and img tags in the body before it is wrapped.
                MsgBody = ProcessTags(MsgBody);

                sb.Append("</p>");
                if (objWriterParam.pdfPageDetails != null)
                {
                    MsgBody = sb.ToString() + "<hr><p class='test'><span style='max-width:700px;word-wrap:break-word;'><font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face =\"" + objWriterParam.pdfPageDetails.Font_Family + "\"> " + MsgBody + "</font></span>";
                }
                else
                {
                    MsgBody = sb.ToString() + "<hr><p class='test'><span style='max-width:700px;word-wrap:break-word;'>" + MsgBody + "</span>";
                }
                // The raw header dump is added only for the HTML export with PDF page details
                // present and MIMEView on; otherwise the paragraph, body and html tags are closed.
                if (ExportType != null && ExportType == "HTML" && objWriterParam.pdfPageDetails != null && objWriterParam.pdfPageDetails.MIMEView)
                {
                    if (!string.IsNullOrEmpty(emlFile) && File.Exists(emlFile))
                    {
                        aspose_msg = Aspose.Email.MailMessage.Load(emlFile);
                        headers = aspose_msg.Headers;

                        sbHeader = new StringBuilder();
                        sbHeader.Append("<html><font face=\"Courier New,Arial\" size=4><br><br><br><br>");
                        sbHeader.Append("<b>Email Header:</b> <br>");
                        // Only the first value of each header key is shown.
                        for (int i = 0; i < headers.Count; i++)
                        {
                            // The counter restarts for each header. For SendTo, CopyTo and
                            // BlindCopyTo, a newline goes after every 100th character, so a
                            // 250-character value gets newlines after characters 100 and 200.
                            int cnt = 1;
                            string[] keys = headers.AllKeys;
                            string[] values = headers.GetValues(keys[i]);

                            if (keys[i] == "SendTo")
                            {
                                char[] chr = values[0].ToCharArray();
                                System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                                foreach (char c in chr)
                                {
                                    sb1.Append(c);
                                    if (cnt++ % 100 == 0)
                                    {
                                        sb1.Append("\n");
                                    }
                                }
                                values[0] = sb1.ToString();
                            }
                            if (keys[i] == "CopyTo")
                            {
                                char[] chr = values[0].ToCharArray();
                                System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                                foreach (char c in chr)
                                {
                                    sb1.Append(c);
                                    if (cnt++ % 100 == 0)
                                    {
                                        sb1.Append("\n");
                                    }
                                }
                                values[0] = sb1.ToString();
                            }
                            if (keys[i] == "BlindCopyTo")
                            {
                                char[] chr = values[0].ToCharArray();
                                System.Text.StringBuilder sb1 = new System.Text.StringBuilder();
                                foreach (char c in chr)
                                {
                                    sb1.Append(c);
                                    if (cnt++ % 100 == 0)
                                    {
                                        sb1.Append("\n");
                                    }
                                }
                                values[0] = sb1.ToString();
                            }
                            // Values are escaped but keys are not.
                            sbHeader.Append(keys[i] + " : " + _FormatHtmlTag(values[0]) + "<br>");
                        }

                        sbHeader.Append("</body></html>");

                        MsgBody = MsgBody + sbHeader.ToString();
                    }                    

                }
                else
                {
                    MsgBody += "</p></body></html>";
                }

                if (!Directory.Exists(tempFolder)) Directory.CreateDirectory(tempFolder);
                // file on disk is written from here, for images we  need to save the 
                //file each time content is modified
                if (ExportType == "HTML")
                {
                    // Only the HTML export writes the page file, and its fixed name is the one
                    // SaveMail's copy step reads.
                    htmlFileName = objWriterParam.TempStorageFolderPath + @"\Sys_Html.html";
                    byte[] bytemessagedocbody = null;
                    using (System.IO.FileStream fs = new System.IO.FileStream(htmlFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        bytemessagedocbody = System.Text.Encoding.UTF8.GetBytes(MsgBody);
                        fs.Write(bytemessagedocbody, 0, bytemessagedocbody.Length);
                    }
                }
                // The finished page text is also left in HtmlContent for every export kind.
                objWriterParam.HtmlContent = MsgBody;
                objMailMessage.Dispose();
                objMailMessage = null;
                AttColl = null;
                objAttachment = null;
            }
            catch (IOException e)
            {
                int errorCode = Marshal.GetHRForException(e) & ((1 << 16) - 1);
                if (errorCode == 39 || errorCode == 112)// These two error codes indicate that your drive is full.
                {
                    raiseEvent();
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
                rValue = false;
            }
            finally
            {
                if (sb != null)
                    sb = null;
                if (sbHtml != null)
                    sbHtml = null;
                if (objWriterParam != null)
                {
                    objWriterParam = null;
                }
            }
            return rValue;
        }

        public string ApplyFontSizeFontandFontclr(string html, CreateParams objWriterParam)
        {
            string method = "ApplyFontSizeFontandFontclr";
            try
            {
                // Each pattern is case-sensitive and matches lazily up to the first >, or for the
                // span patterns the first '>. Every match becomes one font tag with the configured
                // size, color and face. Example: <font size=2 color=red> with 3, black and Arial
                // becomes <font size=3 color=black face="Arial">.
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font size=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<FONT SIZE=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font color=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font color:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<span style=.*?'>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<span style:.*?'>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<span lang=EN style=.*?'>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<span lang=EN style:.*?'>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font size:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<FONT SIZE:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<color=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<COLOR=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<color:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<COLOR:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font-family=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<FONT-FAMILY=.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<font-family:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");
                html = System.Text.RegularExpressions.Regex.Replace(html, "<FONT-FAMILY:.*?>", "<font size=" + objWriterParam.pdfPageDetails.Font_Size + " color=" + objWriterParam.pdfPageDetails.Font_Color + " face=\"" + objWriterParam.pdfPageDetails.Font_Family + "\">");

            }
            catch (Exception ex)
            {
                // A missing pdfPageDetails throws inside the block; the html is then returned with
                // the replacements made so far.
                Message.ObjLogger.Error("MailToHtml->" + method + " :: " + ex.Message);
            }
            return html;
        }
        private string strikeOutString(string p_str)
        {

            // Builds one asterisk per input character, so abc gives ***. Empty input returns null,
            // because str starts null and the loop never runs; null input is logged and also
            // returns null.
            string str = null;
            try
            {
                for (int i = 0; i < p_str.Length; i++)
                {
                    str = str + "*";
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->strikeOutString :: " + ex.Message);
                Message.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
            return str;
        }

        private string addSpace(int p_SpaceCount)
        {
            // One &nbsp; entity per count: 3 gives &nbsp;&nbsp;&nbsp;, and zero or less gives an
            // empty string.
            string  str = "";
            for(int i = 0; i < p_SpaceCount; i++)
            {
                str += "&nbsp;";
            }
            return str;
        }

        /*if EML does not contains <html> file is viewed corrupted.
        Validated Issue is because of meta tag since EML attachment doensn't have closing tag */
        private string ProcessTags(string html)
        {
            // A slash is inserted before the > that follows each META or IMG match, turning <meta
            // charset=utf-8> into <meta charset=utf-8/>.
            string rejoin = "/";
            string testString = html;
            int strtIndex = 0, endIndex = 0;
            try
            {
                if (string.IsNullOrEmpty(html)) return html;
                // The search is case-insensitive on the raw text, so the word meta anywhere, for
                // example inside metadata in body text, also adds a slash before the next >.
                while (testString.IndexOf("META", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // endIndex advances with each match so the next search starts after it; the
                    // IMG pass starts from where the META pass stopped.
                    strtIndex = html.IndexOf("meta", endIndex, StringComparison.OrdinalIgnoreCase);
                    endIndex = html.IndexOf(">", strtIndex, StringComparison.OrdinalIgnoreCase);
                    // If no > follows a match, IndexOf gives -1, Substring throws, and the catch
                    // returns the text with the insertions made so far.
                    testString = html.Substring(endIndex);//for preventing the first hit only
                    html = html.Insert(endIndex, rejoin);
                }
                testString = html;
                while (testString.IndexOf("IMG", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    strtIndex = html.IndexOf("IMG", endIndex, StringComparison.OrdinalIgnoreCase);
                    endIndex = html.IndexOf(">", strtIndex, StringComparison.OrdinalIgnoreCase);
                    testString = html.Substring(endIndex);//for preventing the first hit only
                    html = html.Insert(endIndex, rejoin);
                }
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error(ex.Message + "\n" + ex.StackTrace);
            }
            return html;
        }
        /// <summary>
        /// Every disk-full check in this class calls this method; subscriber exceptions are logged
        /// so a failing handler cannot abort the export.
        /// </summary>
        private void raiseEvent()
        {
            try
            {
                if (eDriveFullInfo != null)
                    eDriveFullInfo();
            }
            catch (Exception ex)
            {
                Message.ObjLogger.Error("MailToHtml->raiseEvent :: " + ex.Message);
                Message.ObjLogger.Error("StackTrace :: " + ex.StackTrace);
            }
        }
    }
}
