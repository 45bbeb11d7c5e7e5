/*
 * Gathers the shared helpers of the LorbeDex programs in one partial class, MU. Its logging layer
 * loads log4net by reflection when the DLL sits beside the program, and otherwise falls back to
 * debugger output; a separate path appends to a size-rotated log file. The Cortex protocol helpers
 * build and read a packed 32-byte header (CORTEX_MSG_TYPE) whose multi-byte fields are stored low
 * byte first, followed by ASCII XML and optional binary data. Other helpers manage alarm folders
 * laid out by customer, year, month, day and hour, read and write settings under the current
 * user's registry key, resolve local and remote addresses, and convert between byte buffers,
 * structures, hex text and strings. The static constructor settles the logging state before any
 * other member runs, and most logging paths drop a message that equals the one just before it.
 */
using System;
using System.Xml;
using System.Net;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using System.Diagnostics;
using System.ComponentModel;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;
using System.Management;
using System.Collections.Generic;
using System.Configuration;

namespace LorbeDex
{
    public partial class MU
    {
        #region Log4Net
        /// <summary>
        /// True only when log4net was found and configured and produced MU's own logger. Every
        /// logging path checks this flag before it touches s_MULogger.
        /// </summary>
        private static bool s_UseLog4Net;
        /// <summary>
        /// The logger behind MU's own output. It is a log4net wrapper when log4net works, a
        /// LoggerNo4Net when log4net loaded but gave no logger, and null when log4net was never
        /// found.
        /// </summary>
        private static IMateLogger s_MULogger;
        /// <summary>
        /// Name of MU's own logger, passed to InitALogger by the static constructor.
        /// </summary>
        private static string s_MUClassName = "MU";

        /// <summary>
        /// Runs before the first use of any MU member, so the logging state is settled before any
        /// helper below can log.
        /// </summary>
        static MU()
        {
            InitLoggerModule();
        }

        /// <summary>
        /// Goes straight to the loader and skips the s_UseLog4Net check, so it returns null when
        /// log4net is absent. InitALogger falls back to MU's own logger instead.
        /// </summary>
        public static IMateLogger GetLogger(string loggerName)
        {
            return Log4NetLoader.Instance.GetLogger(loggerName);
        }
        /// <summary>
        /// Asks the loader, which creates itself on first use, whether log4net loaded, and if so
        /// gets the logger named after MU.
        /// </summary>
        private static void InitLoggerModule()
        {
            // Without log4net beside the program TryLoadLog4Net returns false, so s_UseLog4Net
            // stays false, s_MULogger stays null and every log4net branch below is skipped.
            s_UseLog4Net = Log4NetLoader.Instance.UseLog4Net;
            if (s_UseLog4Net)
            {
                // Called while s_UseLog4Net is still true, so InitALogger goes to the loader
                // rather than returning the still-null s_MULogger.
                s_MULogger = InitALogger(s_MUClassName);
                if (s_MULogger == null)
                {
                    // log4net loaded but handed out no logger. Debugger output stands in, and the
                    // flag is cleared so that later branches take the non-log4net path.
                    s_MULogger = new LoggerNo4Net();
                    s_UseLog4Net = false;
                }
            }
        }

        /// <summary>
        /// With log4net in use, each module name gets its own cached logger from the loader.
        /// Otherwise every caller shares s_MULogger, which is null when log4net was never found.
        /// </summary>
        public static IMateLogger InitALogger(string moduleName)
        {
            if (s_UseLog4Net)
            {
                return Log4NetLoader.Instance.GetLogger(moduleName);
            }
            else
                return s_MULogger; 
        }

        /// <summary>
        /// Wraps a log4net logger held as a plain object and calls its level methods through
        /// MethodInfo, so this assembly needs no compile-time reference to log4net.
        /// </summary>
        private class ALogger : IMateLogger
        {
            /// <summary>
            /// The log4net logger object, the five level methods found on its type, and the name
            /// the logger was requested under. All are set once in the constructor.
            /// </summary>
            private object m_Logger;
            private MethodInfo m_OutputInfo;
            private MethodInfo m_OutputDebug;
            private MethodInfo m_OutputWarn;
            private MethodInfo m_OutputError;
            private MethodInfo m_OutputFatal;
            private string m_LoggerName;
            /// <summary>
            /// Each MethodInfo is expected to take (string, Exception), as Log4NetLoader.GetLogger
            /// looks them up with s_ParamsToLoggingFunctions.
            /// </summary>
            public ALogger(string loggerName, object logger, MethodInfo outputInfo, MethodInfo outputDebug, MethodInfo outputWarn, MethodInfo outputError, MethodInfo outputFatal)
            {
                m_LoggerName = loggerName;
                m_Logger = logger;
                m_OutputInfo = outputInfo;
                m_OutputDebug = outputDebug;
                m_OutputWarn = outputWarn;
                m_OutputError = outputError;
                m_OutputFatal = outputFatal;
            }

            #region IMateLogger Members

            public void Info(string message)
            {
                // The one-argument forms pass a null exception, so every call reaches log4net
                // through its two-argument method.
                Info(message, null);
            }

            public void Info(string message, Exception exception)
            {
                // The arguments are packed in the order string, Exception to match the signature
                // the MethodInfo was found with.
                object[] Params = new object[] { message, exception };
                // An exception thrown inside log4net reaches the caller wrapped in a
                // TargetInvocationException, as MethodInfo.Invoke does.
                MethodInfo.Invoke(Logger, Params);
            }

            public void Debug(string message)
            {
                Debug(message, null);
            }

            public void Debug(string message, Exception exception)
            {
                object[] Params = new object[] { message, exception };
                MethodDebug.Invoke(Logger, Params);
            }

            public void Warn(string message)
            {
                Warn(message, null);
            }

            public void Warn(string message, Exception exception)
            {
                object[] Params = new object[] { message, exception };
                MethodWarn.Invoke(Logger, Params);
            }

            public void Error(string message)
            {
                Error(message, null);
            }

            public void Error(string message, Exception exception)
            {
                object[] Params = new object[] { message, exception };
                MethodError.Invoke(Logger, Params);
            }

            public void Fatal(string message)
            {
                Fatal(message, null);
            }

            public void Fatal(string message, Exception exception)
            {
                object[] Params = new object[] { message, exception };
                MethodFatal.Invoke(Logger, Params);
            }

            #endregion

            /// <summary>
            /// Short names for the stored reflection targets. Inside this class, MethodInfo refers
            /// to the property of that name rather than to the type when it is used as a value.
            /// </summary>
            private object Logger { get { return m_Logger; } }
            private MethodInfo MethodInfo { get { return m_OutputInfo; } }
            private MethodInfo MethodDebug { get { return m_OutputDebug; } }
            private MethodInfo MethodWarn { get { return m_OutputWarn; } }
            private MethodInfo MethodError { get { return m_OutputError; } }
            private MethodInfo MethodFatal { get { return m_OutputFatal; } }
        }

        /// <summary>
        /// Stands in when log4net loaded but gave no logger for MU. It is only installed together
        /// with s_UseLog4Net = false, so the messages it passes to MU.DebugOut end up in
        /// System.Diagnostics.Debug.
        /// </summary>
        private class LoggerNo4Net : IMateLogger
        {
            #region IMateLogger Members

            public void Info(string message)
            {
                Info(message, null);
            }

            public void Info(string message, Exception exception)
            {
                // DebugOut names the method two frames above its inner overload. That frame is
                // this two-argument method, so these messages carry the logger method's name, not
                // the name of the code that called the logger.
                DebugOut(message, exception);
            }

            public void Debug(string message)
            {
                Debug(message, null);
            }

            public void Debug(string message, Exception exception)
            {
                DebugOut(message, exception);
            }

            public void Warn(string message)
            {
                Warn(message, null);
            }

            public void Warn(string message, Exception exception)
            {
                DebugOut(message, exception);
            }

            public void Error(string message)
            {
                Error(message, null);
            }

            public void Error(string message, Exception exception)
            {
                DebugOut(message, exception);
            }

            public void Fatal(string message)
            {
                Fatal(message, null);
            }

            public void Fatal(string message, Exception exception)
            {
                DebugOut(exception);
            }

            #endregion
        }

        /// <summary>
        /// Public ILogger adapter that forwards PrintString text to MU's logger at Debug level, and
        /// only while log4net is in use.
        /// </summary>
        public class Logger : ILogger
        {
            /// <summary>
            /// Static, so all Logger instances share one last-message memory. Text equal to the
            /// previous message from any instance is dropped.
            /// </summary>
            private static string OldPrintString = "";

            public void PrintString(object sender, string message)
            {
                // The old text is updated only when the message is actually logged, so with
                // log4net off nothing is remembered.
                if (MU.s_UseLog4Net && OldPrintString != message)
                {
                    MU.s_MULogger.Debug(message);
                    OldPrintString = message;
                }
            }
        }

        #region Log4NetLoader
        /// <summary>
        /// Singleton that finds and configures log4net by reflection on first use, then builds and
        /// caches one ALogger per logger name.
        /// </summary>
        private class Log4NetLoader : ILoggerGrabber
        {
            private static object s_Lock = new object();
            /// <summary>
            /// volatile lets the unlocked null check in Instance see a fully built object that
            /// another thread published.
            /// </summary>
            private static volatile Log4NetLoader s_Instance = null;

            /// <summary>
            /// Double-checked locking: the lock is taken only while s_Instance is null. The second
            /// check inside the lock stops two threads that both passed the first check from each
            /// creating a loader.
            /// </summary>
            public static ILoggerGrabber Instance { get {

                if (s_Instance == null)
                {
                    lock (s_Lock)
                    {
                        if (s_Instance == null)
                        {
                            s_Instance = new Log4NetLoader();
                        }
                    }
                }

                return s_Instance;
            } }

            /// <summary>
            /// Set once, by the constructor, from TryLoadLog4Net.
            /// </summary>
            private bool m_UseLog4Net;

            /// <summary>
            /// appSettings keys read by TryLoadLog4Net. The watch value is parsed with
            /// bool.TryParse, so a missing or unparsable value means the file is not watched.
            /// </summary>
            private const string WatchConfigurationFileSetting = "log4net.WatchExternalConfigurationFile";
            private const string ExternalConfigurationFileSetting = "log4net.ExternalConfigurationFile";
            private const string Log4NetSection = "log4net";
            /// <summary>
            /// Compared with the file names in the program's base directory without regard to case.
            /// </summary>
            private const string Log4NetDll = "Log4Net.dll";
            /// <summary>
            /// Type and method names resolved inside the loaded log4net assembly. Lookups are by
            /// string, so these must match log4net's public names exactly.
            /// </summary>
            private const string Log4NetConfigureClass = "log4net.Config.XmlConfigurator";
            private const string Log4NetConfigure = "Configure";
            private const string Log4NetConfigureAndWatch = "ConfigureAndWatch";
            private const string Log4NetManager = "log4net.LogManager";
            private const string Log4NetGetLogger = "GetLogger";
            /// <summary>
            /// Used, relative to the base directory, when no external file is named and the
            /// program's configuration has no log4net section.
            /// </summary>
            private const string Log4NetDefaultConfiguration = "log4NetBasicConfiguration.xml";
            /// <summary>
            /// Stays null until TryLoadLog4Net reaches its last step. GetLogger treats null as
            /// log4net being unavailable.
            /// </summary>
            private Assembly s_Log4NetAssembly;
            private MethodInfo s_GetLoggerMethodInfo;

            private Type s_ALogManager;

            /// <summary>
            /// Cache, so that repeated GetLogger calls with one name return the same ALogger
            /// instead of repeating the reflection.
            /// </summary>
            Dictionary<string, IMateLogger> s_NameToLogger = new Dictionary<string, IMateLogger>();

            /// <summary>
            /// The parameter list every level method is looked up with, so only the (string,
            /// Exception) overloads are picked.
            /// </summary>
            private static Type[] s_ParamsToLoggingFunctions = new Type[] { typeof(string), typeof(Exception) };
            /// <summary>
            /// Private: the only instance comes from Instance, and the loading attempt happens
            /// here, once per process.
            /// </summary>
            private Log4NetLoader()
            {
                m_UseLog4Net = TryLoadLog4Net();
            }

            public bool UseLog4Net { get { return m_UseLog4Net; } }

            #region TryLoadLog4Net

            [ExcludeFromCodeCoverage]
            internal bool TryLoadLog4Net()
            {
                try
                {
                    // The name is matched without case: the package's file is log4net.dll.
                    string dir = AppDomain.CurrentDomain.BaseDirectory;
                    string dll = Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Log4NetDll, StringComparison.OrdinalIgnoreCase));
                    if (dll == null)
                        return false;
                    // Any failure from here on, such as a missing type or an error inside
                    // log4net's configuration, lands in the catch and reports log4net as
                    // unavailable.
                    Assembly log4NetAssembly = Assembly.LoadFrom(dll);
                    // throwOnError is true, so a missing configurator class becomes an exception
                    // handled by the catch rather than a null.
                    Type configurator = log4NetAssembly.GetType(Log4NetConfigureClass, true);
                    Type[] fileParameter = new Type[] { typeof(FileInfo) };
                    // The external file that the settings name (watched when they say so), else
                    // the log4net section of the program's configuration, else the default file.
                    string externalFile = ConfigurationManager.AppSettings[ExternalConfigurationFileSetting];
                    if (!string.IsNullOrEmpty(externalFile))
                    {
                        bool watch;
                        // TryParse leaves watch false when the setting is missing or is not a
                        // boolean.
                        bool.TryParse(ConfigurationManager.AppSettings[WatchConfigurationFileSetting], out watch);
                        // In log4net, ConfigureAndWatch reloads the file when it changes, while
                        // Configure reads it once.
                        configurator.GetMethod(watch ? Log4NetConfigureAndWatch : Log4NetConfigure, fileParameter)
                            .Invoke(null, new object[] { new FileInfo(Path.Combine(dir, externalFile)) });
                    }
                    else if (ConfigurationManager.GetSection(Log4NetSection) != null)
                        configurator.GetMethod(Log4NetConfigure, Type.EmptyTypes).Invoke(null, null);
                    else
                        configurator.GetMethod(Log4NetConfigure, fileParameter)
                            .Invoke(null, new object[] { new FileInfo(Path.Combine(dir, Log4NetDefaultConfiguration)) });

                    // The assembly is stored last. A non-null s_Log4NetAssembly therefore means
                    // configuration finished and LogManager was found.
                    s_ALogManager = log4NetAssembly.GetType(Log4NetManager, true);
                    s_GetLoggerMethodInfo = s_ALogManager.GetMethod(Log4NetGetLogger, new Type[] { typeof(string) });
                    s_Log4NetAssembly = log4NetAssembly;
                    return true;
                }
                catch (Exception)
                {
                    // Any exception means log4net will not be used for the life of the process,
                    // since the loader is created only once.
                    return false;
                }
            }

            #endregion

