/*
 * Bundles the database backups and log files into one zip, uploads it through DebugProxy, then
 * deletes the zip and the backup copies. The logger is shut down before any file is touched and
 * restarted in the finally block, whether the upload succeeds or throws. The telematics database
 * is optional: it is checkpointed, backed up, zipped and deleted only when TelematicsRestDbProxy
 * is non-null. Derived classes must assign the logger, proxies and path utility before calling
 * SendDebugFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Utilities;
using Mobile.Core.DL;

namespace Mobile.Core.BL.Managers
{
	public abstract class DebugManagerBase : BaseManager
	{
        public const string FtniSessionKey = "FTNISession";

        protected ILogger Logger { get; set; }
		protected DebugProxyBase DebugProxy { get; set; }
		protected DatabaseProxy DbProxy { get; set; }
		protected IPathUtility PathUtility { get; set; }
		protected RestDatabaseProxy RestDbProxy { get; set; }
        protected DL.Telematics.TelematicsRestDatabaseProxy TelematicsRestDbProxy { get; set; }
        
        protected IConfiguration Configuration { get; set; }
        protected ISecureStore SecureStore { get; set; }

        public async Task SendDebugFiles()
		{
			try
			{
				Logger.Shutdown();

				DbProxy.ForceWALCheckpoint();
				RestDbProxy.ForceWALCheckpoint();
                if (TelematicsRestDbProxy != null)
                {
                    TelematicsRestDbProxy.ForceWALCheckpoint();
                }

                // An empty string means there is no telematics backup. Both later IsNullOrEmpty
                // checks also skip a null CreateBackup result.
                string backupTelematicsRestDatabasePath = string.Empty;
                if (TelematicsRestDbProxy != null)
                {
                    backupTelematicsRestDatabasePath = TelematicsRestDbProxy.CreateBackup();
                }

				var backupDatabasePath = DbProxy.CreateBackup();
				var backupRestDatabasePath = RestDbProxy.CreateBackup();

				List<string> paths = new List<string>();
				paths.Add(backupDatabasePath);
				paths.Add(backupRestDatabasePath);
                if (!string.IsNullOrEmpty(backupTelematicsRestDatabasePath))
				{
                    paths.Add(backupTelematicsRestDatabasePath);
                }

                var logPath = Logger.GetLogFilePath();
				if (PathUtility.FileExists(logPath))
				{
					paths.Add(logPath);
				}

				var archiveLogPath = Logger.GetArchiveLogFilePath();
				if (PathUtility.FileExists(archiveLogPath))
				{
					paths.Add(archiveLogPath);
				}

				// The sortable "s" format with its colons removed yields a UTC stamp shaped like
				// yyyy-MM-ddTHHmmss.
				var fileName = "Mobile Debug Files " + DateTime.UtcNow.ToString("s").Replace(":", string.Empty) + ".zip";
				var zipPath = PathUtility.CreateZip(fileName, paths.ToArray());
				var fileData = PathUtility.ReadFile(zipPath);

				await DebugProxy.AddDebugFileAsync(fileData, fileName);

				// Cleanup runs only once the upload returns. If an exception is thrown, control
				// jumps to the catch and finally blocks instead.
				PathUtility.DeleteFile(zipPath);
				PathUtility.DeleteFile(backupDatabasePath);
				PathUtility.DeleteFile(backupRestDatabasePath);
                if (!string.IsNullOrEmpty(backupTelematicsRestDatabasePath))
                {
                    PathUtility.DeleteFile(backupTelematicsRestDatabasePath);
                }
            } catch (Exception ex)
			{
				throw ex;
			} finally
			{
				Logger.Start();
			}
		}
	}
}
