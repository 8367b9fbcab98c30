/*
 * Gathers diagnostic files and packs them into one zip archive. WriteSysInfoToFile runs on a
 * task-pool thread. It exports selected Application event log entries and an msinfo32 report into
 * the temp folder. It then copies the application's .log and .json files from its local app data
 * folder into the temp folder and passes all these temp paths, with caller-supplied extra files,
 * to ZipFiles. The intermediate files use fixed names in Path.GetTempPath, so each producer
 * deletes an older copy first, and ZipFiles deletes each collected temp file once it is archived.
 */
using AlbeLix.Extensions;
using AlbeLix.Helper;
using AlbeLix.Models;
using AbLog.Commons.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MinoDor.Helper
{
    public class SystemInfoHelper
    {
        /// <summary>
        /// Result is true when a file exists at path afterwards, and false when zipping throws or
        /// the task is cancelled. logger may be null. additionalFiles are zipped as they are and
        /// left on disk.
        /// </summary>
        public static async Task<bool> WriteSysInfoToFile(string path, AppInformation appInfo, IAbLog logger,
            List<string> additionalFiles)
        {
            // StartNew moves the blocking process run, event export and file copies off the
            // caller's thread; the awaited bool is the lambda's return value.
            return await Task<bool>.Factory.StartNew(() =>
            {
                try
                {
                    var filesToZip = new List<string>();

                    // Event log and msinfo32 share one try, so if the event export fails or leaves
                    // no file, msinfo32 is not run at all; the error is only logged and the
                    // archive is still built from what was gathered.
                    try
                    {
                        string eventLogFilePath = WriteEventLogToFile();

                        if (File.Exists(eventLogFilePath))
                        {
                            filesToZip.Add(eventLogFilePath);
                        }
                        else
                        {
                            // Throwing here sends the missing-file case into the same
                            // log-and-continue handler as export errors.
                            throw new ApplicationException(
                                "Eventlog file has not been added to system information");
                        }

                        string msInfo32FilePath = WriteMsInfo32ToFile();

                        if (File.Exists(msInfo32FilePath))
                        {
                            filesToZip.Add(msInfo32FilePath);
                        }
                        else
                        {
                            throw new ApplicationException(
                                "MsInfo32 file has not been added to system information");
                        }
                    }
                    catch (Exception e)
                    {
                        logger?.Error(e);
                    }

                    // Log and settings files are optional: a null, empty or missing app data
                    // folder just leaves them out of the archive.
                    string applicationPath = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInfo);

                    if (!string.IsNullOrEmpty(applicationPath) && Directory.Exists(applicationPath))
                    {
                        try
                        {
                            // Files are copied only while the logger reports IsUnlocked, or when
                            // there is no logger; if Unlock does not take effect, no .log or .json
                            // file is collected.
                            logger?.Unlock();

                            if (logger == null || logger.IsUnlocked)
                            {
                                // .log files come before .json files, and only the top folder is
                                // searched, not subfolders.
                                List<string> filePathsToZip =
                                    Directory.GetFiles(applicationPath, "*.log").ToList();
                                filePathsToZip.AddRange(Directory.GetFiles(applicationPath, "*.json"));

                                if (filePathsToZip.Count > 0)
                                {
                                    foreach (string filePathToZip in filePathsToZip)
                                    {
                                        string fileName = Path.GetFileName(filePathToZip);

                                        if (!string.IsNullOrWhiteSpace(fileName))
                                        {
                                            // Copy log file to temporary directory to avoid 'file in use' errors
                                            string logTempPath = Path.Combine(Path.GetTempPath(), fileName);

                                            // The target is removed first because File.Copy
                                            // without overwrite throws when the target exists, so
                                            // a leftover from an earlier run would otherwise abort
                                            // the collection.
                                            if (File.Exists(logTempPath))
                                            {
                                                File.Delete(logTempPath);
                                            }

                                            // Copy exceptions are not caught by the outer try,
                                            // which only catches TaskCanceledException, so they
                                            // fault the returned task; the finally still relocks
                                            // the logger first.
                                            File.Copy(filePathToZip, logTempPath);
                                            filesToZip.Add(logTempPath);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            // Relocking runs whether copying succeeded or threw, so this method
                            // does not leave the logger unlocked.
                            if (logger?.IsUnlocked == true)
                            {
                                logger.Lock();
                            }
                        }
                    }

                    try
                    {
                        // At this point filesToZip holds only temp-folder paths, which ZipFiles
                        // deletes after archiving.
                        return ZipFiles(path, filesToZip, additionalFiles);
                    }
                    catch (Exception e)
                    {
                        logger?.Error(e);
                        return false;
                    }
                }
                catch (TaskCanceledException)
                {
                    // Cancellation yields false instead of a faulted task.
                    return false;
                }
            });
        }

        /// <summary>
        /// Exports Application log events with ID 1000 or 1026, with their rendered messages, to
        /// EventLog.evtx in the temp folder. It returns that path even when the export was skipped
        /// and leaves the existence check to the caller.
        /// </summary>
        private static string WriteEventLogToFile()
        {
            var type = "Application";
            var xpath = "<QueryList><Query Id=\"0\" Path = \"Application\"><Select Path=\"Application\">*[System[(EventID=1000 or EventID=1026)]]</Select></Query></QueryList>";

            string eventLogTemporaryPath = Path.Combine(Path.GetTempPath(), "EventLog.evtx");

            // Deleting an older export first means the caller's File.Exists check reflects only
            // this run.
            if (File.Exists(eventLogTemporaryPath))
            {
                File.Delete(eventLogTemporaryPath);
            }

            try
            {
                // The true argument lets the export tolerate query errors, and messages are
                // rendered in the invariant culture.
                EventLogSession.GlobalSession.ExportLogAndMessages(type, PathType.LogName, xpath,
                    eventLogTemporaryPath, true, CultureInfo.InvariantCulture);
            }
            catch (EventLogException e)
            {
                // Only an EventLogException whose message equals the system text for Win32 error
                // 267 is swallowed; any other export error reaches the caller's log-and-continue
                // handler.
                if (!new Win32Exception(267).Message.Equals(e.Message))
                {
                    throw;
                }
            }

            return eventLogTemporaryPath;
        }

        /// <summary>
        /// Builds a new archive only when the list has at least one entry; each entry is named by
        /// the file name alone, dropping its folder.
        /// </summary>
        private static bool ZipFiles(string destinationPath, List<string> filesToZip, List<string> additionalFiles)
        {
            if (filesToZip is { Count: > 0 })
            {
                // An existing archive is deleted because ZipArchiveMode.Create cannot open a file
                // that already exists; otherwise the target folder is created when missing.
                if (File.Exists(destinationPath))
                {
                    File.Delete(destinationPath);
                }
                else
                {
                    string destinationDirectory = Path.GetDirectoryName(destinationPath);

                    if (!Directory.Exists(destinationDirectory))
                    {
                        Directory.CreateDirectory(destinationDirectory);
                    }
                }

                using (ZipArchive archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
                {
                    foreach (string fileToZip in filesToZip)
                    {
                        if (File.Exists(fileToZip))
                        {
                            archive.CreateEntryFromFile(fileToZip, Path.GetFileName(fileToZip));
                            // Collected temp files are deleted right after their entry is written,
                            // while the additional files below stay on disk.
                            File.Delete(fileToZip);
                        }
                    }

                    if (additionalFiles != null)
                    {
                        foreach (string additionalFile in additionalFiles)
                        {
                            if (File.Exists(additionalFile))
                            {
                                archive.CreateEntryFromFile(additionalFile, Path.GetFileName(additionalFile));
                            }
                        }
                    }
                }
            }

            // Result is whether a file exists at destinationPath after these steps; for an empty
            // or null list nothing is written, and additional files are not zipped either.
            return File.Exists(destinationPath);
        }

        /// <summary>
        /// Runs msinfo32 from the System folder with /nfo to write SystemInformation.nfo in the
        /// temp folder, and blocks until the tool exits. On exit code 0 it returns that path;
        /// otherwise it throws with the tool's error text or a generic exit-code message. It throws
        /// FileNotFoundException when the tool is absent.
        /// </summary>
        private static string WriteMsInfo32ToFile()
        {
            /*
             * The MSInfo32 path in the System folder is a 64-bit specific only
             * one. When a 32-bit process tries to access it, the WoW translates
             * the path to the SysWOW64 folder that contains the 32-bit version
             * of the same tool. See below for the System folder path used to
             * locate the MSInfo32 tool :
             * %WINDIR%\System32\msinfo32.exe
             * See
             * https://msdn.microsoft.com/en-us/library/windows/desktop/aa384187.aspx
             * and
             * http://code.google.com/p/crashsender/wiki/DocSystemInformation
             * for further information.
             */
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                "msinfo32.exe");

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                string msInfo32TemporaryFile = Path.Combine(Path.GetTempPath(), "SystemInformation.nfo");

                if (File.Exists(msInfo32TemporaryFile))
                {
                    File.Delete(msInfo32TemporaryFile);
                }

                var process = new Process
                                  {
                                      StartInfo =
                                          new ProcessStartInfo
                                              {
                                                  FileName = path,
                                                  Arguments = @"/nfo """ +
                                                              msInfo32TemporaryFile + @"""",
                                                  UseShellExecute = false,
                                                  RedirectStandardOutput = true,
                                                  RedirectStandardError = true
                                              }
                                  };
                process.Start();

                // Do not wait for the child process to exit before reading to the end
                // of its redirected stream. It is recommended not to perform a read
                // operations on both streams.
                // See http://msdn.microsoft.com/en-us/library/system.diagnostics.processstartinfo.redirectstandarderror.aspx
                // Read the error stream first and then wait.
                string cv_error = null;
                // Each redirected stream is drained on its own thread, so a full pipe buffer on
                // either one cannot stall the child while this thread waits in WaitForExit.
                var stdErrRead = new Thread(() => { cv_error = process.StandardError.ReadToEnd(); });
                stdErrRead.Start();

                string cv_out = null;
                var stdOutRead = new Thread(() => { cv_out = process.StandardOutput.ReadToEnd(); });
                stdOutRead.Start();

                string errorMessage = null;
                var exitCode = -1;
                process.WaitForExit();
                exitCode = process.ExitCode;
                // The readers are joined after the exit so cv_error holds the complete error text
                // before it is used.
                stdOutRead.Join();
                stdErrRead.Join();
                errorMessage = cv_error;
                process.Close();

                if (exitCode == 0)
                {
                    return msInfo32TemporaryFile;
                }

                // A non-zero exit with error text throws that text; with empty error output the
                // generic message below is thrown.
                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    throw new ApplicationException(errorMessage);
                }

                throw new ApplicationException("MsInfo32 ExitCode != 0");
            }

            throw new FileNotFoundException("MSInfo32.exe was not found at " + path);
        }
    }
}