            /// <summary>
            /// Returns the cached wrapper for the name when there is one. Otherwise it asks
            /// log4net's LogManager.GetLogger(name) for a logger and wraps that logger's five level
            /// methods.
            /// </summary>
            public IMateLogger GetLogger(string loggerName)
            {
                IMateLogger alogger = null;
                // Null when TryLoadLog4Net found no log4net.
                if (s_Log4NetAssembly == null)
                {
                    return null;
                }

                // A null loggerName makes TryGetValue throw ArgumentNullException. This call is
                // outside the try, so that exception reaches the caller.
                if (s_NameToLogger.TryGetValue(loggerName, out alogger))
                    return alogger;

                try
                {
                    object[] Params = new object[1] { loggerName };
                    // Invoke ignores the target argument when the method is static, as
                    // LogManager.GetLogger is.
                    object logger = s_GetLoggerMethodInfo.Invoke(s_ALogManager, Params);
                    if (logger != null)
                    {
                        Type type = logger.GetType();
                        alogger = new ALogger(loggerName,
                            logger,
                            type.GetMethod("Info", s_ParamsToLoggingFunctions),
                            type.GetMethod("Debug", s_ParamsToLoggingFunctions),
                            type.GetMethod("Warn", s_ParamsToLoggingFunctions),
                            type.GetMethod(MU.XML_ERROR, s_ParamsToLoggingFunctions),
                            type.GetMethod("Fatal", s_ParamsToLoggingFunctions));

                        // Only successful lookups are cached. A null logger or a failure is not
                        // remembered, so the next call with that name tries again.
                        s_NameToLogger.Add(loggerName, alogger);
                        return alogger;
                    }
                }
                catch (Exception)
                {
                    return null;
                }
                return null;
            }
        }
        
        #endregion

        #region ILoggerGrabber

        /// <summary>
        /// What MU needs from a logger source: a logger per name, and whether log4net is active.
        /// Log4NetLoader is the implementation used here.
        /// </summary>
        public interface ILoggerGrabber
        {
            IMateLogger GetLogger(string loggerName);

            bool UseLog4Net { get; }
        }

        #endregion

        #endregion Log4Net

        #region Debug output

        /// <summary>
        /// Joins the parts into one line, drops it when it equals the previous call's line, and
        /// logs the rest at Debug level. The text is logged only when log4net is active, and any
        /// exception is swallowed.
        /// </summary>
        public static void WriteDebugString(String StackTrace, string Message, string AppName, bool DebugAssert, string freeText, string fileName)
        {
            try
            {
                if (DebugAssert)
                {
                    System.Diagnostics.Debug.Assert(true);
                }

                // For AppName Svc, freeText init, StackTrace Run and Message ok, the text is
                // "Svc... init - Run : ok".
                string formatedStr = AppName + "... " + freeText + " - " + StackTrace + " : " + Message;
                // Only CRLF pairs become spaces; a lone LF stays in the text.
                formatedStr = formatedStr.Replace("\r\n", " ");
                // Only consecutive repeats are dropped, and OldStr is shared by every caller. The
                // sequence X, X, Y, X logs X, Y, X.
                if (MU.OldStr == formatedStr)
                    return;
                else OldStr = formatedStr;

                // The text is stored as the last one before this check, so with log4net off
                // repeats are still tracked but nothing is written.
                if (s_UseLog4Net)
                {
                    s_MULogger.Debug(formatedStr);
                }

            }
            catch (Exception)
            { // protecting writing to log (usually unandled OutOfMemory Exception)
            }
        }

        /// <summary>
        /// Serializes log rotation and appends within this process. A lock has no effect on other
        /// processes that write the same file.
        /// </summary>
        private static object SyncWritingToLog = new object();

        /// <summary>
        /// OldMsg and OldEx hold the last pair passed to OutputDebugString(msg, ex), so that an
        /// identical pair can be dropped.
        /// </summary>
        private static string OldMsg = "";
        /// <summary>
        /// Starts as an exception that was never thrown, so its StackTrace is null.
        /// </summary>
        private static Exception OldEx = new Exception();

        /// <summary>
        /// With log4net active, logs msg together with ex at Error level. Otherwise msg goes to the
        /// Windows debugger output and ex goes to DebugOut(Exception). ex's Message is read first,
        /// so ex is expected to be non-null.
        /// </summary>
        public static void OutputDebugString(String msg, Exception ex)
        {

            // A pair counts as a repeat when the text, the exception message and the stack trace
            // all equal those of the last pair.
            if (OldMsg == msg && OldEx.Message == ex.Message && OldEx.StackTrace == ex.StackTrace)
            {
                return;
            }
            // Stored before writing, so a pair that repeats is dropped even if writing the first
            // one failed.
            OldMsg = msg;
            OldEx = ex;
            if (s_UseLog4Net)
            {
                s_MULogger.Error(msg, ex);
                return;
            }
            else
            {
                // This one-argument call binds to the kernel32 OutputDebugString import near the
                // end of the class, not to this method.
                OutputDebugString(msg);
                DebugOut(ex);
            }
        }

        /// <summary>
        /// Level 2 makes the logged method name that of the code that called this overload.
        /// </summary>
        public static void DebugOut(String msg, Exception ex)
        {
            MU.DebugOut(msg, 2);
            MU.DebugOut(ex);

        }

        private static void DebugOut(Exception ex)
        {
            return;

        }

        /// <summary>
        /// Same as the two-argument form without the exception. Level 2 names this method's caller.
        /// </summary>
        public static void DebugOut(String msg)
        {
            MU.DebugOut(msg, 2);
        }


        /// <summary>
        /// The last text WriteDebugString accepted, kept for its repeat check.
        /// </summary>
        private static string OldStr = "";

        /// <summary>
        /// The last formatted text DebugOut(msg, level) emitted, kept for its repeat check.
        /// </summary>
        private static string OldsMessage = "";

        /// <summary>
        /// Names the method found 'level' frames up and builds "Name:  Method: signature File: f
        /// Line Number: n: msg". Frame 0 is this method, frame 1 is the public overload that called
        /// it, and frame 2 is that overload's caller.
        /// </summary>
        private static void DebugOut(String msg, int level)
        {

            // false asks for no file information, so the file name comes out empty and the line
            // number 0 in the text.
            StackTrace st = new StackTrace(false);
            StackFrame sf = st.GetFrame(level);
            String methodName = sf.GetMethod().Name;
            String methodDescription = String.Format(" Method: {0} File: {1} Line Number: {2}", sf.GetMethod(), sf.GetFileName(), sf.GetFileLineNumber());
            string sMessage = String.Format("{0}: {1}: {2}", methodName, methodDescription, msg);

            // The comparison is made after formatting, so the same msg from a different method is
            // not treated as a repeat.
            if (OldsMessage == sMessage)
            {
                return;
            }
            OldsMessage = sMessage;

            // With log4net active, every DebugOut text is logged at Error level, whatever it says.
            // Otherwise it goes to System.Diagnostics.Debug, whose WriteLine only takes effect in
            // builds with DEBUG defined.
            if (s_UseLog4Net)
            {
                s_MULogger.Error(sMessage);
            }
            else
            {
                System.Diagnostics.Debug.WriteLine(sMessage);
            }

        }

        /// <summary>
        /// Rotates the log when it has grown too large, then appends a time-stamped line followed
        /// by a dashed separator line. The path is the registry working directory joined directly
        /// to fileName, so the stored directory needs a trailing separator. When no directory is
        /// stored, the null adds nothing and fileName is taken relative to the current directory.
        /// </summary>
        private static void WriteToLog(string str, string fileName)
        {
            try
            {
              
                string PlacesInDrive = GetWorkingDirectory();
                // The backup name is the log name with 1 appended, so app.log becomes app.log1.
                HandleSizesOfLogFiles(fileName, fileName + "1");
                // DateTime.Now.ToString() formats the time by the current culture.
                HandleActualWriting(System.DateTime.Now.ToString() + " " + str, PlacesInDrive + fileName);
                HandleActualWriting("------------------------------------------------------------", PlacesInDrive + fileName);
            }
            catch (Exception)
            { // protecting the error not to be caught by the productionSrv
              // in case the log is full or simliar case 
                return;
            } 
        }

        /// <summary>
        /// Both names arrive bare and are prefixed with the working directory here, matching the
        /// path WriteToLog appends to. Once the primary exceeds 10240000 bytes it replaces the
        /// backup, so at most one older file is kept.
        /// </summary>
        private static void HandleSizesOfLogFiles(string PrimaryLogFile,
            string SecondaryLogFile)
        {
            PrimaryLogFile = GetWorkingDirectory() + PrimaryLogFile;
            SecondaryLogFile = GetWorkingDirectory() + SecondaryLogFile;

            lock (SyncWritingToLog)
            {
                if(File.Exists(PrimaryLogFile))
                {
                    FileInfo f = new FileInfo(PrimaryLogFile);
                    // The size check and the move happen under one lock, so no append from this
                    // process can land between them.
                    if(f.Length > 10240000)
                    {
                        if(File.Exists(SecondaryLogFile))
                        {
                           // File.Move throws when the target exists, so the old backup is removed
                           // first.
                           File.Delete(SecondaryLogFile);
 
                        }
                        File.Move(PrimaryLogFile, SecondaryLogFile);
                    }
                }
            }
         
        }

        /// <summary>
        /// Opens the file in append mode, creating it when absent, and writes one line per call.
        /// </summary>
        private static void HandleActualWriting(string strToWrite,
            string FileName)
        { 
            lock (SyncWritingToLog)
            {
                // The writer is opened and closed on every call, so no file handle stays open
                // between calls.
                StreamWriter sw = new StreamWriter(FileName, true);
                sw.WriteLine(strToWrite);
                sw.Close();
            }
        }

        #endregion Debug output

        #region Constans
        /// <summary>
        /// Capacity limits for video streams and cameras.
        /// </summary>
        public const int MAX_IP_VIDEO_STREAMS = 68;

        public const int MAX_CAMERAS_IN_MVS = 64;
        public const int MAX_NICKNAME_LENGTH	= 49;
        // memory queues allocation indexes
        public const int MEM_RM_QUEUE_BASE_INDEX		= 128;            // 128, 129, 130 and 131 are the read monitor queues for 4 video streams
        /// <summary>
        /// Count of read-monitor queues starting at MEM_RM_QUEUE_BASE_INDEX: 128 + 4 = 132, where
        /// the viewer queues begin.
        /// </summary>
        public const int MEM_RM_VIDEO_STREAMS = 4;
        public const int MEM_VIEWER_QUEUE_BASE_INDEX		= 132;        // 132, 133 are compression queues for Sony Camera. 134, 135 are compression queues for file
        /// <summary>
        /// Upper bound for the memory-queue indexes above.
        /// </summary>
        public const int MEM_QUEUE_MAX_INDEX = 200;

        /// <summary>
        /// Frame format codes. The values 3 and 5 to 9 have no name here.
        /// </summary>
        public const int FrameFormatBGR						= 0;
        public const int FrameFormatYUY2					= 1;
        public const int FrameFormatRGB						= 2;
        public const int FrameFormatMP4						= 4;
        public const int FrameFormatJPGBGR					= 10;
        public const int FrameFormatJPGRGB					= 11;

        public const int XmlSubFormat = 1;
        public const int LayoutSubFormat = 2;

        public const int MAX_LOCATIONS						= 5000;

        /// <summary>
        /// Camera type codes. CamTypeIDVR and CamTypeIntellex share the value 2, so a code of 2
        /// alone does not tell which one is meant.
        /// </summary>
        public const byte CamTypeAXis						= 0;
        public const byte CamTypeSony						= 1;
        public const byte CamTypeIDVR						= 2;
        public const byte CamTypeIntellex					= 2;
        public const byte CamTypeFile						= 3;
        public const byte CamTypePV						    = 4;
        public const byte CamTypeUnknown					= 255;

        public const string CamTypeStrIINDVR				= "IDVR";
        public const string CamTypeStrUnknown				= "Unknown";
        public const string CamTypeStrIntelex				= "Intellex";

        /// <summary>
        /// This host's addresses as text, filled on the first IsSameCustomerNumberIp call; null
        /// means they have not been read yet.
        /// </summary>
        public static String[] MyIpAddress = null;

        public const string NO_JPB = "None";

        // Registry string constants
        public const string REG_PATH_CORTEX_OLD = @"SOFTWARE\MATE\Cortex";
        /// <summary>
        /// Each registry path exists in a REG_PATH_*_OLD form and a newer form. GetMainPathKey and
        /// OpenKey try REG_PATH_MATE_OLD before REG_PATH_MATE.
        /// </summary>
        public const string REG_PATH_CORTEX = @"SOFTWARE\VCA\Cortex";
        public const string REG_PATH_MANAGER_OLD = @"SOFTWARE\MATE\Manager";
        public const string REG_PATH_MANAGER = @"SOFTWARE\VCA\Manager";
        public const string REG_PATH_MATE_OLD = @"SOFTWARE\MATE";
        public const string REG_PATH_ENGINE = @"SOFTWARE\VCA\BWScanner\ENGINE";
        public const string REG_PATH_GUI = @"SOFTWARE\VCA\BWScanner\GUI";
        public const string REG_PATH_MATE = @"SOFTWARE\VCA";
        public const string REG_CURRENT_DAY_OF_THE_YEAR = @"SOFTWARE\Classes\.zprq";
        /// <summary>
        /// Names of values under the main registry key. For example, GetWorkingDirectory reads
        /// REG_WORKING_DIRECTORY, IsSingleMachine reads REG_MANAGER_IP, and GetManagerBasePort
        /// reads REG_MANAGER_PORT.
        /// </summary>
        public const string REG_IS_CWDBWRITER_SERVER = "IsCWDBWriterServer";
        public const string REG_CULTURE_INFO = "CultureInfo";
        public const string REG_WAN_IP = "WanIP";
        public const string REG_FENCE_ALARM_MAPPING_FILE = "FenceMappingFile";
        public const string REG_WORKING_DIRECTORY = "WorkingDirectory";
        public const string REG_INSERT_TO_ALARM_XML_DATA_DB = "InsertToAlarmXmlDataDB";
        public const string REG_CALL_TIMEOUT = "CallTimeout";
        public const string REG_JPB_BASE_PATH = "Alarm files directory";
        public const string REG_JPG_BASE_PATH = "Alarm thumbnails directory";
        public const string REG_USE_POLICY_MANAGER = "UsePolicyMan";
        public const string REG_RECEIVING_MVS_IP_PORT = "Receiving_MVS_IP_Port";
        public const string REG_TIMEOUT = "timeout";
        public const string REG_WAN_TIMEOUT = "wan_timeout";

        public const string REG_USE_DB = "Use_DB";
        public const string REG_USE_COUNT_DB = "Use_COUNT_DB";
        public const string REG_DOWNLOAD_APP = "DownloadApp";

        public const string REG_VIDEO_IMAGE_FORMAT = "VideoImageFormat";
        public const string REG_ENGINE_DLL_FILENAME = "Engine Dll filename";
        public const string REG_ENGINE_TYPE = "Engine type";
        public const string REG_MAX_CPU = "MaxCPU";

        public const string REG_DB_TAB_NAME = "DB_Table_Name";
        public const string REG_COUNT_DB_TAB_NAME = "Count_DB_Table_Name";
        public const string REG_DB_MACHINE_NAME = "DB_Machine_Name";
        public const string REG_DISPLAY_ENGINE_FLAGS = "DisplayEngineFlags";
        public const string REG_COUNT_DB_MACHINE_NAME = "Count_DB_Machine_Name";
        public const string REG_DB_INSTANCE_NAME = "DB_Instance_Name";
        public const string REG_COUNT_DB_INSTANCE_NAME = "Count_Instance_Name";
        public const string REG_MANAGER_IP = "Manager_IP";
        public const string REG_MANAGER_PORT = "Manager_Port";
        public const string REG_IS_STAND_ALONE_RULES_MANAGER = "IsStandAloneRulesManager";
        public const string REG_LOCAL_SUBNET = "Local_Subnet";
        public const string REG_CUSTOMER_NUMBER = "CustomerNumber";
        public const string REG_NUM_OF_FEEDS = "NumOfFeeds";
        public const string REG_TOTAL_FEEDS = "TotalFeeds";
        public const string REG_WINDOW_NAME = "Window name";
        public const string REG_MANAGER_NUM_OF_FEEDS = "ManagerNumOfFeeds";
        public const string REG_NUM_OF_DEVICES = "NumOfDevices";
        public const string REG_SINGLE_MACHINE = "SingleMachine";
        public const string REG_PRODUCT = "Product";
        public const string REG_ENABLE_VIEWER = "EnableViewer";
        public const string REG_PEELED_JPBS = "PeeledJpbs";
        public const string REG_JPB_HISTORY_LENGTH = "JpbHistoryLength";
        public const string REG_VIDEO_CONFIGURATION = "VideoConfiguration";
        public const string REG_OEM = "Oem";
        public const string REG_MAX_VIEWER_VIDEO_FEEDS = "MaxViewerVideoFeed";
        public const string REG_CONTENT_TYPE = "Content Type";
        public const string REG_RESET_MVSIP = "ResetMvsIP";
        public const string REG_MAX_ALARMS_IN_DB = "MaxAlarmsInDB";
        public const string REG_COUNTING_METHOD = "CountWatch Counting Method";
        public const string REG_SMTP_SERVER = "SMTP Server";
        public const string REG_NETWORK_CREDENTIAL_PASSWORD = "Network Credentilas Password";
        public const string REG_NETWORK_CREDENTIAL_USER = "Network Credentilas User";

        public const string REG_VIDEO_RECORDING_LIMIT = "ViewerRecordingLimit";

        // Datavase
        public const string DB_MATE_ALARM_TAB = "MateAlarmTab";
        public const string DB_MATE_ALARM_XML_DATA = "MateAlarmXmlData";

        // files
        public const string DEF_ENGINE_FLAGS_FILE = @"DefEngineFlags.xml";
        public const string SERVICES_CONFIGURATION_FILE = @"WhereToFindDevices.xml";
        public const string DEMO_SETUP_FILE = @"DemoSetup.exe";

        public const int DefaultNumberVDU = 100;

        // functions for outputing devices
        public const string FUN_UPLOAD_LOG = "UploadLog";
        public const string FUN_UPLOAD_VCA = "UploadVCA";
        public const string FUN_GET_WEB_CONFIG_INFO = "GetWebConfigInfo";
        public const string FUN_SET_WEB_CONFIG_INFO = "SetWebConfigInfo";
        public const string FUN_RESTART_EXE = "RestartExe";
        public const string FUN_GET_AUTHORIZATION_INFO = "GetAuthorizationInfo";
        public const string FUN_SET_AUTHORIZATION_INFO = "SetAuthorizationInfo";
        public const string FUN_GET_HWREG_INFO = "GetHWRegInfo";
        public const string FUN_SEND_ANALOG_ALARM = "SendAnalogAlarm";
        public const string FUN_GET_VIDEO_SOURCE_DRIVES_LIST = "GetVideoSourceDrivesList";
        public const string FUN_FEED_NAME_CHANGE = "FeedNameChange";
        public const string FUN_GET_LOAD_INFORMATION = "GetLoadInformation";
        public const string FUN_GET_SINGLE_FRAME = "GetSingleFrame";
        public const string FUN_PTZ_CONTROL = "PTZControl";
        public const string FUN_SAVE_AUTOLOADINFO = "SaveAutoLoadInfo";
        public const string FUN_GET_VIDEOSOURCE_VIDEOWINDOWINFO = "GetVideoSourceVideoWindowInfo";

        public const string FUN_GET_PTZ_SINGLE_FRAME = "GetPTZSingleFrame";
        public const string FUN_PTZ_PRESET_CONTROL = "PTZPresetControl";
        public const string FUN_GET_PTZ_PRESET_INFO = "GetPTZPresetInfo";

        public const string FUN_PAUSE_VIDEO_PALYBACK = "PauseVideoPlayback";
        public const string FUN_RESUME_VIDEO_PLAYBACK = "ResumeVideoPlayback";
        public const string FUN_RESUME_ALARM_CONFIRM_TO_VCASERVER = "AlarmConfirmToVCAServer";
        public const string FUN_RESUME_ALARM_SEND_TO_VCASERVER = "AlarmSendToVCAServer";
        public const string FUN_RESUME_DELETE_DEVICE_TO_VCASERVER = "DeleteDeviceToVCAServer";
        public const string FUN_PTZ_SEL_ZOOM_IN = "PTZSelZoomIn";
        public const string FUN_OC_OVERLAY = "OC_Overlay";
        public const string FUN_OC_OCSCANNER = "GetOCScanner";
        public const string FUN_GET_DEVICE_ACTIVATION_STRING = "GetDeviceActivationString";

        // XML tag strings
        public const string XML_SHORT_HEADER = @"<?xml version=";
        /// <summary>
        /// A full declaration followed by a newline. XML_SHORT_HEADER is only its opening part, so
        /// it matches a declaration of any version.
        /// </summary>
        public const string XML_HEADER = @"<?xml version=""1.0""?>" + "\n";
        /// <summary>
        /// Element and message names as they travel in the XML messages. Both sides must use the
        /// same text, so changing a value breaks agreement with the other end.
        /// </summary>
        public const string XML_STATUS_MSG = @"StatusMsg";
        public const string XML_DISCONNECT_MSG = @"DisconnectMSG";
        public const string XML_REQUEST_VIDEO_MSG = @"Request_Video_Msg";
        public const string XML_ACKNOWLEDGE_VIDEO_MSG = @"Acknowledge_Video_Msg";
        public const string XML_SEND_VIDEO_MSG = @"Send_Video_Msg";
        public const string XML_JPEG_MSG = @"JpegMsg";
        public const string XML_ACK_MSG = @"AckMsg";
        public const string XML_BW_SERTYPE = "BWServerType";
        public const string XML_GET_FEEDS_MSG = @"GetFeedsMsg";
        public const string XML_GET_OC_FEEDS_MSG = @"GetOCFeedsMsg";
        public const string XML_GET_AUDIO_CHANNELS_MSG = @"GetAudioChansMsg";
        public const string XML_GET_IO_FEEDS_MSG = @"GetIOFeedsMsg";
        public const string XML_GET_ALARM_MSG = @"GetAlarmMsg";
        public const string XML_GET_RELAYS_MSG = @"GetRelaysMsg";

        public const string XML_SET_RELAY_4_SYSTEM = @"SetRelay4System";

        public const string XML_SET_VIDEO_SOURCE_MSG = @"SetVideoSource";
        public const string XML_DELETE_VIDEO_SOURCE_MSG = @"DeleteVideoSource";
        public const string XML_SET_VIDEO_SOURCE_MSG_ACK = @"SetVideoSourceACK";
        public const string XML_DELETE_VIDEO_SOURCE_MSG_ACK = @"DeleteVideoSourceACK";

        public const string XML_COMMON_VIDEO_SOURCE_MSG = @"CommonVideoSource";
        public const string XML_COMMON_VIDEO_SOURCE_BODY = @"BodyContent";
        public const string XML_COMMON_VIDEO_SOURCE_FUNCTION = @"Function";
        public const string XML_COMMON_VIDEO_SOURCE_ARGUMENT = @"Argument";
        public const string XML_COMMON_VIDEO_SOURCE_MSG_ACK = @"CommonVideoSourceACK";

        public const string XML_START_FORWARD_VIDEO_STREAM_MSG_ACK = @"StartForwardVideoStreamACK";
        public const string XML_STOP_FORWARD_VIDEO_STREAM_MSG_ACK = @"StopForwardVideoStreamACK";
        public const string XML_START_CRUISE_INTERVAL = @"StartCruiseInterval";
        public const string XML_STOP_CRUISE_INTERVAL = @"StopCruiseInterval";

        public const string XML_COMMON_VIEWER_MSG = @"CommonViewer";
        public const string XML_COMMON_VIEWER_MSG_ACK = @"CommonViewerACK";
        /// <summary>
        /// CommonViewer messages use the same Function and Argument names as CommonVideoSource
        /// messages.
        /// </summary>
        public const string XML_COMMON_VIEWER_FUNCTION = @"Function";
        public const string XML_COMMON_VIEWER_ARGUMENT = @"Argument";
        public const string XML_COMMON_VIEWER_SENDTYPE = @"SendType";

        public const string XML_SET_PERMISSIONS_DATASET = @"SetPermissionsDataset";
        public const string XML_GET_PERMISSIONS_DATASET = @"GetPermissionsDataset";
        public const string XML_GET_LIVE_VIDEO_MSG = @"StartLiveVideoMsg";
        public const string XML_STOP_LIVE_VIDEO_MSG = @"StopLiveVideoMsg";
        public const string XML_START_FORWARD_VIDEO_STREAM_MSG = @"StartForwardVideoStreamMsg";
        public const string XML_STOP_FORWARD_VIDEO_STREAM_MSG = @"StopForwardVideoStreamMsg";
        public const string XML_START_FORWARD_VIDEO_STREAM_RTSP_MSG = @"StartForwardVideoStreamRtspMsg";
        public const string XML_START_FORWARD_DEVICE_RTSP_MSG = @"StartForwardDeviceRtspMsg";
        public const string XML_STOP_FORWARD_VIDEO_STREAM_RTSP_MSG = @"StopForwardVideoStreamRtspMsg";
        public const string XML_START_LIVE_STREAM_RTSP_MSG = @"StartLiveStreamRtspMsg";
        public const string XML_STOP_LIVE_STREAM_RTSP_MSG = @"StopStartLiveStreamRtspMsg";

        public const string XML_START_CRUISE_INTERVAL_MSG = @"StartCruiseIntervalMsg";
        public const string XML_STOP_CRUISE_INTERVAL_MSG = @"StopCruiseIntervalMsg";
        public const string XML_SEND_VOICE_MSG = @"SendVoiceMsg";
        public const string XML_OCSCANNER_DEACTIVATE_MSF = @"DeactivateMSF";
        public const string XML_SEND_OVERLAY = @"HideShowOverlayMsg";
        public const string XML_SET_VIDEO_SIZE = @"SetVideoSize";
        public const string XML_CHANGE_FRAME_RATE = @"ChangeFrameRateMsg";
        public const string XML_FRAME_SIZE = @"FrameSize";
        public const string XML_CHANGE = @"Change";
        public const string XML_INC = @"increase";
        public const string XML_DEC = @"decrease";
        public const string XML_CURRENT_DFR = @"CurrentDFR";
        public const string XML_MAX_DFR = @"MaxDFR";
        public const string XML_CLASSIFICATION_SUPPORTED = @"ClassificationSupported";
        public const string XML_MULTIPLE_MSF_SUPPORTD = @"MultiMSFSupported";
        public const string XML_STOP_SENDING_LIVE_VIDEO = @"StopSendingLiveVideo";
        public const string XML_START_RECEIVING_LIVE_VIDEO = @"PrepareForLiveVideo";
        public const string XML_STOP_RECEIVING_LIVE_VIDEO = @"StopReceivingLiveVideo";
        public const string XML_START_SENDING_LIVE_VIDEO = @"GetLiveVideo";
        public const string XML_SET_MSF_MSG = @"MSFMsg";
        public const string XML_GET_MSF_MSG = @"GetMSFMsg";
        public const string XML_DELETE_MSF_MSG = @"DeleteMsfMsg";
        public const string XML_DEACTIVATE_MSF_MSG = @"DeactivateMsfMsg";
        public const string XML_FRAME_RATE_DIVIDER = @"FrameRateDivider";
        public const string XML_DELETE_ALL_MSF_MSG = @"DeleteAllMsfMsg";
        public const string XML_RENAME_MSF_MSG = @"RenameMsfMsg";
        public const string XML_GET_SCANNERS_MSG = @"GetScannersMsg";
        public const string XML_SCANNERS_MSG = @"ScannersMsg";
        public const string XML_GET_MSF_NAMES_LIST = @"GetMSFNamesListMsg";
        public const string XML_MSF_NAMES_LIST = @"MsfNamesListMsg";
        public const string XML_GET_DEVICE_MSF_LIST = @"GetDeviceMSFListMsg";
        public const string XML_DEVICE_MSF_LIST = @"DeviceMSFListMsg";
        public const string XML_GET_SUA_MSG = @"GetSUAMsg";
        public const string XML_SUA_MSG = @"SUAMsg";
        public const string XML_SCANNER_CHANGED_MSG = @"ScannerChangedMsg";
        public const string XML_FEED_CHANGED_MSG = @"FeedChangedMsg";
        public const string XML_IDVR_ALARM_ID_MSG = @"IDVRAlarmIDMsg";
        public const string XML_ALARM_QUERY_MSG = @"AlarmQueryMsg";
        public const string XML_ALARM_QUERY_REP_MSG = @"AlarmQueryReplyMsg";
        public const string XML_ALARM_EVENT_START_MSG = @"AlarmEventStartMsg";
        public const string XML_ALARM_EVENT_STOP_MSG = @"AlarmEventStopMsg";
        public const string XML_FACE_SPOT_MSG = @"FaceSpotMsg";
        public const string XML_IO_EVENT_START_MSG = @"IOAlarmEventStartMsg";
        public const string XML_IO_EVENT_STOP_MSG = @"IOAlarmEventStopMsg";
        public const string XML_USER_LOGIN_MSG = @"UserLoginMsg";
        public const string XML_RESET_MVSIP = @"ResetMvsIpMsg";
        public const string XML_COUNTING_MSG = @"CountingEventMsg";
        /// <summary>
        /// Same text as XML_JPEG_MSG, so both constants produce a JpegMsg element.
        /// </summary>
        public const string XML_TRIGGER_ALARM_EVENT_START_MSG = @"JpegMsg";
        public const string XML_START_PLAY_FILE_MSG = @"StartPlayFileMsg";
        public const string XML_JPB_CHUNK_MSG = @"JpbChunkMsg";
        public const string XML_JPB_REQ_MSG = @"JpbReqMsg";
        public const string XML_JPB_REQ_ERR = @"JpbReqErrMsg";
        public const string XML_GET_JPB = @"GetJpbMsg";
        public const string XML_ACK_EVENT_MSG = @"AckEventMsg";
        public const string XML_SET_FEED_PROPERTY = @"SetFeedPropertyMsg";
        public const string XML_RESET_COUNTER = @"ResetCounterMsg";
        public const string XML_SET_COUNTER = @"CounterSet";
        public const string XML_MULTI_PRESET_MSG = @"MultiPresetMsg";
        public const string XML_MULTI_PRESET_RESET_MSG = @"MultiPresetResetMsg";
        public const string XML_MULTI_PRESET_ENABLED = @"MultiPresetEnabled";
        public const string XML_CURRENT_PRESET_SCENE_NUMBER = @"CurrentPresetSceneNumber";
        public const string XML_SET_IO_MODE = @"SetIO_Mode";
        public const string XML_IO_MODE = @"IO_Mode";
        public const string XML_ZOOM_IN = @"ZoomInMsg";
        public const string XML_ZOOM_OUT = @"ZoomOutMsg";
        public const string XML_ZOOM_RESET = @"ZoomResetMsg";
        public const string XML_FACTOR = @"Factor";
        public const string XML_DISCONNECT = @"Disconnect";
        public const string XML_VERSION = @"Version";
        public const string XML_NEW_NAME = @"NewName";
        public const string XML_OLD_NAME = @"OldName";
        public const string XML_VERSION_NUMBER = @"VersionNumber";

        // this was added as a solution to differentiate between older versions
        public const string XML_MSFList_Support = @"MSFListSupport";
        public const string XML_Alarm_Dependency_Support = @"AlarmDependencySupport";
        public const string XML_Alarm_Dependency_Support_V2 = @"AlarmDependencySupportV2";
        public const string XML_Alarm_People_Counting_SideView_Support = @"AlarmPeopleCountingSideViewSupport";
        public const string XML_NumberSceneSwitch_Support = @"NumberOfSceneSwitchSupported";

        public const string XML_YES = @"Yes";
        public const string XML_NO = @"No";
        // end of vesion supported stuff
        // alarm XML
        public const string XML_ALARM_TYPE = @"Type";
        public const string XML_ALARM = @"Alarm";
        public const string XML_REASON = @"Reason";
        public const string XML_INT_ALARM_TYPE = @"AlarmType";
        public const string XML_ALARM_TIME = @"AlarmTime";
        public const string XML_ALARM_START_TIME = @"AlarmStartTime";
        public const string XML_ALARM_END_TIME = @"AlarmEndTime";
        public const string XML_HEIGHT = @"Height";
        public const string XML_WIDTH = @"Width";
        public const string XML_MAX_VIEWER_OUTPUT_RES = @"Max_Viewer_Output_res";
        public const string XML_MEMORY_POSITION_NUMBER = @"Memory_Position_Number";
        public const string XML_FEED_ID = @"FeedID";
        public const string XML_CUSTOMER_NUMBER = @"CustomerNumber";
        public const string XML_FEED_NUMBER = @"FeedNumber";
        public const string XML_PRESET_NUMBER = @"Preset";
        public const string XML_MSF_CATEGORY = @"MsgCategory";
        public const string XML_RTSP_ENABLED = @"RTSPSupported";
        public const string XML_ROUND_INFO = @"RoundInfo";
        public const string XML_FEED_STATUS = @"FeedStatus";
        public const string XML_FEED_NICKNAME = @"FeedNickname";
        public const string XML_CHUNK_NUMBER = @"ChunkNu";
        // map XML
        public const string XML_PEELED_JPB = @"GetOnlyLayout";
        public const string XML_SET_MAP_MSG = @"SetMapDataMsg";
        public const string XML_GET_MAP_MSG = @"GetMapDataMsg";
        public const string XML_DELETE_MAP_MSG = @"DeleteMapMsg";
        public const string XML_GET_MAP_LIST_MSG = @"GetMapListMsg";
        // common
        public const string XML_USERNAME = @"UserName";
        public const string XML_PASSWORD = @"Password";
        public const string XML_IP = @"IP";
        public const string XML_RTSP_FEED_URL = @"FeedVideoURL";
        public const string XML_SUBNET = @"Subnet";
        public const string XML_PORT = @"Port";
        public const string XML_IO_FEED = @"IOFeed";
        public const string XML_FEED = @"Feed";
        public const string XML_SCANNER = @"Scanner";
        public const string XML_NAME = @"Name";		//scanner name = scanner PC name
        public const string XML_ACTION = @"Action";
        /// <summary>
        /// Also used by Log4NetLoader.GetLogger as the name of log4net's Error method, so its text
        /// must stay Error.
        /// </summary>
        public const string XML_ERROR = @"Error";
        public const string XML_NEW_STATE = @"OldState";
        public const string XML_OLD_STATE = @"NewState";
        public const string XML_VIDEO_SIZE_X = @"VideoSizeX";
        public const string XML_VIDEO_SIZE_Y = @"VideoSizeY";
        public const string XML_VIDEO_SOURCE_IP = @"VideoSourceIP";
        public const string XML_VIDEO_SOURCE_CHANNEL_NUM = @"VideoSourceChannelNumber";
        public const string XML_PROPERTY_NAME = @"PropertyName";
        public const string XML_PROPERTY_VALUE = @"PropertyValue";
        public const string XML_4_CIF_SUPPORT = "FCIF_SUPPORT";
        public const string XML_SUA = @"SUA";
        public const string XML_VIDEO_TYPE = @"VideoSize";

        public const string XML_X = @"X";
        public const string XML_Y = @"Y";
        public const string XML_EVENT_NAME = @"EventName";
        public const string XML_EVENT = @"Event";
        public const string XML_VALUE = @"Value";
        public const string XML_TYPE = @"Type";
        public const string XML_DELTA = @"Delta";
        public const string XML_COUNTER = @"Counter";
        public const string XML_START = @"Start";
        public const string XML_STOP = @"Stop";
        public const string XML_VIEWER_IP = @"ViewerIP";
        public const string XML_SESSION_TYPE = @"SessionType";
        public const string XML_BOTH = @"Both";
        public const string XML_PLAY = @"Play";
        public const string XML_TRANSMIT = @"Transmit";
        public const string XML_CHANNEL = @"Channel";
        public const string XML_AUDIO = @"Audio";
        public const string XML_NEW_COUNT_VALUE = @"NewCountValue";
        public const string XML_SAMPLES_PER_SEC = @"SamplesPerSecond";
        public const string XML_BITS_PER_SAMPLE = @"BitsPerSample";
        public const string XML_NUMBER_OF_AUDIO_SPEAKER = @"NumberOfAudioSpeakerChannels";
        public const string XML_NUMBER_OF_AUDIO_MIC = @"NumberOfAudioMicChannels";
        public const string XML_AUDIO_CHANNEL_SPEAKER = @"AudioDeviceSpeakerChannel";
        public const string XML_AUDIO_CHANNEL_MIC = @"AudioDeviceMicChannel";
        public const string XML_AUDIO_CHANNEL_NUMBER = @"AudioChannelNumber";
        public const string XML_AUDIO_CHANNEL_STATUS = @"AudioChannelStatus";
        public const string XML_AUDIO_CHANNEL_NICKNAME = @"AudioChannelNickname" ;
        public const string XML_AUDIO_SESSION_START = @"AudioSessionStart" ;
        public const string XML_AUDIO_SESSION_STOP = @"AudioSessionStop" ;
        public const string XML_AUDIO_CHANNEL_CHANGED_MSG = @"AudioChannelChanged";
        public const string XML_AUDIO_CHANNEL_TYPE = @"AudioChannelType";
        public const string XML_RELAY_ACTIVE = @"RelayActive" ;
        public const string XML_NUMBER_OF_RELAYS = @"NumOfRelays" ;
        public const string XML_RELAY_OUT = @"RelayOut";
        public const string XML_RELAY_STATUS = @"RelayStatus";
        public const string XML_RELAY_CHANGED_MSG = @"RelayChangedMsg";
        public const string XML_RELAY_STATUS_ON_TEXT = @"On";
        public const string XML_RELAY_STATUS_OFF_TEXT = @"Off";

        public const string XML_NONE_TEXT = @"None";

        //Get JPG list
        public const string XML_ADD = @"Add";
        public const string XML_REMOVE = @"Remove";
        public const string XML_START_TIME_INTERVAL = @"StartTimeInterval";
        public const string XML_START_TIME = @"StartTime";
        public const string XML_END_TIME_INTERVAL = @"EndTimeInterval";
        public const string XML_END_TIME = @"EndTime";
        public const string XML_USE_LAST_N_ALARMS = @"UseLastNAlarms";
        // add Get_JPG_List
        public const string XML_ALARM_ID = @"AlarmID";
        public const string XML_ALARM_NAME = @"AlarmName";
        public const string XML_NUMBER = @"Number";
        public const string XML_SHOW_OVERLAY = @"ShowOverlay";

        public const string XML_MAP_NAME = @"MapName";
        public const string XML_MSF_NAME = @"MSFName";
        public const string XML_MSF_NAME_ENCODED = @"MsfNamesEncoded";
        public const string XML_MSF_ID = @"MsfID";
        public const string XML_DEVICE_NAME = @"DeviceName";
        public const string XML_DEVICE_TYPE = @"DeviceType";
        public const string XML_NICKNAME = @"NickName";
        public const string XML_SCALE = @"Scale";
        public const string XML_SUB_DEVICE_TYPE = @"SubDeviceType";
        public const string XML_DVR_UNIT = @"DvrUnit";
        public const string XML_EVENT_LOG = @"EventLog";
        public const string XML_EVENT_MESSAGE = @"EventMessage";

        /// <summary>
        /// Same text as FUN_GET_PTZ_SINGLE_FRAME.
        /// </summary>
        public const string XML_GET_PTZ_SINGLE_FRAME = "GetPTZSingleFrame";
        public const string XML_RTEURE_PTZ_SINGLE_FRAME = "ReturePTZSingleFrame";

        public const string XML_CONNECTION_ID = @"ConnectionID";

        //update the phota snapshot size
        public const string XML_SNAPSHOT_SIZE_BEFORE_ALARM = @"SO_SnapshotSizeBeforeAlarm";
        public const string XML_GET_HD_Screen_Shot = @"GetHD_ScreenShot";
        public const string XML_RTEURE_HD_Screen_Shot = @"RetureHD_ScreenShot";

        #region Device info tags

        public const string XML_GET_Camera_Screen_Shot = @"GetCamera_Screenshots";
        public const string XML_CLASS_ALARM_TARGET_INFO = @"ClassAlarmTargetInfo";
        public const string XML_SUSPECT_TARGET_LOCATION = @"SuspectTargetLocation";

        public const string XML_NUMBER_OF_IO_FEEDS = "NumberOfIO";
        public const string XML_NUMBER_OF_FEEDS = "NumberOfFeeds";
        public const string XML_NUMBER_OF_ALARMS = "ConcurrentAlarmsPerMSF";
        public const string XML_NUMBER_OF_SCANNERS = "NumberOfScanners";
        public const string XML_NUMBER_OF_SUA = "NumberOfSUA";
        public const string XML_STATUS = "Status";
        public const string XML_ZOOM_SUPPORT = "ZoomSupport";
        public const string XML_IO_NUMBER = "IONumber";
        public const string XML_MESSAGE_TYPE = "MessageType";
        public const string XML_RETURN_CODE = "ReturnCode";
        public const string XML_ACCEPTING_CHANNEL = "AcceptingChannel";
        public const string XML_SCANNER_EVENT_ID = "ScannerEventID";
        public const string XML_CAMERA_TYPE = "CameraType";
        public const string XML_REQ_TIME_STAMP = "RequestTimeStamp";
        public const string XML_DEVICE_TYPE_VAL = "MATE_VIEWER";
        public const string XML_CORTEX_DEVICE_TYPE_VAL = "CORTEX_VIEWER";
        public const string XML_CORTEX_MVIP_DEVICE_TYPE_VAL = "CORTEX_MVIP";
        public const string XML_CLIENT_MVIP_DEVICE_TYPE_VAL = "CLIENT_MVIP";

        #endregion

        public const string XML_FILE_PATH = "FilePath";

        // MSF commands
        public const string XML_SESSION_ID = "SessionID";

        /// <summary>
        /// <remarks>similar to constant from MUAlarm</remarks>
        /// </summary>
        #region Alarm related
        public const string XML_JPB_FILE_NAME = "JpbFilename";
        public const string XML_JPB_LOCAL_PATH_NAME = "JpbLocalPath";
        public const string XML_MANAGER_LOCAL_PATH_NAME = "ManagerLocalPath";
        public const string XML_MANAGER_ALARM_ID = "DBAlarmID";
        public const string XML_IDVR_ALARM_ID = "IDVRAlarmID";
        public const string XML_SCANNER_ALARM_ID = "DeviceAlarmID";
        public const string XML_SCANNER_NAME = "ScannerName";
        public const string XML_DVR_ALARM_ID = "DvrAlarmID";
        public const string XML_ACTIVE = "Enabled";
        public const string XML_MULTIPLE_ENABLED = "MultipleEnabled";
        public const string XML_TIMESTAMP = "TimeStamp";
        public const string XML_SEC = "Sec";
        public const string XML_MIN = "Min";
        public const string XML_HOUR = "Hour";
        public const string XML_DAY = "Day";
        public const string XML_MONTH = "Month";
        public const string XML_YEAR = "Year";
        public const string XML_COLOR = "Color";
        public const string XML_BRIGHTNESS = "Brightness";
        public const string XML_CONTRAST = "Contrast";
        public const string XML_COUNTER_IN = "CounterIn";
        public const string XML_COUNTER_OUT = "CounterOut";
        public const string XML_LAST_DAY = "LastDay";
        public const string XML_LAST_HOUR = "LastHour";
        public const string XML_IN = "In";
        public const string XML_OUT = "Out";
        public const string XML_ALARM_TO_DB_NO_DATA = "NoData";
        /// <summary>
        /// This XML tag will be used while updating alarm's status in the Database
        /// The value of this tag will be the database User ID of the person who is viewing the alarm description.
        /// </summary>
        public const string XML_USERID = "UserID";
        public const string XML_ALARMLEVElID = "AlarmLevelID";
        public const string XML_SPAREINT3 = "spareInt3";
        public const string XML_SELECT_ALARM_LEVELID = "SelectAlarmLeveID";
        public const string XML_UPDATE_ALARM = "UpdateAlarm";
        public const string XML_ACK_TIME = "ackTime";

        /// <summary>
        /// This XML tag will be for select alarm number.
        /// </summary>
        public const string XML_UNCONFIRMED_ALARM_Method = "UnconfirmedAlarm";
        public const string XML_ALL_ALARM_COUNT_Method = "AllAlarmCount";
        public const string XML_ALL_ALARM_COUNT = "AllAlarmCount";

        public const string XML_DVUID = "DVUID";
        public const string XML_TEMPLATE_ID = "TemplateID";
        public const string XML_SIMILARITY = "Similarity";
        public const string XML_IS_IDENTIFY = "IsIdentify";
        public const string XML_isStorage = "isStorage";
        public const string XML_Mark = "Mark";
        public const string XML_CalibrationID = "CalibrationID";
        public const string XML_IS_OVERLAY_FRAME = "IsOverlayFrame";
        public const string XML_OVERLAY_LAYOUT = "OverlayLayout";
        public const string XML_DYNAMIC_LINK_ADDRESS = "DynamicLinkAddress";
        public const string XML_CLASSIFICATION = "Classification";
        public const string XML_LAYOUT_SIZE = "LayoutSize";
        public const string XML_JPB_HEADER_SIZE = "JpbHeaderSize";
        public const string XML_JPB_LAST_CHNK = "LastChunk";
        public const string XML_SUPPORTED_ALARMS = "SupportedAlarms";
        public const string XML_AVC_IP = "AVCIP";
        /// <summary>
        /// <remarks>Jpb chunk</remarks>
        /// </summary>
        #endregion

        // alarm XML
        // relays
        public const string XML_ACTIVATE_RELAY_FOR_SYSTEM = @"Relay4System";

        /// <summary>
        /// MvsIPCounter
        /// </summary>
        #region MvsIPCounter
        public const string XML_PERMISSION = "Permition";
        public const string XML_NOTHING = "Nothing";
        public const string XML_SETUP = "Setup";
        public const string XML_VIEW = "View";
        #endregion

        /// <summary>
        ///  VRP XML value
        /// </summary>
        #region Alarm
        /// <summary>
        /// VRP XML TAG
        /// </summary>
        public const string XML_GeneralInformation = "GeneralInformation";
        public const string XML_Title = "Title";
        public const string XML_Body = "Body";
        public const string XML_ACI = "ACI";
        public const string XML_MAI = "MAI";
        public const string XML_DeviceMessage = "DeviceMessage";
        public const string XML_DestinationCommand = "DestinationCommand";
        public const string XML_DestinationCommandSetDependencyRuleSettings = "SetDependencyRuleSettings";
        public const string XML_DestinationCommandSetISenseAdditionalSettings = "SetIsenseAdditionalSettings";
        public const string XML_DestinationCommandSetCameraName = "SetCameraName";
        public const string XML_DestinationCommandSetTimeMode = "SetTimeMode";
        public const string XML_DestinationCommandSetMP4Properties = "SetMP4Properties";
        public const string XML_DestinationCommandSetRelayHandlingPolicy = "SetRelayHandlingPolicy";
        public const string XML_DestinationCommandSetVideoServerMode = "SetVideoServerMode";
        public const string XML_DestinationCommandSetVideoSourceMode = "VideoSourceMode";
        public const string XML_DestinationCommandGetDetails = "GetDetails";
        public const string XML_DestinationIP = "DestinationIP";
        public const string XML_DestinationDeviceType = "DestinationDeviceType";
        public const string XML_DeviceRelayPolicy = "DeviceRelayPolicy";
        public const string XML_DeviceActivateHWSwitch = "DeviceActivateHWSwitch";
        public const string XML_DeviceRelayActivationTimeout = "DeviceRelayActivationTimeout";
        public const string XML_DeviceAlertVideoLoss = "DeviceAlertVideoLoss";
        public const string XML_TTLPulsePeriod = "TTLPulsePeriod";
        public const string XML_VS_MatchEncodingMethod = "VS_MatchEncodingMethod";
        public const string XML_VS_MatchImageSize = "VS_MatchImageSize";
        public const string XML_VS_MatchBitRate = "VS_MatchBitRate";
        public const string XML_VS_UseRTCP = "VS_UseRTCP";
        public const string XML_Camera1 = "Camera1";
        public const string XML_Camera2 = "Camera2";
        public const string XML_Camera3 = "Camera3";
        public const string XML_Camera4 = "Camera4";
        public const string XML_UseSNTP = "UseSNTP";
        public const string XML_SNTPTimeInterval = "SntpTimeInterval";
        public const string XML_UTCTimeDiffInMinutes = "UtcTimeDif";
        public const string XML_NtpServerIP = "NtpServerIP";
        public const string XML_UseMPEG4 = "UseMPEG4";
        public const string XML_MPEG4Profile = "MPEG4_Profile";
        public const string XML_TEXT_Advanced = "Advanced";
        public const string XML_MP4RCMode = "MP4RC_Mode";
        public const string XML_MP4InitialQuality = "MP4InitialQuality";
        public const string XML_MP4MaxQuality = "MP4MaxQuality";
        public const string XML_MP4DivisorFR = "MP4DivisorFR";
        public const string XML_MP4InterFrames = "MP4InterFrames";
        public const string XML_MP4AvgBR = "MP4AvgBR";
        public const string XML_MP4MaxBR = "MP4MaxBR";
        public const string XML_MP4ConstantBR = "MP4ConstantBR";
        public const string XML_MP4ShowROI = "MP4showROI";
        public const string XML_MP4ShowTracks = "MP4showTracks";
        public const string XML_VideoSource = "VideoSource";
        public const string XML_UseVideoOverIP = "UseVideoOverIP";
        public const string XML_Feed = "Feed";
        public const string XML_URL = "URL";
        public const string XML_MaxWaitfForRtcpSync = "MaxWaitForRtcpSync";
        public const string XML_PeriodicAlarmInSeconds = "Periodic";
        public const string XML_CWSendZeroCounters = "CWSendZeroCounters";
        public const string XML_CWMaxNumOfEntries = "CWMaxNumOfEntries";
        public const string XML_CWTransmitRate = "CWTransmitRate";
        public const string XML_CWBackUpRate = "CWBackUpRate";
        public const string XML_CWEntryTimePeriod = "CWEntryTimePeriod";
        public const string XML_MetadataServerWaitForAcks = "CWExpectForAck";

        public const string XML_TEXT_True = "True";
        public const string XML_TEXT_False = "False";

        public const string XML_Dependency_AlarmType_Relay = "Relay";
        public const string XML_Dependency_AlarmType_Dependency = "Dependency";
        /// <summary>
        /// VRP 专用字符串标识，FeedInitializeString拆分后子字符串。
        /// </summary>
        public const string XML_Feed_Initialize_String = @"FeedInitializeString";
        public const string XMl_Vrp_Device_ID = "VrpDeviceID";
        public const string XML_Vrp_VCA_ID = "VrpVCAID";
        public const string XML_Vrp_User_ID = "VrpUserID";

        #endregion

        // synchronization string
        public static readonly byte[] IMS_SYNC = Encoding.ASCII.GetBytes("EngineBuffer");

        // mutex index constant
        public const int MUTEX_ALL_ACCESS = 0x001f0001;
        /// <summary>
        /// Win32 results of WaitForMultipleObjects: WAIT_OBJECT_0 + i means handle i was signalled,
        /// WAIT_ABANDONED_0 + i means its mutex was abandoned, and WAIT_TIMEOUT means the wait
        /// timed out.
        /// </summary>
        public const int WAIT_OBJECT_0 = 0;
        public const int WAIT_ABANDONED_0 = 0x0080;
        public const int WAIT_TIMEOUT = 0x0102;

        //ipMSF constants
        public const int SAME_PC_CHANNEL = -2;
        /// <summary>
        /// SAME_PC_CHANNEL is negative, outside the 0 and 1 used for the control and video
        /// channels.
        /// </summary>
        public const int CONTROL_CHANNEL = 0;
        public const int VIDEO_CHANNEL = 1;

        //Tree indexes
        public const int ALARM_TREE_INDEX = 0;
        public const int CONNECTED_TREE_INDEX = 1;
        public const int DISSCONNECTED_TREE_INDEX = 2;

        // MAX AI buttons
        public const int MAX_AI_BUTTON = 64;

        // Audio related
        public static int AUDIO_MIC_PORT = 50152;
        /// <summary>
        /// Static and writable, unlike the constants around them, so code can change the audio
        /// ports at run time.
        /// </summary>
        public static int AUDIO_SPEAKER_PORT = 50153;
        // cortex binary messages

        // Cortex message header building

        public const int HEADER_SIZE = 32;

        // message start sync bytes
        public const byte SYNC1 = 2;
        public const byte SYNC2 = 7;
        public const byte SYNC3 = 1;
        public const byte SYNC4 = 1;
        /// <summary>
        /// Positions of the four sync bytes at the start of a message. IsMessageStart checks these
        /// positions for SYNC1 to SYNC4, the sequence 2, 7, 1, 1.
        /// </summary>
        public const byte SYNC1_BYTE = 0;
        public const byte SYNC2_BYTE = 1;
        public const byte SYNC3_BYTE = 2;
        public const byte SYNC4_BYTE = 3;

        /// <summary>
        /// The 32-byte Cortex header as laid out on the wire. Pack = 1 removes padding, so
        /// Marshal.SizeOf equals HEADER_SIZE. Multi-byte values are split low byte first across the
        /// fields, and the Get and Set helpers below join and split them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct CORTEX_MSG_TYPE
        {
            public byte K2_00_SyncByte0;
            public byte K2_01_SyncByte1;
            public byte K2_02_SyncByte2;
            public byte K2_03_SyncByte3;
            public byte K2_04_MsgLen1;
            public byte K2_05_MsgLen2;
            public byte K2_06_MsgLen3;
            public byte K2_07_MsgLen4;
            public byte K2_08_TargetAddressLow;
            public byte K2_09_TargetAddressHigh;
            public byte K2_10_CustomerNumberLow;
            public byte K2_11_CustomerNumberHigh;
            public byte K2_12_MsgTypeLow;
            public byte K2_13_MsgTypeHigh;
            /// <summary>
            /// The binary offset is four bytes but not contiguous: its low two bytes sit here at 14
            /// and 15, and its high two at 24 and 25.
            /// </summary>
            public byte K2_14_MsgBinaryOffset1;
            public byte K2_15_MsgBinaryOffset2;
            /// <summary>
            /// PrepareMessage and PrepareStringMessage always write 0 here.
            /// </summary>
            public byte K2_16_ChecksumByte;
            public byte K2_17_StartMsgByte;
            public byte K2_18_SourceDeviceTypeLow;
            public byte K2_19_SourceDeviceTypeHigh;
            public byte K2_20_SeconderyMsgTypeLow;
            public byte K2_21_SeconderyMsgTypeHigh;
            public byte K2_22_TargetDeviceTypeLow;
            public byte K2_23_TargetDeviceTypeHigh;
            public byte K2_24_MsgBinaryOffset3;
            public byte K2_25_MsgBinaryOffset4;
            public byte K2_26_Spare;
            public byte K2_27_Spare;
            /// <summary>
            /// Second picture length, four bytes low first, read by GetSecondPictureLengthLength.
            /// </summary>
            public byte K2_28_SecondPictureLength1;
            public byte K2_29_SecondPictureLength2;
            public byte K2_30_SecondPictureLength3;
            public byte K2_31_SecondPictureLength4;

            /// <summary>
            /// Start byte of a header followed by XML text only, as the other text senders pass 0.
            /// </summary>
            public const byte HDR_TEXT = 0;

            public override string ToString()
            {
                // Lists every field with its value, through MU.ToStringUsingReflection.
                return MU.ToStringUsingReflection(this);
            }

            /// <summary>
            /// The same test as IsMessageStart, applied to a decoded header rather than to raw
            /// bytes.
            /// </summary>
            public bool HasValidStart()
            {
                return K2_00_SyncByte0 == 2 && K2_01_SyncByte1 == 7 && K2_02_SyncByte2 == 1 && K2_03_SyncByte3 == 1;
            }

        }

        // direct messages device types
        public class DirectMsgDeviceType
        {
            /// <summary>
            /// These numbers differ from enDeviceType for RulesMgr, which is 1 here and 3 there.
            /// </summary>
            public const int Scanner = 0;
            public const int RulesMgr = 1;
            public const int Viewer = 2;
        }

        // Scanner Masks
        public const byte TRIPPED = 0x01;
        /// <summary>
        /// Scanner status bits. Each constant is a single bit, so several can be combined in one
        /// byte and tested with &amp;.
        /// </summary>
        public const byte ARMED = 0x02;
        public const byte ALARMED = 0x04;
        public const byte TAMPER = 0x08;
        public const byte BYPASSED = 0x10;
        public const byte TROUBLE = 0x20;
        public const byte IS_LOST = 0x40;
        public const byte LOW_BATTERY = 0x80;

        // alarm Masks
        public const byte BUZZ_MASK = 0x3f;
        /// <summary>
        /// BUZZ_MASK covers the low six bits, which leaves bit 6 for BUZZ_ALARM and bit 7 for
        /// ACK_BY_REMOTE, so all three fit in one byte.
        /// </summary>
        public const byte BUZZ_ALARM = 0x40;
        public const byte ACK_BY_REMOTE = 0x80;

        // communication 
        public const byte IN_ALARM = 7;
        public const byte SEND_YUV_BUFFER = 73;
        public const byte SEND_YUV_BUFFER_END = 74;
        public const byte SEND_GRAB_FILE = 75;
        public const byte SEND_GRAB_FILE_END = 76;
        public const int START_COMMUNICATION = 79;

        public const byte START_SEND_PICTURE = 80;
        public const byte STOP_SEND_PICTURE = 81;
        public const byte SEND_BUFFER = 82;
        public const byte SEND_BUFFER_END = 83;
        public const byte SEND_BUFFER_START = 84;
        public const byte SEND_DIB_START = 85;
        public const byte SEND_DIB_CIF_START = 86;

        public const byte SITE_STATUS = 93;   // message released to manager
        public const byte SITE_STATUS_ALIVE = 94;    // message released to manager
        public const byte MSG_ACK = 95;
        public const int REQUEST_UDP_CHANNEL = 98;
        public const int REQUEST_CHANNEL = 99;
        public const int GOT_CHANNEL = 100;
        /// <summary>
        /// The message type SendClientMessage switches to when it sends an XML body.
        /// </summary>
        public const int XML_MESSAGE = 101;
        public const int MSG_PTZ_MOVE = 200;

        public const int MAX_EVENTS = 1000;

        public const int START_LIVE_VIEW = 2171;
        public const int STOP_LIVE_VIEW = 2172;

        public const int SCANNER_NUM_OF_FEEDS = 2173;
        public const int MANAGER_NUM_OF_FEEDS = 2174;

        // Manager related Indexes	
        [CLSCompliant(false)]
        public enum enDeviceType
        {
            /// <summary>
            /// GetDeviceTypePort adds this value to the manager base port, so each device type gets
            /// its own port.
            /// </summary>
            Scanner = 0,
            JpbSender = 1,
            Viewer = 2,
            RulesMgr = 3,
            Trigger = 4,
            MvsIp_Scanner_side = 5,
            VideoSource = 6,
            SnapIn = 7,
            PolicyManager = 8,
            iSense = 9,
            Map = 10,
            VCAServer = 11,
            OCScanner = 12,
            VIEWERNORMAL = 13,
            ePC_UNDEFINED = 14,
            MATE = 15,
            CrossPoint = 16,
            X2A = 17,
            Cliant = 18,
            AndroidMobile = 19,
            ENDEVICE_EDGE = 20
        }

        // device type IDs for the ManagerDevice.dll messaging protocol
        [CLSCompliant(false)]
        public enum enDeviceTypeID
        {
            RI_BW = 0x0200,//512
            RI_MATEOUTPUT = 0x0003,//3
            RI_MATEVIEWR = 0x0010,//16
            RI_MVSIP_SENDER = 0x0030,//48
            RI_MVS = 0x0040,//64
            RI_VCASERVER = 0x0050,//80
            RI_OCSCANNER = 0x0060, //96
            // The identifiers a node is given from its type name (RulesManagerConnectorDirectEdgeDevice).
            MateDefender = RI_BW,
            Defender = RI_MATEOUTPUT,
            MateV2Defender = RI_MATEVIEWR,
            LinkagesManager = RI_MVSIP_SENDER,
            VideoSourceionNVT = RI_MVS,
            MU_DEVICE_TYPE_TEMPSENSE = 0x0070,
            // These index ManagerDeviceTypeNames.
            FULL = ISENSE_INDEX,
            ADA = TRIGGER_INDEX,
            CONTENT_WATCHER = MVS_IP_INDEX
        }

        /// <summary>
        /// Indexes into ManagerDeviceTypeNames. MAX_MANAGERS equals that array's 13 entries.
        /// </summary>
        public const int SCANNER_INDEX = 0;
        public const int JPB_SENDER_INDEX = 1;
        public const int CORTEX_VIEWER_INDEX = 2;
        public const int RULES_MANAGER_INDEX = 3;
        public const int TRIGGER_INDEX = 4;
        public const int MVS_IP_INDEX = 5;
        public const int MVS_INDEX = 6;
        public const int SNAP_IN_INDEX = 7;
        public const int POLICY_MANAGER_INDEX = 8;
        public const int ISENSE_INDEX = 9;
        public const int MAP_INDEX = 10;
        public const int VCAServer_INDEX = 11;
        public const int OCScanner_INDEX = 12;
        public const int MAX_MANAGERS = 13;
        /// <summary>
        /// The order must follow the *_INDEX constants. Entry 6, MVS_INDEX, takes its text from
        /// XML_VideoSource.
        /// </summary>
        public static string[] ManagerDeviceTypeNames = { "BWScanner", "JpbSender", "Viewer", "RulesMgr", "Trigger", "MvsIp_Scanner_side", XML_VideoSource, "SnapIn", "PolicyManager", "iSense", "Map", "VCAServer", "OCScanner" };

        public static string[] ManagerDeviceSubTypeNames = { "AnalyzR" };

        /// <summary>
        /// Both '_' and '.' split version text, so 3_14 and 3.14 give the same parts.
        /// </summary>
        static char[] VersionSeperator = new char[] { '_', '.' };

        /// <summary>
        /// Instance fields, unlike the static members around them, so reading them needs an MU
        /// instance.
        /// </summary>
        public string Trigger = "Trigger";
        public string BWScanner = "BWScanner";

        #endregion Constans

        #region Version

        /// <summary>
        /// Returns the number before the first '_' or '.', or int.MinValue when that part is not an
        /// integer. 3.14_2 gives 3; null or empty gives int.MinValue.
        /// </summary>
        public static int MajorVersion(string version)
        {
            int major = 0;
            if (!int.TryParse(SplitVersion(version, 0), out major))
            {
                return int.MinValue;
            }
            return major;
        }

        /// <summary>
        /// Returns the second part: 3.14_2 gives 14, while 7, which has no second part, gives
        /// int.MinValue.
        /// </summary>
        public static int MinorVersion(string version)
        {
            int minor = 0;
            if (!int.TryParse(SplitVersion(version, 1), out minor))
            {
                return int.MinValue;
            }
            return minor;
        }

        /// <summary>
        /// Returns the input unchanged for null or empty, and string.Empty when index is past the
        /// last part. Either way the callers' TryParse fails.
        /// </summary>
        private static string SplitVersion(string version, int index)
        {
            if (string.IsNullOrEmpty(version))
            {
                return version;
            }
            string[] result = version.Split(VersionSeperator);
            if (index > (result.Length - 1))
            {
                return string.Empty;
            }
            return result[index];
        }

        #endregion

        #region Working directory

        /// <summary>
        /// The array must hold at least four bytes, or indexing throws.
        /// </summary>
        public static bool IsMessageStart (byte[] dataBytes)
        {
            return (dataBytes[0]==SYNC1 && dataBytes[1]==SYNC2 && dataBytes[2]==SYNC3 && dataBytes[3]==SYNC4);
        }
 
        /// <summary>
        /// The array must hold at least offset + 4 bytes.
        /// </summary>
        public static bool IsMessageStart (byte[] dataBytes, int offset)
        {
            return (dataBytes[offset]==SYNC1 && dataBytes[offset+1]==SYNC2 && dataBytes[offset+2]==SYNC3 && dataBytes[offset+3]==SYNC4);
        }

        /// <summary>
        /// CreateSubKey opens the key under the current user, or creates it when absent. The result
        /// is null when WorkingDirectory is not set.
        /// </summary>
        public static String GetWorkingDirectory()
        {
            string strMainPathKey = MU.GetMainPathKey (); 
            RegistryKey MateKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey (strMainPathKey, RegistryKeyPermissionCheck.ReadWriteSubTree);
            String strWorkingDirectory = (String)MateKey.GetValue (REG_WORKING_DIRECTORY);			
            return strWorkingDirectory;
        }

        /// <summary>
        /// A name containing a backslash is checked as given. A bare name is looked up in the
        /// working directory, or in the current directory when none is set, because Path.Combine
        /// with an empty first part returns the name unchanged.
        /// </summary>
        public static bool FileExistsInWorkingDirectory(string fileName)
        {
            if(string.IsNullOrEmpty(fileName))
            {
                return false;
            }
            else if(fileName.Contains("\\"))
            {
                return File.Exists(fileName);
            }
            string wDir = GetWorkingDirectory();
            return File.Exists(Path.Combine(wDir ?? string.Empty, fileName));
        }

        #endregion Working directory

        #region CortexProtocol

        /// <summary>
        /// Low byte plus high byte times 256: 0x34 and 0x12 give 52 + 4608 = 4660, which is 0x1234.
        /// </summary>
        public static int GetTargetAddress (CORTEX_MSG_TYPE hdr)
        {
            return hdr.K2_08_TargetAddressLow + (hdr.K2_09_TargetAddressHigh * 256) ;
        }

        /// <summary>
        /// Same low-plus-high combination, on bytes 12 and 13.
        /// </summary>
        public static int GetMsgType (CORTEX_MSG_TYPE hdr)
        {
            return hdr.K2_12_MsgTypeLow + (hdr.K2_13_MsgTypeHigh * 256);
        }

        public static int GetSeconderyMsgType (CORTEX_MSG_TYPE hdr)
        {
            return hdr.K2_20_SeconderyMsgTypeLow +
                (hdr.K2_21_SeconderyMsgTypeHigh * 256);
        }


        /// <summary>
        /// Rebuilds the 32-bit offset from bytes 14, 15, 24 and 25, low to high. Bytes 0x00, 0x01,
        /// 0x02, 0 give 0x020100 = 131328. The arithmetic is int, so a top byte of 0x80 or more
        /// gives a negative value.
        /// </summary>
        public static int GetBinaryOffset (CORTEX_MSG_TYPE hdr)
        {
            int  lDecemalOffset = (int) hdr.K2_25_MsgBinaryOffset4;
            return (((((lDecemalOffset << 8)   +
                (int) hdr.K2_24_MsgBinaryOffset3) << 8) +
                (int) hdr.K2_15_MsgBinaryOffset2) << 8)  + 
                (int) hdr.K2_14_MsgBinaryOffset1;
        }
		
        /// <summary>
        /// Customer number, low byte in byte 10 and high byte in byte 11.
        /// </summary>
        public static int GetCustomerNumber(CORTEX_MSG_TYPE hdr)
        {
            return ( hdr.K2_10_CustomerNumberLow +
                (hdr.K2_11_CustomerNumberHigh) * 256 );
        }

        /// <summary>
        /// Four length bytes, low first: 0x2C, 0x01, 0, 0 give 44 + 256 = 300.
        /// </summary>
        public static int GetMsgLength (CORTEX_MSG_TYPE hdr)
        {	
            return ((((hdr.K2_07_MsgLen4*256
                +   hdr.K2_06_MsgLen3)*256
                +   hdr.K2_05_MsgLen2)*256
                +   hdr.K2_04_MsgLen1));
        }

        /// <summary>
        /// Same four-byte layout as the message length, in bytes 28 to 31.
        /// </summary>
        public static int GetSecondPictureLengthLength(CORTEX_MSG_TYPE hdr)
        {
            return ((((hdr.K2_31_SecondPictureLength4 * 256
                + hdr.K2_30_SecondPictureLength3) * 256
                + hdr.K2_29_SecondPictureLength2) * 256
                + hdr.K2_28_SecondPictureLength1));
        }


        // this function uses the engines message lenth bytes, NOT the server


        public static void SetMsgLength (ref CORTEX_MSG_TYPE hdr,int len)
        {	
            // Splits len low byte first: 300 gives 44, then len becomes 1, giving 1, then 0 and 0.
            hdr.K2_04_MsgLen1 = (byte)(len % 256); len /=256;
            hdr.K2_05_MsgLen2 = (byte)(len % 256); len /=256;
            hdr.K2_06_MsgLen3 = (byte)(len % 256); 
            hdr.K2_07_MsgLen4 = (byte)(len/256);
        }

        public static int GetSourceDeviceType (CORTEX_MSG_TYPE hdr)
        {
            return(hdr.K2_18_SourceDeviceTypeLow + (hdr.K2_19_SourceDeviceTypeHigh * 256));
        }

        public static int GetTargetDeviceType (CORTEX_MSG_TYPE hdr)
        {
            return(hdr.K2_22_TargetDeviceTypeLow + (hdr.K2_23_TargetDeviceTypeHigh * 256));
        }

        public static byte GetStartMsgByte (CORTEX_MSG_TYPE hdr)
        {
            return (hdr.K2_17_StartMsgByte);
        }

        /// <summary>
        /// Sends to no particular destination: the destination customer number, secondary type and
        /// destination device type are all 0.
        /// </summary>
        [CLSCompliant(false)]
        public static byte[] PrepareMessage (int iMsgType, byte bData, int CustomerNumber,
            int XML_Len, int BufferLen, string XMLString, byte[] BufferData)
        {
            return PrepareMessage( iMsgType, bData, CustomerNumber, 
                XML_Len, BufferLen, XMLString, BufferData,
                0, 0, 0);
        }
	
        /// <summary>
        /// This method is the second part of refactoring.
        /// It allows to build messages to specific destinations as it is in WriteOnCommPort.
        /// </summary>
        [CLSCompliant(false)]
        public static byte[] PrepareMessage (int iMsgType, byte bData, int CustomerNumber,
            int XML_Len, int BufferLen, string XMLString, byte[] BufferData,
            int destCustomerNumber, int SeconderyMsgType, int destDeviceType)
        {
            // The layout is the 32-byte header, then the XML string as ASCII from byte 32, then
            // BufferLen bytes of BufferData. The header's binary offset holds XML_Len, counted
            // from the end of the header. XML_Len should equal XMLString.Length so that this
            // offset and the actual copy position agree.
            CORTEX_MSG_TYPE cMsg = new CORTEX_MSG_TYPE();
            // For example, 10 XML characters and 100 binary bytes give 32 + 10 + 100 = 142 bytes.
            int MsgLen = HEADER_SIZE + XML_Len + BufferLen;
            byte[] Buff4SendBuffer = new byte[MsgLen ];
            cMsg.K2_00_SyncByte0 = MU.SYNC1;cMsg.K2_01_SyncByte1 = MU.SYNC2;
            cMsg.K2_02_SyncByte2 = MU.SYNC3;cMsg.K2_03_SyncByte3 = MU.SYNC4;
            // Only two bytes are kept, so numbers above 65535 lose their upper bits.
            cMsg.K2_08_TargetAddressLow = (byte)(destCustomerNumber % 256);
            cMsg.K2_09_TargetAddressHigh = (byte)(destCustomerNumber / 256);
            cMsg.K2_10_CustomerNumberLow = (byte) (CustomerNumber % 256);
            cMsg.K2_11_CustomerNumberHigh = (byte) (CustomerNumber / 256);
            cMsg.K2_12_MsgTypeLow = (byte) (iMsgType % 256);
            cMsg.K2_13_MsgTypeHigh = (byte) (iMsgType / 256);
            SetMsgBinaryOffset ( ref cMsg, XML_Len );
            // No checksum is computed; the byte is always 0.
            cMsg.K2_16_ChecksumByte = 0x00 ;
            cMsg.K2_17_StartMsgByte = bData ;
				
            cMsg.K2_20_SeconderyMsgTypeLow = (byte)(SeconderyMsgType % 256);
            cMsg.K2_21_SeconderyMsgTypeHigh = (byte) (SeconderyMsgType / 256);
            cMsg.K2_22_TargetDeviceTypeLow = (byte) (destDeviceType % 256);
            cMsg.K2_23_TargetDeviceTypeHigh = (byte) (destDeviceType / 256);
            SetMsgLength ( ref cMsg , MsgLen );

            // Copies the header into bytes 0 to 31 of the buffer.
            int StartBytePlace = StructureToBuffer( cMsg, typeof (CORTEX_MSG_TYPE), 
                ref Buff4SendBuffer, 0);

            // ASCII encoding turns each non-ASCII character into '?', keeping one byte per
            // character.
            byte[] bXML = System.Text.Encoding.ASCII.GetBytes(XMLString);
            Array.Copy( bXML, 0, Buff4SendBuffer, HEADER_SIZE, bXML.Length);
            // With BufferLen 0, BufferData is not touched and may be null.
            if (BufferLen != 0)
                Array.Copy(BufferData, 0, Buff4SendBuffer, HEADER_SIZE + bXML.Length, BufferLen);

            return Buff4SendBuffer;
        }

        /// <summary>
        /// The low two bytes of XML_Len go to bytes 14 and 15, and the next two to 24 and 25. 70000
        /// (0x11170) gives 0x70, 0x11, 0x01, 0x00.
        /// </summary>
        private static void SetMsgBinaryOffset(ref CORTEX_MSG_TYPE cMsg, int XML_Len)
        {
            cMsg.K2_14_MsgBinaryOffset1 = (byte)(XML_Len % 256);
            XML_Len /= 256;
            cMsg.K2_15_MsgBinaryOffset2 = (byte)(XML_Len % 256);
            XML_Len /= 256;
            cMsg.K2_24_MsgBinaryOffset3 = (byte)(XML_Len % 256);
            cMsg.K2_25_MsgBinaryOffset4 = (byte)(XML_Len = XML_Len / 256);
        }

        /// <summary>
        /// Header plus ASCII text, with the target address, secondary type and target device type
        /// left 0. sData's character count equals its ASCII byte count, so it sets both the total
        /// length and the binary offset.
        /// </summary>
        public static byte[] PrepareStringMessage(int iMsgType, byte bData, int CustomerNumber, String sData)
        {
            CORTEX_MSG_TYPE cMsg = new CORTEX_MSG_TYPE();
            int XML_Len = sData.Length;
            int MsgLen = XML_Len+HEADER_SIZE;
            byte[] Buff4SendBuffer = new byte[sData.Length+HEADER_SIZE];
            cMsg.K2_00_SyncByte0 = MU.SYNC1;cMsg.K2_01_SyncByte1 = MU.SYNC2;
            cMsg.K2_02_SyncByte2 = MU.SYNC3;cMsg.K2_03_SyncByte3 = MU.SYNC4;
            cMsg.K2_08_TargetAddressLow = 0x00;
            cMsg.K2_09_TargetAddressHigh = 0x00;
            cMsg.K2_10_CustomerNumberLow = (byte) (CustomerNumber % 256);
            cMsg.K2_11_CustomerNumberHigh = (byte) (CustomerNumber / 256);
            cMsg.K2_12_MsgTypeLow = (byte) (iMsgType % 256);
            cMsg.K2_13_MsgTypeHigh = (byte) (iMsgType / 256);
            cMsg.K2_16_ChecksumByte = 0x00 ;
            cMsg.K2_17_StartMsgByte = bData ;
            SetMsgLength ( ref cMsg, MsgLen );
            SetMsgBinaryOffset ( ref cMsg, XML_Len );
            int StartBytePlace = StructureToBuffer( cMsg, typeof (CORTEX_MSG_TYPE), ref Buff4SendBuffer, 0);
            byte[] bXML = System.Text.Encoding.ASCII.GetBytes(sData);
            Array.Copy( bXML, 0, Buff4SendBuffer, HEADER_SIZE, XML_Len);
            return Buff4SendBuffer;
        }

        #endregion CortexProtocol

        #region Drives
        /// <summary>
        /// Builds BasePath + customer\year\month\day\hour\ + FileName, creating each missing folder
        /// on the way. The numbers have no zero padding, so hour 7 gives folder 7. BasePath is
        /// joined by plain concatenation and must end with a separator.
        /// </summary>
        public static string CreateCustomerPath(string BasePath, string FileName, int scannerCustomerNumber, DateTime alarmTime)
        {
            String Path = BasePath;
            DirectoryInfo dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path = Path + scannerCustomerNumber.ToString() + "\\";
            dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path = Path + alarmTime.Year.ToString() + "\\";
            dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path = Path + alarmTime.Month.ToString() + "\\";
            dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path = Path + alarmTime.Day.ToString() + "\\";
            dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path = Path + alarmTime.Hour.ToString() + "\\";
            dirInfo = new DirectoryInfo(Path);
            if (!dirInfo.Exists) dirInfo.Create();
            Path += FileName;
            return Path;
        }

        /// <summary>
        /// Deletes every empty folder below BasePath, including folders that become empty during
        /// this pass. BasePath itself always stays.
        /// </summary>
        public static void DeleteEmptyDirs(string BasePath)
        {
            String[] subdirs;
            String[] files;
            Stack stack = new Stack();
            Queue q = new Queue();
            q.Enqueue(BasePath);
            String tempDir;

            //the search
            while (q.Count > 0)
            {
                tempDir = (String)q.Dequeue();
                subdirs = Directory.GetDirectories(tempDir);
                for (int i = 0; i < subdirs.Length; i++)
                {
                    // The queue walks the tree breadth first, and the stack records folders in
                    // that order, so popping returns deeper folders before their parents.
                    stack.Push(subdirs[i]);
                    q.Enqueue(subdirs[i]);
                }
            }

            //deleting the empty
            while (stack.Count > 0)
            {
                tempDir = (String)stack.Pop();
                subdirs = Directory.GetDirectories(tempDir);
                files = Directory.GetFiles(tempDir);

                // Emptiness is checked when a folder is popped, so a parent whose only children
                // were just deleted counts as empty.
                if (subdirs.Length == 0 && files.Length == 0)
                {
                    Directory.Delete(tempDir);
                }
            }
        }

        /// <summary>
        /// Returns -1 for text that is not an integer, so a folder actually named -1 looks invalid
        /// too. Null gives 0, as Convert.ToInt32 returns for null.
        /// </summary>
        private static int SafeStr2Int(string str)
        {
            int ret = -1;
            try
            {
                ret = Convert.ToInt32(str);
            }
            catch { return -1; }
            return ret;
        }

        /// <summary>
        /// Sums the sizes of the files in path and in every folder below it, breadth first. Throws
        /// when path does not exist or a folder cannot be read.
        /// </summary>
        public static long DirectorySize(String path)
        {
            long size = 0;
            Queue q = new Queue();

            String[] subdirs = Directory.GetDirectories(path);
            q.Enqueue(path);


            while (true)
            {
                if (q.Count == 0)
                    break; // all directories are visited

                // else
                Object obj = q.Dequeue();
                String dir = (String)obj;
                String[] files = Directory.GetFiles(dir);
                String[] subsubdirs = Directory.GetDirectories(dir);

                for (int i = 0; i < subsubdirs.Length; i++)
                {
                    q.Enqueue(subsubdirs[i]);
                }


                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo finfo = new FileInfo(files[i]);
                    size += finfo.Length;
                }
            }
            return size;
        }

        /// <summary>
        /// Returns the smallest numeric subfolder name of path, or initialSmallest when no name is
        /// smaller. As a side effect, subfolders whose names are not integers are deleted with
        /// their contents. Folders 7, 12 and tmp with initialSmallest 12 delete tmp and return 7.
        /// </summary>
        private static int GetSmallest(string path, int initialSmallest)
        {
            int smaller = initialSmallest;
            string[] subdirs = Directory.GetDirectories(path);
            foreach (string subdir in subdirs)
            {
                string[] nameParts = subdir.Split("\\/".ToCharArray());
                string auxStr = nameParts[nameParts.Length - 1];
                int len = auxStr.Length;
                int auxInt = SafeStr2Int(auxStr);
                if (-1 == auxInt)
                { // delete folders with invalid names
                    Directory.Delete(subdir, true);
                }
                else if (auxInt < smaller)
                {
                    smaller = auxInt;
                }
            }
            return smaller;
        }

        /// <summary>
        /// Walks path\year\month\day, taking the smallest numeric folder at each level, starting
        /// from the current year, 12 and 31. When the chosen year or month folder is missing, the
        /// date stops there with month and day 1. Like GetSmallest, it deletes non-numeric folders
        /// on the way.
        /// </summary>
        public static DateTime GetOldestFile(string path)
        {

            int fileYear = 0;
            int fileMonth = 0;
            int fileDay = 0;
            string newPath = path;

            // With no year folders the current year comes back, and the check below then returns
            // month 1, day 1 of that year.
            fileYear = GetSmallest(path, DateTime.Now.Year);

            newPath = path + "\\" + fileYear.ToString();
            if (!Directory.Exists(newPath))
            { return new DateTime(fileYear, 1, 1); }

            fileMonth = GetSmallest(newPath, 12);

            newPath = newPath + "\\" + fileMonth.ToString();
            if (!Directory.Exists(newPath))
            { return new DateTime(fileYear, fileMonth, 1); }

            fileDay = GetSmallest(newPath, 31);

            return new DateTime(fileYear, fileMonth, fileDay);
        }

        /// <summary>
        /// For each subfolder of path: a number below 'number', or a name that is not an integer
        /// (read as -1), is deleted. A folder with an equal or larger number is deleted when no
        /// file exists anywhere below it. A folder equal to 'number' is also deleted when including
        /// is true.
        /// </summary>
        public static void DeleteOlderFiles(string path, int number, bool including)
        {
            string[] subdirs = Directory.GetDirectories(path);
            int tempCheck = 0;
            foreach (string subdir in subdirs)
            {
                string[] nameParts = subdir.Split("\\/".ToCharArray());
                tempCheck = SafeStr2Int(nameParts[nameParts.Length - 1]);
                if (tempCheck < number)
                {
                    Directory.Delete(subdir, true);
                    continue;
                }
                // Files anywhere below the folder are counted, so a folder holding no file at all
                // is deleted.
                string[] files = Directory.GetFiles(subdir, "*", SearchOption.AllDirectories);
                if (files.Length == 0)
                    Directory.Delete(subdir, true);
                else if (tempCheck == number && including == true)
                    Directory.Delete(subdir, true);
            }
        }

        /// <summary>
        /// Removes alarm folders older than oldestDay under BasePath\year\month\day: years before
        /// its year, months before its month within that year, and days up to and including its day
        /// within that month. With oldestDay in month 5, day 10, months 1 to 4 go, and in month 5
        /// days 1 to 10 go. Always returns true.
        /// </summary>
        public static bool DeleteOldestFiles(string BasePath, DateTime oldestDay)
        {
            string path = BasePath;
            if (!Directory.Exists(path))
                return true;

            try
            {
                // An error at one level is logged, and the walk still continues down to the next
                // level.
                DeleteOlderFiles(path, oldestDay.Year, false);
            }
            catch (Exception e)
            {
                // This call binds to the kernel32 import, so the text reaches the Windows debugger
                // output, not log4net.
                OutputDebugString("failed to delete directory " + e.Message);
            }

            path = path + "\\" + oldestDay.Year.ToString();
            if (!Directory.Exists(path))
                return true;

            try
            {
                DeleteOlderFiles(path, oldestDay.Month, false);
            }
            catch (Exception e)
            {
                OutputDebugString("failed to delete directory " + e.Message);
            }

            path = path + "\\" + oldestDay.Month.ToString();
            if (!Directory.Exists(path))
                return true;

            try
            {
                DeleteOlderFiles(path, oldestDay.Day, true);
            }
            catch (Exception e)
            {
                OutputDebugString("failed to delete directory " + e.Message);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Sends one message on ClientSock. START_SEND_PICTURE becomes an XML_MESSAGE carrying a
        /// JpegRequest for feed iData; any other iMsg goes out as a bare 32-byte header. The
        /// customer-number field carries REQUEST_CHANNEL, and errors from building or sending are
        /// swallowed.
        /// </summary>
        public static void SendClientMessage(int iMsg, byte iData, ref Socket ClientSock)
        {
            byte[] bBuffer;
            String strMsg = "";

            try
            {
                switch (iMsg)
                {
                    case START_SEND_PICTURE:
                        // The request XML is built as a bare string with no XML header.
                        strMsg = @"<JpegRequest>" + "\n" + "<FeedNu>" + "\n" +
                                 iData.ToString() + "\n" +
                                 @"</FeedNu>" + "\n" +
                                 @" </JpegRequest>";

                        iMsg = MU.XML_MESSAGE; ;
                        break;
                }

                // iData is both the feed number in the XML and the header's start byte.
                bBuffer = MU.PrepareStringMessage(iMsg, iData, REQUEST_CHANNEL, strMsg);
                ClientSock.Send(bBuffer);
            }
            catch { }
        }

        /// <summary>
        /// True when ScannerIpAddress equals, as text, one of this host's addresses. Only an exact
        /// string match counts.
        /// </summary>
        public static bool IsSameCustomerNumberIp(String ScannerIpAddress)
        {
            int i;
            int iArraySize;
            // The address list is read once and kept for the process, so addresses added later are
            // not seen.
            if (MyIpAddress == null)
            {
                // Get host local IP addresses
                String strName = System.Net.Dns.GetHostName();
                IPHostEntry MyIpList = System.Net.Dns.GetHostEntry(strName);
                int _MyIpArraySize = MyIpList.AddressList.Length;
                if (_MyIpArraySize == 0)
                {
                    // With no addresses, the loopback address stands in, so the list is never
                    // empty.
                    MyIpAddress = new String[1];
                    MyIpAddress[0] = "127.0.0.1";
                }
                else
                {
                    MyIpAddress = new String[_MyIpArraySize];
                    for (int j = 0; j < _MyIpArraySize; j++)
                        MyIpAddress[j] = MyIpList.AddressList[j].ToString();
                }
            }
            iArraySize = MyIpAddress.Length;
            for (i = 0; i < iArraySize; i++)
                if (ScannerIpAddress == MyIpAddress[i])
                    return true;

            return false;
        }

        /// <summary>
        /// True when no manager address is configured, when it resolves to the loopback address, or
        /// when it is one of this host's addresses; false otherwise or on any exception. The
        /// REG_PATH_MATE_OLD key is tried before REG_PATH_MATE, and finding neither key means
        /// single machine.
        /// </summary>
        public static bool IsSingleMachine()
        {
            String strManagerIP;
            try
            {
                RegistryKey MateKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE_OLD, true);
                if (MateKey == null)
                {
                    MateKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE, true);
                    if (MateKey == null)
                    {
                        return true;
                    }
                }
                Object oRegData = MateKey.GetValue(MU.REG_MANAGER_IP);

                if (oRegData == null)
                {
                    return true;
                }

                strManagerIP = oRegData.ToString().Trim();

                // A host name is first resolved to an IPv4 address. A name that fails to resolve
                // becomes the loopback address, which then counts as single machine.
                if (!ValidateIPAddress(strManagerIP))
                    strManagerIP = GetIpByHostName(strManagerIP);

                if (strManagerIP == "127.0.0.1")
                    return true;
                // see if manager's IP address is one of local feeds IP addresses:
                // to avoid DSP connection problem
                if (IsSameCustomerNumberIp(strManagerIP))
                    return true;

                return false;
            }
            catch (Exception e)
            {
                OutputDebugString(e.Message);
                return false;
            }
        }

        // get's windows hostname and returns it as ip (if it's not an ip)
        public static string GetIpByHostName(string hostName)
        {
            // Blank names and failed lookups give the loopback address. Otherwise the result is
            // the first resolved address that passes ValidateIPAddress, so IPv6 entries are
            // skipped.
            if (hostName.Trim() == String.Empty)
                return "127.0.0.1";
            try
            {
                IPHostEntry ipHostEntry = Dns.GetHostEntry(hostName.Trim());

                foreach (IPAddress ipAddress in ipHostEntry.AddressList)
                {
                    if (ValidateIPAddress(ipAddress.ToString()))
                        return ipAddress.ToString();
                }
                return "127.0.0.1";
            }
            catch (Exception)
            {
                return "127.0.0.1";
            }
        }

        /// <summary>
        /// Four dot-separated numbers 0 to 255 without leading zeros: 0 and 255 pass, while 01 and
        /// 256 fail.
        /// </summary>
        public static bool ValidateIPAddress(String ipAddress)
        {
            const String pattern = @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$";
            Regex check = new Regex(pattern);


            // Surrounding spaces are trimmed before matching.
            return ((ipAddress != "") && check.IsMatch(ipAddress.Trim())) ? true : false;
        }

        /// <summary>
        /// Format d/M/yyyy-H:m:s with no zero padding; String2DateTime reads this form back.
        /// </summary>
        public static String DateTime2String(DateTime dt)
        {
            string szRet = string.Format("{0}/{1}/{2}-{3}:{4}:{5}", dt.Day, dt.Month, dt.Year, dt.Hour, dt.Minute, dt.Second);
            return szRet;
        }

        /// <summary>
        /// Compares the two addresses octet by octet after masking each with localSubnet; any null
        /// or empty input counts as the same subnet. With mask octet 255, octets 1 and 2 differ;
        /// with mask octet 0, any octets match. An input with fewer than four parts throws.
        /// </summary>
        public static bool IsSameSubnet(string ip1, string ip2, string localSubnet)
        {
            if (string.IsNullOrEmpty(ip1) || string.IsNullOrEmpty(ip2) || string.IsNullOrEmpty(localSubnet))
            {
                return true;
            }

            string delim = ".";

            char[] del = delim.ToCharArray();
            string[] ipPart1 = ip1.Split(del);
            string[] ipPart2 = ip2.Split(del);
            string[] subnet = localSubnet.Split(del);


            for (int i = 0; i < 4; i++)
            {
                int i1 = Convert.ToInt32(ipPart1[i]);
                int i2 = Convert.ToInt32(ipPart2[i]);
                int iSub = Convert.ToInt32(subnet[i]);

                if ((i1 & iSub) != (i2 & iSub))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Pings strIp with a 50 ms timeout and counts it as WAN when the round trip takes 10 ms or
        /// more. The lock on typeof(Ping) lets only one such ping run at a time within the process.
        /// </summary>
        public static bool IsWan(String strIp)
        {
            Ping obj = new Ping();
            lock (typeof(Ping))
            {
                PingReply Reply = obj.Send(strIp, 50);
                if (Reply.RoundtripTime >= 10)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// CreateSubKey opens MainPath under the current user, or creates it, so reading can create
        /// the key. The result is null when the value is not there.
        /// </summary>
        public static Object GetKeyFromRegistry(String RegSubKey, String MainPath)
        {
            RegistryKey MateKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(MainPath, RegistryKeyPermissionCheck.ReadWriteSubTree);
            if (MateKey == null)
            {
                return null;
            }
            return MateKey.GetValue(RegSubKey);
        }

        /// <summary>
        /// Returns REG_PATH_MATE_OLD when that key exists for the current user, else REG_PATH_MATE,
        /// without checking that the latter key exists.
        /// </summary>
        public static string GetMainPathKey()
        {
            RegistryKey oldRegistryKey;
            //try to open a key in the old path
            oldRegistryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE_OLD, RegistryKeyPermissionCheck.ReadWriteSubTree);

            //if the key is not in the old path then it was created in the new path
            string mainPath = null;
            if (null == oldRegistryKey)
            {
                mainPath = MU.REG_PATH_MATE;
            }
            else
            {
                mainPath = MU.REG_PATH_MATE_OLD;
            }
            return mainPath;
        }

        /// <summary>
        /// Tries REG_PATH_MATE_OLD, then REG_PATH_MATE. The REG_PATH_MATE key is created only when
        /// opening for writing, so a read can get null.
        /// </summary>
        private static RegistryKey OpenKey(bool openForWrite)
        {
            RegistryKey registryKey;
            registryKey = Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE_OLD, openForWrite);
            if (null == registryKey)
            {
                registryKey = Registry.CurrentUser.OpenSubKey(MU.REG_PATH_MATE, openForWrite);
                if (null == registryKey && openForWrite)
                {
                    registryKey = Registry.CurrentUser.CreateSubKey(MU.REG_PATH_MATE);
                }
            }
            return registryKey;
        }

        /// <summary>
        /// True with the value when it is found. False when the key or value is missing or reading
        /// throws, and then registeryValue is null.
        /// </summary>
        public static bool GetValueFromMateRegistery(string registeryKey, out object registeryValue)
        {
            registeryValue = null;

            try
            {
                // using disposes the key afterwards and skips disposal when OpenKey returned null.
                using (RegistryKey regKey = OpenKey(false))
                {
                    if (null != regKey)
                    {
                        registeryValue = regKey.GetValue(registeryKey);
                    }
                    if (null == registeryValue)
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("Exception while opening a registery key", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only when an exception is thrown.
        /// </summary>
        public static bool SetValueInMateRegistery(string registeryKey, object newValue)
        {
            try
            {
                using (RegistryKey regKey = OpenKey(true))
                {
                    if (null != regKey)
                    {
                        regKey.SetValue(registeryKey, newValue);
                    }
                }
            }
            catch (Exception ex)
            {
                MU.OutputDebugString("Exception while opening a registery key", ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 0 means the port has not been read yet; once set, the value is reused for the life of
        /// the process.
        /// </summary>
        private static int s_ManagerBasePort = 0;
        public static int GetManagerBasePort()
        {
            if (s_ManagerBasePort != 0)
            {
                return s_ManagerBasePort; // calculated previously.
            }
            object port = null;
            bool result = false;
            // A missing value, or one that is not an integer, falls back to 4806.
            if (GetValueFromMateRegistery(REG_MANAGER_PORT, out port) && null != port)
            {
                if (Int32.TryParse(port.ToString(), out s_ManagerBasePort))
                {
                    result = true;
                }
            }
            if (!result)
            {
                s_ManagerBasePort = 4806;  // for now
            }
            return s_ManagerBasePort;
        }

        /// <summary>
        /// Base port plus the enum value: with the default 4806, RulesMgr (3) gives 4809.
        /// </summary>
        public static int GetDeviceTypePort(MU.enDeviceType deviceType)
        {
            return (int)deviceType + GetManagerBasePort();
        }

        /// <summary>
        /// Digits only, at least one; the EmptyOrNumberOnly variant also accepts an empty string.
        /// </summary>
        public static Regex s_NumberOnlyPattern = new Regex("^[0-9]+$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        public static Regex s_EmptyOrNumberOnlyPattern = new Regex("^[0-9]*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);
        /// <summary>
        /// Matches any run of the listed characters, among them backslash, slash, colon, double
        /// quote, angle brackets, star, bar and question mark.
        /// </summary>
        public static Regex s_SpecialCharacters = new Regex(@"[\\\|\?|\/|\:|\""|\<|\>|\*|\||\%|\$|\@|\!|\^|\;]+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Compiled);

        /// <summary>
        /// A match anywhere in data counts; for the two anchored patterns above, that means the
        /// whole string.
        /// </summary>
        public static bool DoesDataHavePattern(string data, Regex pattern)
        {
            if (pattern.IsMatch(data))
            {
                return true;
            }
            return false;
        }

        ///////////////////////////////////////////////////////
        // Name: FromUnicodeToAscii
        // Description: Decodes unicode data as hex numerals to ASCII
        ///////////////////////////////////////////////////////
        public static string FromUnicodeToAscii(string strUnicode, out string errorMessage)
        {
            // Writes each UTF-16 little-endian byte as two hex digits, so A gives 4100. Null or
            // empty input gives empty text, and on an exception the input comes back unchanged
            // with errorMessage set.
            errorMessage = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(strUnicode))
                {
                    return string.Empty;
                }

                // UnicodeEncoding() is little-endian and GetBytes adds no byte order mark, so each
                // UTF-16 unit gives exactly two bytes.
                UnicodeEncoding uniEncoding = new UnicodeEncoding();
                int byteCount = uniEncoding.GetByteCount(strUnicode);
                byte[] bytes = new byte[byteCount];
                bytes = uniEncoding.GetBytes(strUnicode);
                StringBuilder unicodeStr = new StringBuilder();

                for (int i = 0; i < byteCount; i++)
                {
                    byte code = bytes[i];
                    unicodeStr.Append(code.ToString("X2"));
                }

                return unicodeStr.ToString();
            }
            catch (Exception e)
            {
                OutputDebugString(e.Message);
                errorMessage = e.Message;
                return strUnicode;
            }
        }

        ///////////////////////////////////////////////////////
        // Name: FromAsciiToUnicode
        // Description: Encodes hex numerals as Ascii string
        ///////////////////////////////////////////////////////
        public static string FromAsciiToUnicode(string strAscii, out string errorMessage)
        {
            // Reverse of FromUnicodeToAscii: every four hex digits make one UTF-16 little-endian
            // unit, so 4100 gives A.
            errorMessage = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(strAscii))
                {
                    return string.Empty;
                }
                StringBuilder asciiSb = new StringBuilder();
                UnicodeEncoding uniEncoding = new UnicodeEncoding();

                byte[] sourceBytes = new byte[2];
                // A length that is not a multiple of four makes Substring throw on the last group.
                // The catch then returns the input unchanged with errorMessage set.
                for (int i = 0; i < strAscii.Length; i += 4)
                {
                    for (int j = 0; j < 2; j++)
                        sourceBytes[j] = Convert.ToByte(strAscii.Substring(i + j * 2, 2), 16);
                    asciiSb.Append(uniEncoding.GetString(sourceBytes));
                }

                return asciiSb.ToString();
            }
            catch (Exception e)
            {
                OutputDebugString(e.Message);
                errorMessage = e.Message;
                return strAscii;
            }
        }

        /// <summary>
        /// Builds a JSON object with the keys FIS, BN, CN, FN and Ver by concatenation. The values
        /// are inserted as they are, without JSON escaping.
        /// </summary>
        public static string MetadataToJson(string FeedInitString, string BrandName, string customeNum, string feedNum, string version)
        {

            string jsonMessage = @"{""FIS"":""" + FeedInitString +
                @""",""BN"":""" + BrandName +
                @""",""CN"":""" + customeNum +
                @""",""FN"":""" + feedNum +
                @""",""Ver"":""" + version + @"""}";

            return jsonMessage;
        }

        /// <summary>
        /// Compares 2 arrays for element equality
        /// </summary>
        public static bool IsArrayEquals(Array ar1, Array ar2)
        {
            // The same reference, including both null, is equal; one null or a different length is
            // not. Otherwise elements are compared in order with Equals, so a boxed int 1 equals
            // another int 1 but not a long 1.
            if (ReferenceEquals(ar1, ar2))
            {
                return true;
            }
            else if ((ar1 == null) || ar2 == null)
            {
                return false;
            }
            else if (ar1.Length != ar2.Length)
            {
                return false;
            }

            for (int i = 0; i < ar1.Length; i++)
            {
                if (!(ar1.GetValue(i).Equals(ar2.GetValue(i))))
                {
                    return false;
                }
            }
            return true;
        }

        #region XML Normalizers

        /// <summary>
        /// Inner text of the first element with that tag anywhere in the document, or empty when
        /// there is none.
        /// </summary>
        public static string NormalizeGetInnerTextFirstNodeByTagName(XmlDocument xmlDoc, string tagName)
        {
            XmlNodeList xmlNodeList = xmlDoc.GetElementsByTagName(tagName);
            if (xmlNodeList == null || xmlNodeList.Count == 0)
            {
                return string.Empty;
            }
            return xmlNodeList.Item(0).InnerText;
        }

        /// <summary>
        /// Turns null into empty text; any other string comes back unchanged.
        /// </summary>
        public static string NormalizeString(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            return s;
        }

        public static string NormalizeXmlNodeInnerText(XmlNode xmlNode)
        {
            if (null == xmlNode)
            {
                return string.Empty;
            }
            return NormalizeString(xmlNode.InnerText);
        }

        /// <summary>
        /// valueIfNull is returned when the node is null or the XPath matches nothing. innerText
        /// chooses between the text content and the element's whole markup.
        /// </summary>
        public static string GetInnerTextUsingXPath(XmlNode xmlNode, String xPath, String valueIfNull, Boolean innerText)
        {
            if (xmlNode == null)
            {
                return valueIfNull;
            }
            XmlNode tmpNode = xmlNode.SelectSingleNode(xPath);
            if (tmpNode == null)
            {
                return valueIfNull;
            }
            if (innerText)
            {
                return tmpNode.InnerText;
            }
            else
            {
                return tmpNode.OuterXml;
            }
        }
        #endregion Xml Normalizers

        #region Instantiation of Assembly
        /// <summary>
        /// LoadFile loads that exact file, resolved against the current directory when the path is
        /// relative. Returns null for an empty path or any failure.
        /// </summary>
        public static Assembly LoadAssembly(String assemblyFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(assemblyFilePath))
                {
                    return null;
                }
                return Assembly.LoadFile(System.IO.Path.GetFullPath(assemblyFilePath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The type name is matched with case. Arguments are matched to a constructor under
        /// bindingFlags. Returns null for a null assembly, for any exception, and when the type is
        /// not found, since CreateInstance returns null in that case.
        /// </summary>
        public static object InstantiateType(Assembly assembly,
                                             String fullyQualifiedType,
                                             BindingFlags bindingFlags,
                                             Object[] argstopass)
        {
            if (assembly == null)
            {
                return null;
            }

            try
            {
                return assembly.CreateInstance(fullyQualifiedType, false, bindingFlags, null, argstopass, null, null);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Finds a public method by name only, so an overloaded name makes GetMethod throw. A
        /// missing method gives null, as does a method that returns void or null.
        /// </summary>
        public static object InvokeInstanceMethod(object obj,
                                                  String methodName,
                                                  object[] paramsToPass)
        {
            MethodInfo methodInfo = obj.GetType().GetMethod(methodName);

            if (methodInfo == null)
            {
                return null;
            }

            return methodInfo.Invoke(obj, paramsToPass);
        }
        #endregion Instantiation of Assembly

        /// <summary>
        /// Writes the type, then each field's name, type and value. Arrays are expanded element by
        /// element, class-typed fields are described recursively, and value types use ToString. A
        /// FieldAccessException is logged and that field is left without a value.
        /// </summary>
        public static String ToStringUsingReflection(Object obj)
        {
            if (obj == null)
            {
                return " null";
            }
            StringBuilder stb = new StringBuilder();

            stb.AppendLine();
            Type objType = obj.GetType();
            stb.Append("Type: ");
            stb.AppendLine(objType.ToString());


            FieldInfo[] infos = objType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

            foreach (FieldInfo fieldInfo in infos)
            {
                stb.Append(" Field Name = ");
                stb.Append(fieldInfo.Name);
                stb.Append(" Field Type = ");
                stb.Append(fieldInfo.FieldType);
                stb.Append(" Field Value = ");
                try
                {
                    if (fieldInfo.FieldType.IsArray)
                    {
                        Array val = fieldInfo.GetValue(obj) as System.Array;
                        if (val == null)
                        {
                            stb.Append(" null");
                            continue;
                        }
                        foreach (object o in val)
                        {
                            stb.Append("\t");
                            stb.AppendLine(ToStringUsingReflection(o));
                        }
                    }
                    else if (fieldInfo.FieldType.IsClass)
                    {
                        stb.AppendLine(ToStringUsingReflection(fieldInfo.GetValue(obj)));
                    }
                    else
                    {
                        if (fieldInfo.GetValue(obj) == null)
                        {
                            stb.Append(" null");
                            continue;
                        }
                        stb.AppendLine(fieldInfo.GetValue(obj).ToString());
                    }
                }
                catch (FieldAccessException exc)
                {
                    MU.OutputDebugString("ToStringUsingReflection", exc);
                }
            }

            return stb.ToString();
        }

        /// <summary>
        /// Splits on '/', '-' and ':' and reads day, month, year, hour, minute and second, the
        /// order DateTime2String writes. Fewer than six parts or a part that is not a number
        /// throws.
        /// </summary>
        public static DateTime String2DateTime(string str)
        {
            string delim = "/-:";

            char[] del = delim.ToCharArray();
            string[] parts = str.Split(del);

            DateTime dateTime = new DateTime(Convert.ToInt32(parts[2]),
                Convert.ToInt32(parts[1]),
                Convert.ToInt32(parts[0]),
                Convert.ToInt32(parts[3]),
                Convert.ToInt32(parts[4]),
                Convert.ToInt32(parts[5]));
            return dateTime;
        }

        /// <summary>
        /// Pins a new array of the struct's marshalled size and copies Msg into it; returns null on
        /// failure.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe static byte[] StructureToBuffer(Object Msg, Type StructType)
        {
            try
            {
                int objsize = Marshal.SizeOf(StructType);
                byte[] MsgBytes = new byte[objsize];
                fixed (byte* pp = &MsgBytes[0])
                {
                    IntPtr pMsg = new IntPtr(pp);
                    Marshal.StructureToPtr(Msg, pMsg, false);
                    return MsgBytes;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the struct into buffer starting at StartPos and returns the position just after
        /// it, or -1 on failure. Only a pointer is passed to Marshal, so the caller must leave
        /// Marshal.SizeOf bytes free from StartPos on.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe static int StructureToBuffer(Object Msg, Type StructType, ref byte[] buffer, int StartPos)
        {
            try
            {
                int objsize = Marshal.SizeOf(StructType);

                fixed (byte* pp = &buffer[StartPos])
                {
                    IntPtr pMsg = new IntPtr(pp);
                    Marshal.StructureToPtr(Msg, pMsg, false);
                    return StartPos + objsize;
                }
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Little-endian: bytes 0x34 then 0x12 give 0x1234.
        /// </summary>
        [CLSCompliant(false)]
        public static ushort Buffer2Word(byte[] buff, int pos)
        {
            ushort LowByte = buff[pos];
            LowByte &= 0xff;
            ushort HighByte = buff[pos + 1];
            HighByte &= 0xff;
            return (ushort)((HighByte << 8) | LowByte);
        }

        [CLSCompliant(false)]
        public static int Buffer2DWord(byte[] buff, int pos)
        {
            // The short casts sign-extend and & 0xffff undoes that, so each half stays within 0 to
            // 65535 before joining. Bytes FF FF 00 00 give 65535. A high word of 0x8000 or more
            // makes the int result negative.
            int LowWord = (short)Buffer2Word(buff, pos);
            LowWord &= 0xffff;
            int HighWord = (short)Buffer2Word(buff, pos + 2); ;
            HighWord &= 0xffff;
            return ((HighWord << 16) | LowWord);
        }

        [CLSCompliant(false)]
        public static long Buffer2QWord(byte[] buff, int pos)
        {
            // & 0xffffffff on a long clears the sign extension of a negative int, so each half is
            // unsigned before the halves are combined.
            long LowDWord = Buffer2DWord(buff, pos); ;
            LowDWord &= 0xffffffff;
            long HighDWord = Buffer2DWord(buff, pos + 4);
            HighDWord &= 0xffffffff;
            return (HighDWord << 32) + LowDWord;
        }

        /// <summary>
        /// Builds the 64 bits from eight bytes, low byte first, and reinterprets them as an IEEE
        /// double.
        /// </summary>
        public static double Buffer2double(byte[] buff, int pos)
        {
            long val = 0;
            for (int i = 0; i < 8; i++)
            {
                val += (long)((buff[pos + i]) & 0xff) << i * 8;
            }
            return BitConverter.Int64BitsToDouble(val);
        }

        /// <summary>
        /// Cuts at the first NUL: ab, NUL, c gives ab. A string without a NUL comes back whole.
        /// </summary>
        public static string FixString(string ErrorStringFormat)
        {
            int StrEnd = ErrorStringFormat.IndexOf('\0', 0, ErrorStringFormat.Length);
            if (StrEnd == -1)
                return ErrorStringFormat;

            return ErrorStringFormat.Substring(0, StrEnd);
        }

        /// <summary>
        /// Decodes the whole array as ASCII, then cuts at the first NUL, as for a fixed-size C
        /// string field.
        /// </summary>
        public static string FixString(byte[] ZeroTermString)
        {
            string szTemp = System.Text.Encoding.ASCII.GetString(ZeroTermString, 0, ZeroTermString.Length);
            int StrEnd = szTemp.IndexOf('\0', 0, szTemp.Length);
            if (StrEnd == -1)
                return szTemp;

            return szTemp.Substring(0, StrEnd);

        }


        /// <summary>
        /// Reads a struct from the start of buffer. Returns null on failure, including for an empty
        /// array, whose element 0 cannot be pinned.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe static Object BufferToStructure(byte[] buffer, Type StructType)
        {
            try
            {
                fixed (byte* pp = &buffer[0])
                {
                    IntPtr pMsg = new IntPtr(pp);
                    Object t = Marshal.PtrToStructure(pMsg, StructType);
                    return t;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a struct starting at StartPos; the buffer must hold Marshal.SizeOf bytes from
        /// there.
        /// </summary>
        [CLSCompliant(false)]
        public unsafe static Object BufferToStructure(byte[] buffer, int StartPos, Type StructType)
        {
            try
            {
                fixed (byte* pp = &buffer[StartPos])
                {
                    IntPtr pMsg = new IntPtr(pp);
                    return Marshal.PtrToStructure(pMsg, StructType);
                }
            }
            catch
            {
                return null;
            }
        }

        #region Get Networks, Hostnames and Macs

        /// <summary>
        /// Reverse lookup through DNS; a failed lookup throws to the caller.
        /// </summary>
        public static string GetHostName(string ip)
        {
            IPHostEntry e = Dns.GetHostEntry(ip);
            return e.HostName;
        }

        public static string GetHostIP(string name)
        {
            IPHostEntry e = Dns.GetHostEntry(name);
            // Index 1 is used, as Comm does for the host's own address, or the only one there is.
            // Address order comes from DNS.
            return e.AddressList[Math.Min(1, e.AddressList.Length - 1)].ToString();
        }

        /// <summary>
        /// This host's addresses with IPv6 removed, sorted as text, so an address starting with 10
        /// sorts before one starting with 9.
        /// </summary>
        public static ICollection<string> GetMyIPV4s()
        {
            IPAddress[] ipaddresses = Dns.GetHostAddresses(string.Empty);
            Array.Sort(ipaddresses, new IPAddressComparer());
            List<string> lst = new List<string>();
            foreach (IPAddress ipaddress in ipaddresses)
            {
                if (!ipaddress.AddressFamily.Equals(AddressFamily.InterNetworkV6))
                {
                    lst.Add(ipaddress.ToString());
                }
            }
            return lst;
        }

        /// <summary>
        /// Returns default(T) for null. For an empty collection, the result is whatever the
        /// enumerator gives for Current after a failed MoveNext.
        /// </summary>
        [CLSCompliant(false)]
        public static T GetFirstInCollection<T>(ICollection<T> collection)
        {
            if (null == collection)
            {
                return default(T);
            }
            IEnumerator<T> iter = collection.GetEnumerator();
            iter.MoveNext();
            return iter.Current;
        }

        /// <summary>
        /// Returns a MAC address as text, or a fixed text of zeros when no suitable adapter is
        /// found.
        /// </summary>
        public static string GetMacAddress()
        {
            // WMI is not there under Mono: the first adapter that is up, other than loopback, gives it.
            if (Type.GetType("Mono.Runtime") != null)
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return BitConverter.ToString(nic.GetPhysicalAddress().GetAddressBytes()).Replace('-', ':');
                return "00-00-00-00-00";
            }
            // Outside Mono, WMI lists the adapter configurations, and the first one with IP
            // enabled gives the address.
            ManagementClass mgmtClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
            ManagementObjectCollection moc = mgmtClass.GetInstances();

            foreach (ManagementObject adapter in moc)
            {
                // Adapters without IP enabled are skipped.
                if (!(Boolean)adapter["ipEnabled"])
                    continue;

                return (String)adapter["MacAddress"];
            }

            return "00-00-00-00-00";
        }

        /// <summary>
        /// Orders addresses by their text, with nulls first.
        /// </summary>
        public class IPAddressComparer : IComparer<IPAddress>
        {
            #region IComparer<IPAddress> Members

            public int Compare(IPAddress x, IPAddress y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }
                else if (x == null)
                {
                    return -1;
                }
                else if (y == null)
                {
                    return 1;
                }
                // string.CompareTo compares by the current culture.
                return (x.ToString().CompareTo(y.ToString()));
            }

            #endregion
        }

        #endregion Get Networks, Hostnames and Macs

        #region Error names

        // mate Errors
        public const int API_ERR_SUCCESS = 0;
        public const int API_ERR_PARTIAL_SUCCESS = 1;
        public const int API_ERR_ALLREADY_RUNNING = 2;
        public const int API_ERR_NOT_RUNNING = 3;
        public const int API_ERR_ALLREADY_DEFINED = 4;
        public const int API_ERR_NOT_DEFINED = 5;
        public const int API_ERR_OUT_OF_RANGE = 6;
        public const int API_ERR_NO_SUCH_FEED = 7;
        public const int API_ERR_NOT_SUPPORTED = 8;
        public const int API_ERR_DSP_RESOURCE_PROBLEM = 9;
        public const int API_ERR_TIMEOUT = 10;
        public const int API_ERR_IMAGE_SIZE_PROBLEM = 11;
        public const int API_ERR_MSF_COMPRESSION_PROBLEM = 12;
        public const int API_ERR_MAX_NUMBER_OF_MSF_EXCEEDED = 13;
        public const int API_ERR_FLASH_OPPERATION_FAILED = 14;
        public const int API_ERR_CONNECTION_FAILED = 15;
        public const int API_ERR_SEND_FAILED = 16;
        public const int API_ERR_INTERNAL_TYPE_CONVERSION_FAILED = 17;
        public const int API_ERR_OPPERATION_FAILED = 18;
        public const int API_ERR_FILE_OPPERATION_FAILED = 19;
        public const int API_ERR_LIST_EMPTY = 20;
        public const int API_ERR_DISCONNECTED = 21;
        public const int API_ERR_REGISTRATION_FAILED = 22;
        public const int API_ERR_NO_SUCH_BRIDGE = 23;
        public const int API_ERR_ALRADY_BRIDGED = 24;
        public const int API_ERR_MISSING_REG_MSF_PATH = 25;
        public const int API_ERR_MISSING_DEFAULT_MSF = 26;
        public const int API_ERR_WRONG_XML_FORMAT = 27;
        public const int API_ERR_WRONG_MSF_FORMAT = 28;
        public const int API_ERR_FILE_NOT_FOUND = 29;
        public const int API_ERR_SCANNER_NOT_ACTIVE = 30;
        public const int API_ERR_RECEIVER_MVSIP_NOT_ACTIVE = 31;
        public const int API_ERR_SENDER_MVSIP_NOT_ACTIVE = 32;
        public const int API_ERR_NO_SCANNERS_CONNECTED = 33;
        public const int API_ERR_NO_EVENTS_FOUND = 34;
        public const int API_ERR_MVS_NOT_ACTIVE = 35;
        public const int API_ERR_NO_JPB_FOUND = 36;
        public const int API_ERR_WAITING = 37;
        public const int API_ERR_PERMISSION_DENIED = 38;
        public const int API_ERR_UNDEFINED = 39;
        public const int API_ERR_FEED_INDEX_TOO_BIG = 41;
        public const int API_ERR_NUMBER_OF_LIVE_VIDEO_DESTINATION_EXCEEDED = 42;
        public const int API_ERR_FEED_NOT_ACTIVE = 43;
        public const int API_ERR_AUDIO_DISABLED = 44;
        public const int API_ERR_AUDIO_SESSION_ALLREADY_OPEN = 45;
        public const int API_ERR_SESSION_ALLREADY_OPEN_FOR_DIFFERENT_DEVICE = 46;
        public const int API_ERR_WAN_IP_NOT_SET = 47;
        public const int API_ERR_MSF_NOT_ACTIVE = 48;
        public const int API_ERR_LAST_ERROR = 49;

        // alarm smooth
        public const int API_ERR_START_FACE_SPOT_FAIL = 50;
        public const int API_ERR_STOP_FACE_SPOT_FAIL = 51;

        public class ConncetionRejectReason
        {
            public const int MaxNumberOfConnectionExceeded = 1;
            public const int DuplicatedCustomerNumber = 2;
            public const int RulesManagerAlreadyConnected = 3;
        }

        /// <summary>
        /// Filled by initErrStr on the first StrError call and indexed by API_ERR_ code.
        /// </summary>
        private static string[] errStr = null;

        public static void initErrStr() 
        {  
            // Sized by API_ERR_START_FACE_SPOT_FAIL (50), so codes 0 to 49 fit. Codes 40 and 49
            // get no text and stay null, and codes 50 and above fall outside the array.
            errStr = new string[API_ERR_START_FACE_SPOT_FAIL];
            errStr[API_ERR_SUCCESS] =  "success"; 
            errStr[API_ERR_PARTIAL_SUCCESS] =  "error - partial success";  
            errStr[API_ERR_ALLREADY_RUNNING] =  "error - system allready running"; 
            errStr[API_ERR_NOT_RUNNING] =  "error - system not started yet"; 
            errStr[API_ERR_ALLREADY_DEFINED] =  "error - allready defined"; 
            errStr[API_ERR_NOT_DEFINED] = "error - not defined"; 
            errStr[API_ERR_TIMEOUT] = "error - timeout"; 
            errStr[API_ERR_NO_SUCH_FEED] = "error - Wrong feed number"; 
            errStr[API_ERR_NOT_SUPPORTED] = "error - requested feature not supported"; 
            errStr[API_ERR_DSP_RESOURCE_PROBLEM] = "error - DSP resource problem"; 
            errStr[API_ERR_OUT_OF_RANGE] = "error - Out of range"; 	
            errStr[API_ERR_IMAGE_SIZE_PROBLEM] =  "error - Image size problem";  	
            errStr[API_ERR_MSF_COMPRESSION_PROBLEM] =  "error - MSF compression problem";  	
            errStr[API_ERR_MAX_NUMBER_OF_MSF_EXCEEDED] =  "error - Maximal number of MSFs exceeded";	
            errStr[API_ERR_FLASH_OPPERATION_FAILED] =  "error - Flash opperation faild in DSP";  	
            errStr[API_ERR_CONNECTION_FAILED] =  "error - connection failed";  	
            errStr[API_ERR_SEND_FAILED] =  "error - network send failed";  	
            errStr[API_ERR_INTERNAL_TYPE_CONVERSION_FAILED] =  "error - internal error"; 
            errStr[API_ERR_OPPERATION_FAILED] =  "error - opperation failed";  	
            errStr[API_ERR_FILE_OPPERATION_FAILED] =  "error - file opperation failed";  	
            errStr[API_ERR_LIST_EMPTY] =  "error - list empty"; 
            errStr[API_ERR_DISCONNECTED] =  "error - disconnected"; 
            errStr[API_ERR_REGISTRATION_FAILED] =  "error - registration failed";  	
            errStr[API_ERR_NO_SUCH_BRIDGE] =  "error - no such bridge";  	
            errStr[API_ERR_ALRADY_BRIDGED] =  "error - allready bridged";  	
            errStr[API_ERR_MISSING_REG_MSF_PATH] =  "error - missing registry parameter MSF path";  
            errStr[API_ERR_MISSING_DEFAULT_MSF] =  "error - missing defaoult MSF"; 
            errStr[API_ERR_WRONG_XML_FORMAT] =  "error - wrong XML format";  	
            errStr[API_ERR_WRONG_MSF_FORMAT] =  "error - wrong MSF format";  	
            errStr[API_ERR_FILE_NOT_FOUND] =  "error - requested file not found";  	
            errStr[API_ERR_SCANNER_NOT_ACTIVE] =  "error - scanner not active";  	
            errStr[API_ERR_RECEIVER_MVSIP_NOT_ACTIVE] =  "error - MVSIP not active";  
            errStr[API_ERR_SENDER_MVSIP_NOT_ACTIVE] =  "error - MVSIP not active";  	
            errStr[API_ERR_NO_SCANNERS_CONNECTED] =  "error - no active scanners";  		
            errStr[API_ERR_NO_EVENTS_FOUND] =  "error - no events found in the database";  		
            errStr[API_ERR_MVS_NOT_ACTIVE] =  "error - MVSIP not active";  
            errStr[API_ERR_NO_JPB_FOUND] =  "error - no JPB found";  		
            errStr[API_ERR_WAITING] =  "error - waiting";  	
            errStr[API_ERR_PERMISSION_DENIED] =  "error - permission denied"; 
            errStr[API_ERR_UNDEFINED] =  "error - undefined input"; 
            errStr[API_ERR_FEED_INDEX_TOO_BIG] =  "error - feed index too big";
            errStr[API_ERR_NUMBER_OF_LIVE_VIDEO_DESTINATION_EXCEEDED] = "error - number of video destinations exceeded ";			
            errStr[API_ERR_FEED_NOT_ACTIVE] = "error - feed not active";
            errStr[API_ERR_AUDIO_DISABLED] = "error - Audio is not anabled on this machine";
            errStr[API_ERR_SESSION_ALLREADY_OPEN_FOR_DIFFERENT_DEVICE] = "error - Audio session is allready open";
            errStr[API_ERR_AUDIO_SESSION_ALLREADY_OPEN] = "error - Viewer has an open audio sesion ";
            errStr[API_ERR_MSF_NOT_ACTIVE] = "error - MSF not active";
            errStr[API_ERR_WAN_IP_NOT_SET] = "error - WAN IP not set";
        }

        /// <summary>
        /// Builds the table on first use. A code without an entry returns null, and a code outside
        /// 0 to 49 throws IndexOutOfRangeException.
        /// </summary>
        public static string StrError (int errorCode) 
        {
            if (errStr == null)
                initErrStr();					   
            return errStr[errorCode];
        }

        /// <summary>
        /// Fixed messages for 0, 10 and 16, the numbers of API_ERR_SUCCESS, API_ERR_TIMEOUT and
        /// API_ERR_SEND_FAILED; every other number gets one shared message.
        /// </summary>
        public static string GetErrorNameByNumber(int number)
        {
            switch (number)
            {
                case 0:
                    return	"操作成功!";
                case 10:
                    return	"操作超时!";
                case 16:
                    return	"指令失败!";
                default:
                    return	"其他错误!";	
            };

        }

        #endregion Error names

        #region HexString2String

        public enum EncodingType
        {
            ASCII = 0,
            UNICODE = 1
        }

        /// <summary>
        /// 将16进制字符行转化为ASCII字符行
        /// </summary>
        public static string FromHexStr(string hexStr, EncodingType et)
        {
           // Two hex digits make one byte, so 4142 gives bytes 0x41 and 0x42. ASCII reads these as
           // AB; UNICODE reads them as the single UTF-16 unit 0x4241. An odd length makes the last
           // Substring throw.
           byte[] asciiArray = new byte[hexStr.Length / 2];

           for (int i = 0; i < hexStr.Length; i += 2)
              asciiArray[i / 2] = byte.Parse(hexStr.Substring(i, 2), System.Globalization.NumberStyles.HexNumber);

           switch (et)
           {
              case EncodingType.ASCII : return Encoding.ASCII.GetString(asciiArray);
              case EncodingType.UNICODE: return Encoding.Unicode.GetString(asciiArray);
           }
           // Reached only for an EncodingType value other than the two named ones.
           return null;
        }
        #endregion

        #region Messages IDs

        // message ID starts
        public const short MSG_STATUS = 0 ;
        /// <summary>
        /// Numbers carried in the header's message type field. 95, 96 and 101 have no name here.
        /// </summary>
        public const short MSG_ALARM = 1 ;
        public const short MSG_IO_EVENT = 2 ;
        public const short MSG_TRACKS = 3 ;
        public const short MSG_GET_FEEDS_LIST = 4 ;
        public const short MSG_FEEDS_LIST = 5 ;
        public const short MSG_FEED_ADD_REMOVE = 6 ;
        public const short MSG_FEED_ADD_REMOVE_REPORT_ALL = 7 ;
        public const short MSG_BRIDGE_TO_FEED = 8 ;
        public const short MSG_BRIDGE_TO_FEED_ACK = 9 ;
        public const short MSG_UNBRIDGE_FEED = 10 ;
        public const short MSG_UNBRIDGE_FEED_ACK = 11 ;
        public const short MSG_CLEAR_BRIDGE = 12 ;
        public const short MSG_CLEAR_BRIDGE_ACK = 13 ;
        public const short MSG_LOCK_UNIT = 14 ;
        public const short MSG_LOCK_UNIT_ACK = 15 ;
        public const short MSG_UNLOCK_UNIT = 16 ;
        public const short MSG_UNLOCK_UNIT_ACK = 17 ;
        public const short MSG_GET_UNIT_SETUP = 18 ;
        public const short MSG_UNIT_SETUP = 19 ;
        public const short MSG_SET_UNIT_SETUP= 20 ;
        public const short MSG_SET_UNIT_SETUP_ACK = 21 ;
        public const short MSG_GET_UNIT_PARAM = 22 ;
        public const short MSG_UNIT_PARAM = 23 ;
        public const short MSG_SET_UNIT_PARAM = 24 ;
        public const short MSG_SET_UNIT_PARAM_ACK = 25 ;
        public const short MSG_ALARM_ACCEPTED = 26 ;
        public const short MSG_ACCEPT_ALARM = 27 ;
        public const short MSG_GET_MSF = 28 ;
        public const short MSG_GET_MSF_REP = 29 ;			// get the position of the next MSG in the MsgHeader
        public const short MSG_SET_MSF = 30 ;
        public const short MSG_SET_MSF_ACK = 31 ;
        public const short MSG_LIVE_VIDEO_REQ = 32 ;
        public const short MSG_LIVE_VIDEO_ACK = 33 ;
        public const short MSG_REPLAY_BY_ALARM_ID = 34 ;
        public const short MSG_REPLAY_BY_TIME_REQ = 35 ;
        public const short MSG_REPLAY_ACK = 36 ;
        public const short MSG_STOP_VIDEO_SESSION = 37 ;
        public const short MSG_DB_QUERY = 38 ;
        public const short MSG_DB_QUERY_REP = 39 ;
        public const short MSG_MANAGER_DISCONNECT = 40 ;
        public const short MSG_MANAGER_CONNECT = 41 ;
        public const short MSG_GET_MSF_LIST = 42 ;
        public const short MSG_MSF_LIST = 43 ;
        public const short MSG_GET_SCANNERS_LIST = 44 ;
        public const short MSG_PREPARE_FOR_VIDEO = 45;
        public const short MSG_STOP_SENDING_VIDEO = 46;
        public const short MSG_STOP_RECEIVING_VIDEO = 47;
        public const short MSG_START_SENDING_VIDEO = 48;
        public const short MSG_START_RECEIVING_VIDEO = 49;
        public const short MSG_DELETE_MSF = 50;
        public const short MSG_START_PLAYING_FILE = 51;
        public const short MSG_SCANNER_ADD_REMOVED = 52;
        public const short MSG_TIME_STAMP = 53;
        public const short MSG_JPB_CHUNK = 54;
        public const short MSG_IDVR_ALARM_ID = 55;
        public const short MSG_GET_JPB = 56;
        public const short MSG_FEED_PROPERTY = 57;
        public const short MSG_SET_PERMISSIONS_DATASET = 58;
        public const short MSG_GET_PERMISSIONS_DATASET = 59;
        public const short MSG_SET_MAP = 60;
        public const short MSG_GET_MAP = 61;
        public const short MSG_DELETE_MAP = 62;
        public const short MSG_GET_MAP_LIST = 63;
        public const short MSG_RESET_COUNTERS = 64;
        public const short MSG_RESET_MVSIP = 65;
        public const short MSG_ACK_EVENT = 66;
        public const short MSG_COUNTING_EVENT = 67;

        public const short MSG_AUDIO_START_SESSION = 68;
        public const short MSG_AUDIO_STOP_SESSION = 69;

        public const short MSG_DIRECT_MSG = 70;
        public const short MSG_RENAME_MSF = 71;

        public const short MSG_DISCONNECT = 72;
        public const short MSG_GET_AUDIO_CHANS = 73;
        public const short MSG_MULTI_PRESET = 74;
        public const short MSG_MULTI_PRESET_RESET = 75;
        public const short MSG_AUDIO_CHANGED = 76;
        public const short MSG_RELAY_CHANGED = 77;
        public const short MSG_GET_RELAY_LIST = 78;
        public const short MSG_SEND_OVERLAY = 79;
        public const short MSG_DELETE_ALL_MSF = 80;
        public const short MSG_SET_IO_MODE = 81;
        public const short MSG_DEACTIVATE_MSF = 82;
        public const short MSG_DEACTIVATE_ALL_MSF = 83;
        public const short MSG_GENERATE_ALARM = 84;
        public const short MSG_SET_RELAY_4_SYSTEM = 85;
        public const short MSG_SET_VIDEO_SIZE = 86;
        public const short MSG_CHANGE_FRAME_RATE = 87;
        public const short MSG_ZOOM = 88 ;
        public const short MSG_DEVICE_MSF_LIST = 89;
        public const short MSG_GENERAL_INFO = 90;
        public const short MSG_SET_VIDEO_SOURCE = 91;
        public const short MSG_SET_VIDEO_SOURCE_ACK = 92;
        public const short MSG_DELETE_VIDEO_SOURCE = 93;
        public const short MSG_DELETE_VIDEO_SOURCE_ACK = 94;
        public const short MSG_COMMON_VIDEO_SOURCE = 97;
        public const short MSG_COMMON_VIDEO_SOURCE_ACK = 98;
        public const short MSG_FEED_NAME_CHANGE = 99;
        public const short MSG_UPDATE_ALARM = 100;
        /// <summary>
        /// Shares 124 with MSG_SERVER and MSG_START_ALARM_UPLOADING_SERVER, so the number alone
        /// does not tell these three apart.
        /// </summary>
        public const short MSG_COMMON_VIEWER_SOURCE = 124;
        public const short MSG_ADD_DEVICE_TO_VRP = 102;
        public const short MSG_UPDATE_DEVICE_TO_VRP = 103;
        public const short MSG_DELETE_DEVICE_TO_VRP = 104;
        public const short MSG_SELECT_DEVICE_TO_VRP = 114;
        public const short MSG_ADD_CHANNEL_TO_VRP = 105;
        public const short MSG_UPDATE_CHANNEL_TO_VRP = 106;
        public const short MSG_DELETE_CHANNEL_TO_VRP = 107;
        public const short MSG_SELECT_CHANNEL_TO_VRP = 115;
        public const short MSG_ADD_GROUP_TO_VRP = 108;
        public const short MSG_UPDATE_GROUP_TO_VRP = 109;
        public const short MSG_DELETE_GROUP_TO_VRP = 110;
        public const short MSG_SELECT_GROUP_TO_VRP = 116;
        public const short MSG_ADD_USER_CHANNEL_TO_VRP = 111;
        public const short MSG_UPDATE_USER_CHANNEL_TO_VRP = 112;
        public const short MSG_DELETE_USER_CHANNEL_TO_VRP = 113;
        public const short MSG_SELECT_USER_CHANNEL_TO_VRP = 117;
        public const short MSG_FORWARD_VIDEO_STREAM_REQ = 118;
        public const short MSG_FORWARD_VIDEO_STREAM_ACK = 119;
        public const short MSG_STOP_FORWARD_VIDEO_STREAM = 120;
        public const short MSG_STOP_FORWARD_VIDEO_STREAM_REQ = 121;
        public const short MSG_START_CRUISE_INTERVAL = 122;
        public const short MSG_STOP_CRUISE_INTERVAL = 123;
        /// <summary>
        /// Shares 88 with MSG_ZOOM.
        /// </summary>
        public const short MSG_BURN_MSF = 88;
        public const short MSG_SERVER = 124;
        public const short MSG_START_ALARM_UPLOADING_SERVER = 124;
        public const short MSG_STOP_ALARM_UPLOADING_SERVER = 125;
        public const short MSG_GET_SUA_LIST = 126;

        public const short MSG_OCSCANNER_ALARM_INFO = 127;			// OCScanner ==> Viewer alarm message
        // message ID ends

        // User defined windows messages
        public const int WM_COPYDATA		    = 0x004A;
        /// <summary>
        /// Standard Windows message numbers. The values 1537 to 1540 lie above WM_USER (1024), the
        /// range that programs define themselves.
        /// </summary>
        public const int WM_CLOSE		        = 0x0010;
        public const short WM_SCANNER_RUNS      = 1537;
        public const short WM_SCANNER_IS_UP     = 1538;
        public const short WM_SCANNER_IS_DOWN   = 1539;
        public const short WM_FEEDS_DEVICES_UPDATE = 1540;

        public const short MSG_COMMON_OCSCANNER_SOURCE = 128;

        #endregion Messages IDs

        /// <summary>
        /// The one-string OutputDebugString calls in this class bind here and write to the Windows
        /// debugger output.
        /// </summary>
        [DllImport("kernel32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern void OutputDebugString (string lpOutputString);

        [DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern IntPtr FindWindow (string _ClassName, string _WindowName);

        [DllImport("user32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int SendMessage (int _WindowHandler, int _WM_USER,
                                                int _data,int _id);

        /// <summary>
        /// Sends WM_COPYDATA with a COPYDATASTRUCT passed by reference.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="SendMessage", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern bool SendCDMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Mirrors the Win32 COPYDATASTRUCT: a caller-defined value, a byte count, and a pointer to
        /// the data.
        /// </summary>
        [StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
        public struct COPYDATASTRUCT : IDisposable
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;


            #region IDisposable Members

            /// <summary>
            /// Frees lpData with LocalFree and zeroes it, so a second call on the same value does
            /// nothing; lpData must therefore come from LocalAlloc. This is a struct, so a copy
            /// keeps its own pointer, and disposing one copy leaves the field of another copy set.
            /// </summary>
            public void Dispose()
            {
                if (lpData != IntPtr.Zero)
                {
                    LocalFree(lpData);
                    lpData = IntPtr.Zero;
                }
            }

            #endregion
        }

        /// <summary>
        /// Reads an integer from a key in a section of an INI file, returning nDefault when the key
        /// is absent.
        /// </summary>
        [DllImport("kernel32", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern uint GetPrivateProfileInt (string lpAppName,
                                                          string lpKeyName,
                                                          int nDefault,
                                                          string lpFileName);

        /// <summary>
        /// Reads a string from an INI file into retVal, up to size characters, using def when the
        /// key is missing.
        /// </summary>
        [DllImport("kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int GetPrivateProfileString(string section, string key, string def, 
                                                          System.Text.StringBuilder retVal, int size, string filePath);



        /// <summary>
        /// Win32 allocation, paired with LocalFree as COPYDATASTRUCT.Dispose expects.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint="LocalAlloc", SetLastError=true,
             CharSet=System.Runtime.InteropServices.CharSet.Ansi,
             ExactSpelling=true,  CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern IntPtr LocalAlloc( int flag, int size );


        [DllImport("kernel32.dll", EntryPoint="LocalFree", SetLastError=true,
             CharSet=System.Runtime.InteropServices.CharSet.Ansi,
            ExactSpelling=true,  CallingConvention=System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern IntPtr LocalFree( IntPtr p );

        // mutex Dll functions
         [DllImport("Kernel32.dll",  CharSet=System.Runtime.InteropServices.CharSet.Auto)]
        public static extern int WaitForMultipleObjects(
             int  Count,      // number of handles in array
             IntPtr[]  Handles, // object-handle array
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)]
             bool WaitAll,   // wait option
            int Milliseconds // time-out value in milliseconds
            );
        
         /// <summary>
         /// Opens an existing named mutex, for example with MUTEX_ALL_ACCESS as DesiredAccess. The
         /// returned handle is released with CloseHandle.
         /// </summary>
         [DllImport("Kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
         public static extern IntPtr OpenMutex(int  DesiredAccess,
             [MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] bool InheritHandle, 
            string Name);

         [DllImport("Kernel32.dll", CharSet=System.Runtime.InteropServices.CharSet.Auto)]
         public static extern Int32 CloseHandle( IntPtr Handle); 

        public const string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";
        public const string PublicKey = "PUBLIC_KEY_PLACEHOLDER";

        public const int MaxNumOfRelays = 4;

        /// <summary>
        /// Audio channel kinds and session directions share one enum, numbered 0 to 3.
        /// </summary>
        public enum enChannelType
        {
            speaker=0,
            microphone=1,
            // Directions of an audio session, sent as its SessionType.
            Send=2,
            Receive=3
        }

        /// <summary>
        /// The negative codes are kept apart from the 0 to 5 range.
        /// </summary>
        public enum LearningCodes
        {
            LEARN_MSG_LEARNING_IS_BAD = -10,
            LEARN_MSG_REPEAT_LEARNING = -20,
            LEARN_MSG_ROI_IS_TOO_SMALL = 0,
            LEARN_MSG_NOT_ENOUGH_MEASUREMENTS = 1,
            LEARN_MSG_NEED_TO_LEARN_MORE_CELLS = 2,
            LEARN_MSG_MANY_BAD_MEASUREMENTS = 3,
            LEARN_MSG_TIME_OUT_TOO_MUCH_MOTION = 4,
            LEARN_MSG_STOPPED_BY_USER = 5
        }

        /// <summary>
        /// Starts at 1, so 0 names no property.
        /// </summary>
        public enum enFeedProperty
        {
            Brightness = 1,
            Contrast = 2,
            Color = 3
        }

        public enum enIoMode
        {
            DoNothing = 0,
            InhibitAlarms = 1,
            GenerateAlarm = 2
        }

        public enum enMsfCategory
        {
            SinglePreset = 0,
            MultiPreset = 1,
            Other = 2,
            REQUIRED = 3,
            msfc_active = 4
        }

        public enum enVideoSize {Cif = 0, fCif = 1, D1 = 2, HD = 3, FullHD = 4, CIV = 5};

        /// <summary>
        /// Callback taking a message type text, two integers and an info text. Note that lParam
        /// comes before wParam.
        /// </summary>
        public delegate void MateDelegate(string MsgType, int lParam, int wParam, string sInfo);

        /// <summary>
        /// Progress of a video source request: waiting for a command, sent, and then success or
        /// failure.
        /// </summary>
        public enum enVideoSourceReqStatus
        {
            WaitCommand,
            Send,
            SendSuccess,
            SendFailed
        }
	};
}
