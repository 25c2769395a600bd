/*
 * Downloads one file to disk through a WebRequest, showing progress on an optional label and
 * progress bar, and returns the number of bytes written. DownloadFile takes the expected size in
 * bytes and passes it to DownloadFile_http in kilobytes, where it only drives the progress
 * percentage. The cache policy depends on whether this is the first access. Every failure is
 * logged, optionally shown, and reported as zero bytes.
 */
using System;
using Microsoft.VisualBasic;
using System.IO;
using System.Net;
using System.Windows.Forms;
using SPB;
using System.Net.Cache;

namespace LibDownloadRenrorix
{

	// ------------------------------------------------------------------------------------------
	// ClassNet
	// ------------------------------------------------------------------------------------------
	public class ClassNet
	{
		//
		// Costruttore (presente solo x avere documentazione funz.)
		//
		public ClassNet()
		{
		}


		// ------------------------------------------------------------------------------------------
		// DownloadFile
		// Ritorna i bytes letti
		// ------------------------------------------------------------------------------------------
		public static int DownloadFile(string remoteFilename, string localFilename, Label lbldesc, SmoothProgressBar pbar, int bytesAttesi, bool firstTime, bool showMsgErr)
		{
			// Integer division truncates: 350172 expected bytes become 341 KB, and anything under
			// 1024 bytes becomes 0, which keeps the bar at 0 while reading.
			return DownloadFile_http(remoteFilename, localFilename, lbldesc, pbar, bytesAttesi / 1024, firstTime, showMsgErr);
		}


		// ------------------------------------------------------------------------------------------
		// DownloadFile_http
		// Ritorna i bytes letti
		// ------------------------------------------------------------------------------------------
		public static int DownloadFile_http(string remoteFilename, string localFilename, Label lbldesc, SmoothProgressBar pbar, int kbytesAttesi, bool firstTime, bool showMsgErr)
		{
			string ftp_usr = "";
			string ftp_pass = "";
			ftp_usr = "<FTP_USER>";
			ftp_pass = "<FTP_PASSWORD>";

			int TotalBytesRead = 0;

			Stream remoteStream = null;
			Stream localStream = null;
			WebResponse response = null;
			try {
				//
				// Oggetto x scarico
				//
				WebRequest Request = WebRequest.Create(remoteFilename);

				//
				// Setup progress bar
				//
				if (pbar != null)
					pbar.Maximum = 100;
				if (pbar != null)
					pbar.Minimum = 0;

				if (Request != null) {
					// WebRequest.Create chose the protocol from the URI scheme; these credentials
					// are attached to that request.
					Request.Credentials = new NetworkCredential(ftp_usr, ftp_pass);

					//
					// Evita problemi di chace e ritorna sui file
					//
					RequestCachePolicy o_policy = default(RequestCachePolicy);
					// The first access uses NoCacheNoStore, which fetches from the server and
					// stores nothing. Later calls follow the default HTTP cache rules.
					if (firstTime) {
						//
						// Primo accesso
						//
						o_policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
					} else {
						o_policy = new HttpRequestCachePolicy(HttpRequestCacheLevel.Default);
					}
					Request.CachePolicy = o_policy;

					//
					// GetResponse
					//
					Safe.Control.Text("GetResponse ..." + ClassUpdate.GetServerName(remoteFilename), lbldesc);
					// Blocks until the server answers and throws on failure, which sends control
					// to the catch.
					response = Request.GetResponse();

					if (response != null) {
						Safe.Control.Text("GetResponseStream ...", lbldesc);
						remoteStream = response.GetResponseStream();

						// File.Create on the next step overwrites any file already at
						// localFilename.
						Safe.Control.Text("Creating local file ...", lbldesc);

						//
						// Create local file
						//
						localStream = File.Create(localFilename);

						//
						// Write the remote file to the local file
						//
						byte[] buffer = new byte[1024];
						int bytesRead = 0;
						// do while
						do {
							// The label shows bytes read so far, converted to KB and rounded.
							Safe.Control.Text("Reading bytes ... " + Strings.Format(TotalBytesRead / 1024d, "0") + " Kb", lbldesc);

							//
							// Calcola perc. progress bar
							//
							double p = 0;
							if (kbytesAttesi != 0) {
								// Example: after 174080 bytes, 174080/1024 = 170, 100*170 = 17000,
								// and 17000/341 ≈ 49.85, which rounds to 50.
								p = (double)(100 * (int)System.Math.Round(((double)TotalBytesRead / 1024))) / kbytesAttesi;
							} else {
								p = 0;
							}
							if (pbar != null)
								pbar.Value = (int)System.Math.Round(p);

							//
							// Read and write buffer
							//
							bytesRead = remoteStream.Read(buffer, 0, buffer.Length);
							// Read can return fewer than 1024 bytes, so only bytesRead bytes are
							// written. A return of 0 marks the end of the stream; after a
							// zero-length write it ends the loop.
							localStream.Write(buffer, 0, bytesRead);

							TotalBytesRead += bytesRead;
						} while (!(bytesRead <= 0));
					}
				}
				// If the request or the response is null, no transfer happens and the result is 0.
				return TotalBytesRead;

			} catch (Exception ex) {
				// Any failure reports 0, even when some bytes were already written.
				TotalBytesRead = 0;
				ClassLog.Addtext("\r\n" + "DownloadFile" + ": " + ex.Message + "\r\n" + "\r\n" + "Remote file" + ": " + remoteFilename + "\r\n" + "\r\n" + "Local file" + ": " + localFilename + "\r\n");
				if (showMsgErr) {
					MessageBox.Show(ex.Message + "\r\n" + "\r\n" + "Remote file" + ": " + remoteFilename + "\r\n" + "\r\n" + "Local file" + ": " + localFilename, "DownloadFile" + ": " + remoteFilename + " ...", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} finally {
				// Runs after both success and failure: it fills the bar to 100 and closes the
				// response and both streams. Errors here are ignored, so they never replace the
				// returned count.
				try {
					if (pbar != null)
						pbar.Value = 100;
					if (response != null)
						response.Close();
					if (remoteStream != null)
						remoteStream.Close();
					if (localStream != null)
						localStream.Close();
				} catch (Exception ex) {
				}
			}
			return TotalBytesRead;
		}


	}
}
