/*
 * Routes log messages by context. The static Logger methods pick a context and pass the message to
 * the DynamicLogger that LoggerFactory keeps for that context. When verbose logging is on, the
 * message is first decorated with level, context, caller details and one stack-trace line. Each
 * DynamicLogger forwards to its registered handlers and drops the message when none are
 * registered. LogContext.Instance holds the shared factory and the verbose flag, so handlers must
 * be registered on LogContext.Instance.LoggerFactory to receive Logger output.
 */
namespace Belvevik.Lumberjack
{
    public enum LogLevel
    {
        OFF,
        FATAL,
        EXCEPTION,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        VERBOSE,
        END
    }

    public enum LogContextType
    {
        UI,
        MODEL,
        COMMAND,
        CHAT,
        END
    }

    
    public delegate void LogHandler(string logMessage, LogLevel logLevel, LogContextType logContext);

    public class Logger
    {
        static private void Log( LogContextType logContext, LogLevel logLevel, string logMessage )
        {
            if(LogContext.Instance.VerboseLogging)
            {
               string stackTraceLine = System.Environment.StackTrace;
               if (!string.IsNullOrEmpty(stackTraceLine))
               {

                  // Splitting on each newline character turns "\r\n" into two separators and
                  // leaves empty tokens. The token at index 3 may therefore be blank rather than a
                  // frame line.
                  string[] tokens = stackTraceLine.Split(System.Environment.NewLine.ToCharArray());
                  // With fewer than 4 tokens the last token is used instead; for example, 2 tokens
                  // gives index 1.
                  string firstStackTRaceLine = tokens[tokens.Length<4?tokens.Length-1:3];

                  System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);
                  string fileName = "";
                  string methodName = "";
                  int lineNumber = -1;
                  for (int i = 0; i < st.FrameCount; i++)
                  {
                     // Frame 0 is this method and frame 1 is the public wrapper such as LogUi, so
                     // frame 2 is the code that called the wrapper. If there are fewer than 3
                     // frames, the defaults "", "" and -1 remain.
                     if (i == 2)
                     {
                        System.Diagnostics.StackFrame sf = st.GetFrame(i);
                        fileName = sf.GetFileName();

                        methodName = sf.GetMethod().ToString();
                        
                        lineNumber = sf.GetFileLineNumber();
                     }
                  }

                  // The result looks like "[WARN:UI] msg [in method:file:12]" followed by the
                  // stack line on a new line.
                  logMessage = string.Format("[{5}:{6}] {0} [in {1}:{2}:{3}]\n{4}", logMessage, methodName, fileName, lineNumber, firstStackTRaceLine, logLevel.ToString(),logContext.ToString());

               }
            }

            // This runs even when verbose logging is off, and then sends the undecorated message.
            LogContext.Instance.LoggerFactory.GetLogger(logContext).Log(logLevel, logMessage);
        }

        static public void LogUi(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.UI, logLevel, logMessage);
        }

        static public void LogModel(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.MODEL, logLevel, logMessage);
        }

        static public void LogCommand(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.COMMAND, logLevel, logMessage);
        }

        static public void LogChat(LogLevel logLevel, string logMessage)
        {
            Log(LogContextType.CHAT, logLevel, logMessage);
        }
    }

    public class DynamicLogger
    {
        private LogContextType _logContext;
        private LogHandler _handler;

        public DynamicLogger(LogContextType logContext)
        {
            _logContext = logContext;
            _handler = null;
        }

        public void Register(LogHandler handler)
        {
            // Combining onto a null delegate yields the handler itself. Registering the same
            // handler twice makes it run twice per message.
            _handler += handler;
        }

        public void Log(LogLevel logLevel, string logMessage)
        {
            if(_handler!=null)
            {
                _handler(logMessage, logLevel, _logContext);
            }
        }
    }

    public class LoggerFactory
    {
        private System.Collections.Generic.Dictionary<LogContextType, DynamicLogger> _loggers;
        public LoggerFactory()
        {
            _loggers = new System.Collections.Generic.Dictionary<LogContextType, DynamicLogger>();
        }

        public DynamicLogger GetLogger(LogContextType logContext)
        {
            DynamicLogger logger = null;
            try
            {
                // The first lookup of a context throws because the key is missing; the catch then
                // creates and caches a logger. Later calls return that same instance, which keeps
                // its registered handlers.
                logger = _loggers[logContext];
            }
            catch (System.Exception)
            {
                logger = new DynamicLogger(logContext);
                _loggers[logContext] = logger;
            }

            return logger;
        }
    }

    public class LogContext
    {
        static private LogContext _instance = null;

        static public LogContext Instance
        {
            get
            {
                // Created on first access and reused after that.
                if(_instance==null)
                {
                    _instance = new LogContext();
                }

                return _instance;
            }
        }

        public LogContext()
        {
            LoggerFactory = new LoggerFactory();
            // Verbose decoration is on by default.
            VerboseLogging = true;
        }

        public LoggerFactory LoggerFactory {
            get;
            protected set;
        }

        public bool VerboseLogging
        {
            get;
            set;
        }
    }
}
