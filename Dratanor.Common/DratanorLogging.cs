using System;

using log4net;
using log4net.Config;
 
using System.Reflection;
using System.Configuration;

namespace Dratanor.Common
{
	/// <summary>
	/// Dratanor.Common.DratanorLogging class
	/// logging class
	/// no dependency
	/// 
	/// customizing of Dratanor.log4net configuration file
	/// web.config from AppSettings[log4netConfigFile] section 
	/// 
	/// </summary>
	public class DratanorLogging
	{
	
		//++++++variable++++++++
		private static volatile DratanorLogging instance = null;
		private static object syncRoot = new Object();
		/// <summary>
		/// The logger is named after the declaring type, so all messages appear under this class's
		/// logger.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



		/// <summary>
		/// Logging type enum
		/// </summary>
		public enum LoggingType
		{
			/// <summary>
			/// Debug logging
			/// </summary>
			DEBUG,
			/// <summary>
			/// Information logging
			/// </summary>
			INFO,
			/// <summary>
			/// Warning logging 
			/// </summary>
			WARN,
			/// <summary>
			/// Error logging
			/// </summary>
			ERROR,
			/// <summary>
			/// Fatal logging
			/// </summary>
			FATAL
		}


		/// <summary>
		/// instance getter for DratanorLogging
		/// </summary>
		public static DratanorLogging Instance
		{
			get	
			{        
					string configFile;
					string baseDir;
					string configFileName;
				

					if (instance == null) 
					{
						lock (syncRoot) 
						{
							if (instance == null) 
								instance = new DratanorLogging();
						}
					}
                

					// Without a log4netConfigFile app setting, the relative name resolves against
					// the current working directory rather than the base directory.
					configFile = "Dratanor.log4net";
					baseDir = AppDomain.CurrentDomain.BaseDirectory;
					configFileName = ConfigurationManager.AppSettings["log4netConfigFile"];
					// An empty or missing setting both fall back to the default file name.
					if (configFileName != "" && configFileName != null) 
						configFile = baseDir + configFileName;

					// This runs on every Instance read, not only when the instance is first
					// created, so the configuration file is reloaded each time.
					DOMConfigurator.Configure(new System.IO.FileInfo(configFile));  //  file
                
					return instance;
			}
		}

		private DratanorLogging()
		{
		}
		

		/// <summary>
		/// Logging Method
		/// </summary>
		/// <param name="message">logged message</param>
		/// <param name="type">logging type enum</param>
		public void Log(object message, LoggingType type)
		{
			// Each level is checked before logging so a disabled level skips the call; a value
			// outside the enum logs nothing.
			switch (type)
			{
				case LoggingType.DEBUG:
					 if (log.IsDebugEnabled) log.Debug(message);
					break;
				case LoggingType.INFO:
					if (log.IsInfoEnabled) log.Info(message);
					break;
				case LoggingType.WARN:
					 if (log.IsWarnEnabled) log.Warn(message);
					break;
				case LoggingType.ERROR:
					if (log.IsErrorEnabled) log.Error(message);
					break;
				case LoggingType.FATAL:
					 if (log.IsFatalEnabled) log.Fatal(message);
					break;
			}
		}
	}
}
