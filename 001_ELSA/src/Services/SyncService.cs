/*
 * Synchronises the local Mandant SQLite databases with a desktop suite reached over plain HTTP at
 * the host and port given to the constructor. SyncUp checks the suite version, then uploads each
 * Mandant database that has local changes as a multipart form, and marks its changes as
 * transmitted once the post completes without fault. WaitForSuiteImport polls the device's
 * download list until the suite answers. SyncDown fetches that list, caches each listed Mandant in
 * Akavache, and downloads each exported database over the matching local file. SyncUp and SyncDown
 * set the device identifier first, and the URLs and the gid form field built from it depend on
 * that.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using ELSA.Data;
using Xamarin.Forms;
using System.Net.Http;
using System.Net.Http.Headers;
using ModernHttpClient;
using System.Linq;
using System.Reactive.Linq;
using Akavache;

namespace ELSA.Services
{
	public class SyncService
	{
		/// <summary>
		/// Result reported to callers; ErrorMessage holds the user-facing text for the failing
		/// outcomes that set it.
		/// </summary>
		public enum SyncState {
			Unknown,
			SuiteImportFailed,
			SuiteExportFailed,
			SuiteNotResetted,
			SuiteNotFound,
			AppOutdated,
			Successful,			// everything is OK, upload or download completed successful
			Unnecessary,		// there are no changes to synchronize
			Failed
		}

		/// <summary>
		/// Set from IDeviceService at the start of SyncUp and SyncDown; it is the per-device path
		/// segment of the list and download URLs and the value of the gid form field.
		/// </summary>
		string _deviceIdentifier = null;
		/// <summary>
		/// Mandants parsed from the last download list; createDownloadTasks walks this list, so
		/// UpdateDownloadList must fill it first.
		/// </summary>
		List<Mandant> _databaseReferences = new List<Mandant>();
		/// <summary>
		/// It is never cleared on success, so after a good run it may still hold text from an
		/// earlier failure.
		/// </summary>
		public string ErrorMessage { get; set; }
		string _hostIp {get; set;}
		int _port { get; set; }
		string SuiteVersion { get; set; }


		public SyncService (string hostIp, int port)
		{
			_hostIp = hostIp;
			_port = port;
		}

		/// <summary>
		/// Fetches the device's download list with a 5-second timeout and hands the raw text to the
		/// callback. Any exception is logged and turned into false, so callers cannot tell a
		/// timeout from a server error.
		/// </summary>
		async Task<bool> RequestUploadListFromServer(Command<string> result)
		{
			try
			{
                string url = string.Format("http://{0}:{1}/{2}/landaren.download", _hostIp, _port, _deviceIdentifier);
                HttpClient client = new HttpClient(new NativeMessageHandler()) { Timeout = new TimeSpan(0, 0, 5) };
                client.DefaultRequestHeaders.Add("Cache-Control","no-cache"); // this prevents iOS from caching the response
                string response = await client.GetStringAsync(url);
				result.Execute(response);
				return true;
			}
			catch (HttpRequestException e) {
				Console.Out.WriteLine("error: "+e.ToString());
				return false;
			}
			catch(Exception e)
			{
				Console.WriteLine ("Error: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Runs the upload half of a sync: version handshake, app-version check, then one
		/// concurrent upload per changed Mandant. Errors in single uploads are only logged, and the
		/// result is Successful once the loop ends, including after a cancellation break.
		/// Unnecessary means that no Mandant produced an upload task.
		/// </summary>
		public async Task<SyncState> SyncUp ()
		{
            SyncState syncState = SyncState.Failed;
            _deviceIdentifier = DependencyService.Get<IDeviceService>().GetIdentifier();

            try {
                // Command.Execute runs the callback synchronously inside RequestVersionFromServer,
                // so SuiteVersion is set before the check below reads it.
                bool serverResult = await RequestVersionFromServer(new Command<string>((string version) => {
                    Console.WriteLine("Version: " + version);
                    SuiteVersion = version;
                }));
                if(!serverResult) {
                    ErrorMessage = "ELSA Suite konnte nicht erreicht werden oder antwortet nicht.";
                    Console.Out.WriteLine("Sync failed!");
                    syncState = SyncState.Failed;
                }
                else
                {
                    // Application.Current must be the App type; App decides which suite versions
                    // this build accepts.
                    if (!(Application.Current as App).ServerVersionAccepted(SuiteVersion))
                    {
                        ErrorMessage = "Ihre ELSA App ist leider nicht mehr aktuell, und kann daher nicht mit der gewählten ELSA-Suite synchronisiert werden. Installieren Sie nach Möglichkeit ein Update aus dem Store.";
                        syncState = SyncState.AppOutdated;
                    } 
                    else
                    {
                        // neue tasks erstellen und mit upload starten
                        List<Task<WebResponse>> uploadTasks = createUploadTasks(await new MandantService ().GetMandants());
                        if (uploadTasks.Count > 0)
                        {
                            while (uploadTasks.Count > 0)
                            {
                                // WhenAny handles uploads in the order they finish. Removing each
                                // finished task keeps it from being picked again, and the loop
                                // ends early only on cancellation.
                                Task<WebResponse> firstFinishedUpload = await Task.WhenAny(uploadTasks);
                                firstFinishedUpload.Result.Close();
                                uploadTasks.Remove(firstFinishedUpload);
                                try
                                {
                                    await firstFinishedUpload;
                                }
                                catch (System.OperationCanceledException)
                                {
                                    Console.Out.WriteLine("## Upload was cancelled.");
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Console.Out.WriteLine("-- Upload ERROR: " + ex.Message + Environment.NewLine);
                                }
                            }
                            syncState = SyncState.Successful;
                        }
                        else
                        {
                            syncState = SyncState.Unnecessary;
                        }
                    }
                }
            } catch (System.Net.Http.HttpRequestException e) {
                Console.Out.WriteLine("error: "+e.ToString());
                ErrorMessage = "Suite nicht erreichbar oder Gerät nicht freigegeben.";
                syncState = SyncState.SuiteNotFound;
            } catch(Exception e) {
                Console.WriteLine ("Error: " + e.Message);
                ErrorMessage = "Suite nicht erreichbar oder Gerät nicht freigegeben.";
                syncState = SyncState.SuiteNotFound;
            }
			return syncState;
		}

		/// <summary>
		/// Polls the download list up to three times, waiting 10 seconds after each unsuccessful
		/// try. For example, three failing requests add 30 seconds of delay plus up to 5 seconds of
		/// timeout each before SuiteExportFailed is returned. A request that reaches the callback
		/// ends the loop at once.
		/// </summary>
		public async Task<SyncState> WaitForSuiteImport()
		{
			int tryCount = 0;
			bool suiteImportFinished = false;
			while (!suiteImportFinished && tryCount < 3)
			{
				await RequestUploadListFromServer (new Command<string> ((string uploadList) => {
                    Console.Out.WriteLine("suite import successful");
 					suiteImportFinished = (uploadList != null);
				}));
				if (suiteImportFinished) {
					break;
				}

				await Task.Delay (10000);
				tryCount+=1;
			}

			if (suiteImportFinished) {
				return SyncState.Successful;
			} else {
                Console.Out.WriteLine("suite import not successful");
                ErrorMessage = "Daten wurden erfolgreich an den PC übertragen. Führen sie am PC in Ihrer ELSA-Anwendung das Kommando [synchronisieren] aus.";
				return SyncState.SuiteExportFailed;
			}
		}

		/// <summary>
		/// Downloads the list, then each listed Mandant database concurrently; each file is written
		/// inside the WebClient completion handler. The state starts as Successful and becomes
		/// Failed if any download throws. A failed list request gives Unnecessary, and an empty
		/// list from a reachable suite still gives Successful.
		/// </summary>
		public async Task<SyncState> SyncDown ()
		{
            SyncState syncState = SyncState.Failed;
			_deviceIdentifier = DependencyService.Get<IDeviceService>().GetIdentifier();

            syncState = SyncState.Successful;
			if( await UpdateDownloadList() ) 
			{
				// neue tasks erstellen und mit download starten
				List<Task<byte[]>> downloadTasks = createDownloadTasks();
				while (downloadTasks.Count > 0) {
					Task<byte[]> firstFinishedDownload = await Task.WhenAny(downloadTasks);
					downloadTasks.Remove(firstFinishedDownload);
					try
					{
						await firstFinishedDownload;
						Console.Out.WriteLine("Finished syncing");

                        // The last-sync time is updated after each finished download, so it moves
                        // forward even if a later download fails.
                        Settings.Instance.UpdateLastSync();
					}
					catch (System.OperationCanceledException) {
						Console.Out.WriteLine("## Download was cancelled.");
						ErrorMessage = "Import abgebrochen.";
						syncState = SyncState.Failed;
						break;
					}
					catch (Exception ex) {
						syncState = SyncState.Failed;
						ErrorMessage = "Import fehlgeschlagen.";
						Console.Out.WriteLine("-- Download ERROR: " + ex.Message + Environment.NewLine);
					}
				}
			} else {
				syncState = SyncState.Unnecessary;
			}
			return syncState;
		}

		/// <summary>
		/// Posts the device identifier as gid to reset.aspx and returns the pending response
		/// without awaiting it; _deviceIdentifier is set only inside SyncUp or SyncDown.
		/// </summary>
		public Task<WebResponse> ResetSuite() 
		{
			string url = string.Format ("http://{0}:{1}/reset.aspx", _hostIp, _port);
			Dictionary<string,object> fields = new Dictionary<string, object>();
			fields.Add ("gid", _deviceIdentifier);
			string userAgent = "ELSA";
			return FormUpload.MultipartFormDataPost(url, userAgent, fields);
		}


        /// <summary>
        /// Any reply from the suite root counts as reachable, and its body is passed on as the
        /// version string. Every exception becomes false, so the catch blocks in SyncUp only see
        /// errors raised after this call.
        /// </summary>
        async Task<bool> RequestVersionFromServer(Command<string> result)
		{
			try
			{
				string url = string.Format ("http://{0}:{1}/", _hostIp, _port);
				HttpClient client = new HttpClient (new NativeMessageHandler()) { Timeout = new TimeSpan(0, 0, 5) };
				string response = await client.GetStringAsync(url);
                result.Execute(response);
				return true;

			} catch (System.Net.Sockets.SocketException e) {
				Console.Out.WriteLine("error: "+e.ToString());
				return false;
			} catch (HttpRequestException e) {
				Console.Out.WriteLine("error: "+e.ToString());
				return false;
			} catch (WebException e) {
				Console.Out.WriteLine("error: "+e.ToString());
				return false;
			} catch (TaskCanceledException e) {
                Console.Out.WriteLine("error: " + e.ToString());
                return false;
			} catch (UriFormatException e) {
                Console.Out.WriteLine("error: " + e.ToString());
                return false;
			}
			catch(Exception e)
			{
				Console.WriteLine ("Error: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Refreshes _databaseReferences from the same list URL that WaitForSuiteImport polls, with
		/// a 10-second timeout. Any failure, including one while caching Mandants, returns false.
		/// </summary>
		async Task<bool> UpdateDownloadList()
		{
			try
			{
                string url = string.Format ("http://{0}:{1}/{2}/landaren.download", _hostIp, _port, _deviceIdentifier);
                HttpClient client = new HttpClient (new NativeMessageHandler());
                client.DefaultRequestHeaders.Add("Cache-Control","no-cache"); // this prevents iOS from caching the response
                client.Timeout = new TimeSpan(0, 0, 10);
                string response = await client.GetStringAsync(url);
                await ProcessDownloadResponse (response);
				return true;
			} catch (HttpRequestException e) {
				Console.Out.WriteLine("error: "+e.ToString());
				return false;
			} catch (WebException e) {
                Console.Out.WriteLine("error: " + e.ToString());
                return false;
			} catch (TaskCanceledException e) {
                Console.Out.WriteLine("error: " + e.ToString());
                return false;
            } catch (UriFormatException e) {
                Console.Out.WriteLine("error: " + e.ToString());
                return false;
			}
			catch(Exception e)
			{
                Console.WriteLine ("Error: " + e.Message);
				return false;
			}
		}

		/// <summary>
		/// Parses one Mandant per line in the form name:type:file. Lines without exactly three
		/// colon-separated fields are ignored. An id that repeats after stripping is kept only the
		/// first time, and entries with an empty name or id are dropped. Split stops at 1000
		/// pieces, so everything from the 1000th line on stays in a single piece. The return value
		/// is always 0.
		/// </summary>
		async Task<int> ProcessDownloadResponse(string dbList){
			dbList = dbList.Replace ("\r", "");
			char[] delimiterChars = { '\n' };
			string[] lines = dbList.Split(delimiterChars, 1000);
			char[] colDelimiterChars = { ':' };

			// The list is cleared before parsing, so Mandants that no longer appear in the server
			// list are not downloaded again.
			_databaseReferences.Clear();

            HashSet<string> uniqueMandantIds = new HashSet<string>();

            foreach (var item in lines) {
                item.Replace("\n", "");
                string[] columns = item.Split(colDelimiterChars);
                if (columns.Length == 3)
                {
                    var mandantName = columns[0];
                    var mandantString = columns[1];
                    var mandantId = columns[2];
                    // Both the export suffix and the extension are removed wherever they occur, so
                    // "12_E.sqlite" becomes "12".
                    mandantId = mandantId.Replace("_E", "").Replace(".sqlite", "");

                    if (uniqueMandantIds.Contains(mandantId)) {
                        Console.Out.WriteLineAsync(string.Format("Skipping mandant {0}({1})", mandantName, mandantId));
                        continue;
                    }
                    uniqueMandantIds.Add(mandantId);
                    Mandant mandant = new Mandant(Mandant.StringToType(mandantString), mandantName, mandantId);
                    Console.Out.WriteLine(string.Format("Found {0} mandant:{1}({2})", mandant.Type, mandant.Name, mandant.Id));
                    if (mandant.Name.Length > 0 && mandant.Id.Length > 0)
                    {
                        _databaseReferences.Add(mandant);
                        // Each accepted Mandant is also stored under its id in the Akavache
                        // user-account cache.
                        await BlobCache.UserAccount.InsertObject(mandant.Id, mandant);
                    }
                }
            }
			return 0;
		}

		/// <summary>
		/// Reads the whole database file into memory and posts it as a multipart form. Returns null
		/// when the path resolves outside the library folder, or when reading or posting throws;
		/// createUploadTasks drops nulls.
		/// </summary>
		Task<WebResponse> UploadDatabaseTask(Mandant mandant) {
			var libraryPath = ELSADatabaseService.LibraryPath;
			var dbFileName = string.Format ("{0}.sqlite", mandant.Id);
			var url = string.Format ("http://{0}:{1}/upload.aspx", _hostIp, _port);
			var filePath = libraryPath + "/" + dbFileName;
			if (!IsInsideFolder (libraryPath, filePath)) {
				Console.Out.WriteLine ("Invalid database path for mandant: " + mandant.Id);
				return null;
			}
			try {
				FileStream fileStream = new FileStream (filePath, FileMode.Open, FileAccess.Read);
				byte[] fileData = new byte[fileStream.Length];
				fileStream.Read (fileData, 0, fileData.Length);
				fileStream.Close ();
				Dictionary<string, object> fields = new Dictionary<string, object> ();
				fields.Add ("gid", _deviceIdentifier);
				// the server expects to receive the request with the _I suffix
				string sendingFileName = dbFileName.Replace (".sqlite", "");
				sendingFileName += "_I.sqlite";
				fields.Add ("file", new FormUpload.FileParameter (fileData, sendingFileName, "application/octet-stream"));

				var task = FormUpload.MultipartFormDataPost (url, "ELSA", fields);
				// The continuation is not part of the returned task, so marking changes as
				// transmitted runs on its own schedule relative to the caller's await.
				task.ContinueWith(uploadTask => UploadDataCompleted(mandant, uploadTask));
				return task;
			}
			catch {
			}
			return null;
		}

		/// <summary>
		/// Marks the Mandant's changes as transmitted whenever the post did not fault; a cancelled
		/// task also passes this check.
		/// </summary>
		void UploadDataCompleted(Mandant mandant, Task uploadTask)
		{
			if (uploadTask.IsFaulted) {
				Console.Out.WriteLine ("Upload failed");
				return;
			}
			Console.Out.WriteLine ("Upload completed: " + mandant.Name);
			// set all changes to transmitted
			new ELSADatabaseService ( mandant ).SetChangesToTransmitted ();
		}

		/// <summary>
		/// Wraps a stream as an HTTP content part with a "file" disposition, the given file name
		/// and the given content type.
		/// </summary>
		StreamContent CreateFileContent(Stream stream, string fileName, string contentType)
		{
			var fileContent = new StreamContent (stream);
			fileContent.Headers.ContentDisposition = new ContentDispositionHeaderValue ("file") {
				FileName = fileName
			};
			fileContent.Headers.ContentType = new MediaTypeHeaderValue (contentType);
			return fileContent;
		}

		/// <summary>
		/// Downloads the suite's "&lt;id&gt;_E.sqlite" export for this device and stores it as
		/// "&lt;id&gt;.sqlite" in the library folder. The file is written by the
		/// DownloadDataCompleted handler, while the returned task only carries the bytes. Returns
		/// null without starting a request if the target path resolves outside the library folder.
		/// </summary>
		Task<byte[]> DownloadDatabaseTask (Mandant mandant, Command<bool> resultCallback) {
			WebClient client = new WebClient ();
			byte[] data = null;
			string dbFilename = string.Format("{0}_E.sqlite", mandant.Id);
			string url = string.Format("http://{0}:{1}/{2}/{3}", _hostIp, _port, _deviceIdentifier, dbFilename);
			var targetLibraryPath = ELSADatabaseService.LibraryPath;
			var targetPath = Path.Combine (targetLibraryPath, dbFilename.Replace("_E",""));
			if (!IsInsideFolder (targetLibraryPath, targetPath)) {
				Console.WriteLine ("Invalid database path for mandant: " + mandant.Id);
				return null;
			}

			client.Encoding = System.Text.Encoding.UTF8;
			Console.WriteLine ("URL: " + url);
			client.DownloadDataCompleted +=  (object s, DownloadDataCompletedEventArgs e) => {
				if (e.Error == null) {
					data = e.Result;
					var libraryPath = ELSADatabaseService.LibraryPath;
					var localFile = dbFilename.Replace("_E","");
                    Console.WriteLine("Localfile" + localFile);
					var path = Path.Combine (libraryPath, localFile);
					Console.WriteLine ("done. {0} bytes received;", data.Length);

					ByteArrayToFile (path, data);
					Console.WriteLine (string.Format ("{0} written", path));
					resultCallback.Execute (true);
				} else {
					Console.WriteLine (e.Error.Message);
					resultCallback.Execute (false);
				}
			};
			Console.Out.WriteLine ("Download mandant: " + mandant.Name);
			return client.DownloadDataTaskAsync (new Uri (url));
		}

		/// <summary>
		/// Resolves both paths and requires a prefix match against the base plus a trailing
		/// separator. For example, with base "/data/lib", "/data/lib/../x" resolves to "/data/x"
		/// and is rejected, and "/data/lib2/x" does not match "/data/lib/". An empty base means the
		/// current directory.
		/// </summary>
		static bool IsInsideFolder(string baseFolder, string path)
		{
			string fullBase = Path.GetFullPath (string.IsNullOrEmpty (baseFolder) ? "." : baseFolder);
			fullBase = fullBase.TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string fullPath = Path.GetFullPath (path);
			return fullPath.StartsWith (fullBase, StringComparison.Ordinal);
		}

		/// <summary>
		/// Creates one upload task per Mandant whose database reports changes; the list capacity is
		/// only a size hint.
		/// </summary>
		List<Task<WebResponse>> createUploadTasks(List<Mandant> mandanten) {
			List<Task<WebResponse>> uploadTasks = new List<Task<WebResponse>> (mandanten.Count);
			foreach (Mandant mandant in mandanten) {
				if (new ELSADatabaseService ( mandant ).HasChanges()) {
					Task<WebResponse> uploadTask = UploadDatabaseTask (mandant);
					if (uploadTask != null) {
						uploadTasks.Add (uploadTask);
					}
				}
			}
			return uploadTasks;
		}

		/// <summary>
		/// Creates one download task per Mandant in the last parsed list; each per-Mandant callback
		/// only logs its outcome.
		/// </summary>
		List<Task<byte[]>> createDownloadTasks() {
			List<Task<byte[]>> downloadTasks = new List<Task<byte[]>> (_databaseReferences.Count);
			foreach (Mandant mandant in _databaseReferences) {
				Command<bool> resultCallback = new Command<bool> ((bool Success) => {
					System.Console.WriteLine("Success: "+Success.ToString());
				});
				Task<byte[]> downloadTask = DownloadDatabaseTask (mandant, resultCallback);
				if (downloadTask != null) {
					downloadTasks.Add (downloadTask);
				}
			}
			return downloadTasks;
		}

		/// <summary>
		/// Creates or overwrites the file with the given bytes. Any exception is logged and turns
		/// into false; the download handler does not check this result.
		/// </summary>
		public bool ByteArrayToFile(string _FileName, byte[] _ByteArray)
		{
			try
			{
				using (System.IO.FileStream _FileStream =new System.IO.FileStream(_FileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
				{
					// Writes a block of bytes to this stream using data from
					// a byte array.
					_FileStream.Write(_ByteArray, 0, _ByteArray.Length);
				}

				return true;
			}
			catch (Exception _Exception)
			{
				// Error
				Console.WriteLine("Exception caught in process: {0}", _Exception.ToString());
			}

			// error occured, return false
			return false;
		}
	}
}
