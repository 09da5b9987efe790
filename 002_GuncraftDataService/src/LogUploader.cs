/// <summary>
/// Gzips the session log and uploads it asynchronously, showing progress on an ErrorDialog and
/// closing that dialog when finished. SendReport stores the dialog and a WebClient in static fields
/// that the progress and completion handlers read later, so a second SendReport call replaces what
/// those handlers use. If the first upload completes without error and the session config marks
/// this instance as host, the completion handler also compresses GameState2.PendingText and uploads
/// it through the same client. Any failure is logged, reported in a message box and ends with the
/// dialog closed.
/// </summary>
internal sealed class LogUploader
{
	private static readonly System.Uri uploadUri;

	private static ErrorDialog dialog;

	private static System.Net.WebClient client;

	/// <summary>
	/// Set just before the second upload starts and never cleared in this class. So the second file
	/// is sent at most once per process, and its own completion takes the branch that only closes
	/// the dialog.
	/// </summary>
	private static bool retried;

	static LogUploader()
	{
		LogUploader.uploadUri = new System.Uri(ResourceStrings.ResolveString(474076908));
	}

	/// <summary>
	/// Returns false instead of throwing when opening, reading or compressing fails, and the
	/// finally block still closes whatever was opened. The gzip stream is closed first so it writes
	/// its remaining compressed data before the output file is closed.
	/// </summary>
	internal static bool CompressFile(string sourcePath, string targetPath)
	{
		System.IO.FileStream inputStream = null;
		System.IO.FileStream outputStream = null;
		Ionic.Zlib.GZipStream gZipStream = null;
		try
		{
			try
			{
				inputStream = System.IO.File.Open(sourcePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
				outputStream = System.IO.File.Open(targetPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
				gZipStream = new Ionic.Zlib.GZipStream(outputStream, Ionic.Zlib.CompressionMode.Compress, Ionic.Zlib.CompressionLevel.Default, false);
				byte[] buffer = new byte[1024];

				int read;
				// Copies in 1024-byte chunks until Read returns 0 at end of file.
				while ((read = inputStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					gZipStream.Write(buffer, 0, read);
				}
			}
			catch (System.Exception)
			{
				return false;
			}
		}
		finally
		{
			if (gZipStream != null)
			{
				gZipStream.Close();
			}
			if (outputStream != null)
			{
				outputStream.Close();
			}
			if (inputStream != null)
			{
				inputStream.Close();
			}
		}
		return true;
	}

	internal static void SendReport(ErrorDialog form)
	{
		LogUploader.dialog = form;
		try
		{
			string path = GameState2.SessionLogPath;
			string directoryName = System.IO.Path.GetDirectoryName(path);
			string[] strArrays = new string[] { GameSession.GetPreferredName(), ResourceStrings.ResolveString(474076829), null, null, null, null };
			System.DateTime now = System.DateTime.Now;
			strArrays[2] = now.Ticks.ToString();
			strArrays[3] = ResourceStrings.ResolveString(474076829);
			strArrays[4] = System.IO.Path.GetFileName(path);
			strArrays[5] = ResourceStrings.ResolveString(474076837);
			// The compressed copy goes next to the log. Its name joins the preferred name, a
			// resolved string, the current tick count, the same string, the log's file name and a
			// resolved suffix; the tick count gives each report a different name.
			string str3 = System.IO.Path.Combine(directoryName, string.Concat(strArrays));
			LogUploader.client = new System.Net.WebClient()
			{
				UseDefaultCredentials = true
			};
			// The handlers are attached before the upload starts so no event from it is missed.
			LogUploader.client.UploadProgressChanged += new System.Net.UploadProgressChangedEventHandler(LogUploader.OnUploadProgressChanged);
			LogUploader.client.UploadFileCompleted += new System.Net.UploadFileCompletedEventHandler(LogUploader.OnUploadCompleted);
			if (!LogUploader.CompressFile(path, str3))
			{
				// A failed compression becomes an exception so it takes the same log, message and
				// close path as any other error.
				throw new System.IO.IOException();
			}
			LogUploader.client.UploadFileAsync(LogUploader.uploadUri, ResourceStrings.ResolveString(474076847), str3);
		}
		catch (System.Exception exception)
		{
			GameState2.Log.BufferError(exception);
			System.Windows.Forms.MessageBox.Show(ResourceStrings2.bsy());
			LogUploader.dialog.Close();
		}
	}

	private static void OnUploadCompleted(object sender, System.Net.UploadFileCompletedEventArgs args)
	{
		// On an upload error the dialog is closed and the second file is not tried.
		if (args.Error != null)
		{
			GameState2.Log.BufferError(args.Error);
			System.Windows.Forms.MessageBox.Show(ResourceStrings2.bsy());
			LogUploader.dialog.Close();
			return;
		}
		if (GameContext.Session != null && GameContext.Session.Config.IsHost && !LogUploader.retried)
		{
			try
			{
				string path = GameState2.PendingText;
				string directoryName = System.IO.Path.GetDirectoryName(path);
				string[] strArrays = new string[] { GameSession.GetPreferredName(), ResourceStrings.ResolveString(474076829), null, null, null, null };
				System.DateTime now = System.DateTime.Now;
				strArrays[2] = now.Ticks.ToString();
				strArrays[3] = ResourceStrings.ResolveString(474076829);
				strArrays[4] = System.IO.Path.GetFileName(path);
				strArrays[5] = ResourceStrings.ResolveString(474076837);
				string str3 = System.IO.Path.Combine(directoryName, string.Concat(strArrays));
				LogUploader.retried = true;
				if (!LogUploader.CompressFile(path, str3))
				{
					throw new System.IO.IOException();
				}
				LogUploader.client.UploadFileAsync(LogUploader.uploadUri, ResourceStrings.ResolveString(474076847), str3);
			}
			catch (System.Exception exception)
			{
				GameState2.Log.BufferError(exception);
				System.Windows.Forms.MessageBox.Show(ResourceStrings2.bsy());
				LogUploader.dialog.Close();
			}
		}
		else
		{
			LogUploader.dialog.Close();
		}
	}

	private static void OnUploadProgressChanged(object sender, System.Net.UploadProgressChangedEventArgs args)
	{
		// ProgressPercentage runs from 0 to 100 and is assigned straight to the bar's Value.
		LogUploader.dialog.GetProgressBar().Value = args.ProgressPercentage;
	}
}
