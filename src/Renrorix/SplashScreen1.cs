/*
 * Runs the splash screen's startup work when the form loads. The load handler starts logging,
 * fills the labels from assembly information, and then checks for other running processes named
 * Renrorix. If it finds any, it waits on the UI thread until they exit or time out, and records
 * the result in ClassProcess.IsOk. Only after that does it queue a pool-thread task that hides the
 * form about five seconds later.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.VisualBasic;
using System.IO;
using Microsoft.VisualBasic.ApplicationServices;
using Microsoft.VisualBasic.Devices;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;


namespace Renrorix
{
	public sealed partial class SplashScreen1 : Form
	{

		public SplashScreen1()
		{
			this.Load += SplashScreen1_Load;
			InitializeComponent();
		}


		private void SplashScreen1_Load(System.Object sender, System.EventArgs e)
		{

			try
			{

				this.MainLayoutPanel.Dock = DockStyle.Fill;
				this.DetailsLayoutPanel.Dock = DockStyle.Fill;


				// Logging must be initialised before any printFile call. The two library log
				// delegates then send their output to the same log file.
				Log.InitLog();
				LibM5Display.usrM5Display.log.Stampa = Log.printFile;
				LibDownloadRenrorix.LogMain.Stampa = Log.printFile;

				Log.printFile("SplashScreen1_Load: start");


				// Set up the dialog text at runtime according to the application's assembly information.

				if (My.MyProject.Application.Info.Title != "")
				{
					this.ApplicationTitle.Text = My.MyProject.Application.Info.Title;
				}
				else
				{
					this.ApplicationTitle.Text = System.IO.Path.GetFileNameWithoutExtension(My.MyProject.Application.Info.AssemblyName);
				}

				Log.printFile("ApplicationTitle: " + this.ApplicationTitle.Text);

				this.Version.Text = System.String.Format(this.Version.Text, My.MyProject.Application.Info.Version.Major, My.MyProject.Application.Info.Version.Minor, My.MyProject.Application.Info.Version.Build, My.MyProject.Application.Info.Version.Revision);
				this.Copyright.Text = My.MyProject.Application.Info.Copyright;

				// This replaces the title set from assembly information above, so that earlier
				// value only reaches the log.
				this.ApplicationTitle.Text = DialogAbout.GetAppName();

				Log.printFile("Version: " + this.Version.Text);
				Log.printFile("Copyright: " + this.Copyright.Text);

				ControllaIstanza();

				// This is queued after ControllaIstanza returns, so the five-second hide countdown
				// starts only once any waiting has finished.
				ThreadPool.QueueUserWorkItem(NascondiTh);

			}
			catch (Exception ex)
			{
				Log.printFile("SplashScreen1_Load: error: " + ex.Message);

			}
			finally
			{
				Log.printFile("SplashScreen1_Load: end");
			}

		}


		private void NascondiTh(Object o)
		{


			Stopwatch sw = new Stopwatch();

			try
			{

				Log.printFile("NascondiTh: start");

				sw.Reset();
				sw.Start();

				// Polls every 50 ms until 5000 ms have elapsed.
				while (true)
				{
					if (sw.Elapsed.TotalMilliseconds >= 5000)
						break;
					Thread.Sleep(50);
				}

				LibM5.Safe.Form.Hide(this);

			}
			catch (Exception ex)
			{

			}
			finally
			{
				Log.printFile("NascondiTh: end " + sw.Elapsed.TotalMilliseconds.ToString("0.0") + " ms");
			}

		}//NascondiTh



		private List<Process> GetListProcessRenrorixActive()
		{

			List<Process> l = null;
			List<Process> found;
			Process[] processes;
			try
			{

				found = new List<Process>();
				processes = Process.GetProcesses();
				for (var i = 0; i <= processes.Length - 1; i++)
				{
					// The name is upper-cased before comparison, so the match ignores case. The
					// current process is excluded by Id.
					if (processes[i].ProcessName.ToUpper() == "RENRORIX" && Process.GetCurrentProcess().Id != processes[i].Id)
					{
						found.Add(processes[i]);
					}
				}
				l = found;

			}
			catch (Exception ex)
			{

				MessageBox.Show(ex.Message, "GetListProcessRenrorixActive", MessageBoxButtons.OK, MessageBoxIcon.Error);

			}

			return l;

		}//GetListProcessRenrorixActive

		private bool ControllaIstanza()
		{

			bool xReturn = default;

			try
			{

				Log.printFile("ControllaIstanza start");

				List<Process> l = new List<Process>();

				Log.printFile("GetListProcessRenrorixActive ...");
				l = GetListProcessRenrorixActive();
				Log.printFile("GetListProcessRenrorixActive n=" + l.Count.ToString());

				if (l.Count == 0)
				{

					ClassProcess.IsOk = true;
				}
				else
				{

					// Each other instance gets up to 1 s from WaitForExit, then up to 6 s from
					// waitms. The waitms step stops early once no instance remains, so two
					// instances can take about 14 s at most.
					for (var i = 0; i <= l.Count - 1; i++)
					{

						this.Copyright.Text = "Wait ...";
						this.Copyright.Invalidate();
						Log.printFile("Wait ... 1 sec");
						l[i].WaitForExit(1000);

						waitms(6000, "ControllaIstanza " + i.ToString());

					}


					// The list is rebuilt after waiting, so IsOk is true only if no other instance
					// is still running.
					l = GetListProcessRenrorixActive();
					if (l.Count == 0)
					{
						ClassProcess.IsOk = true;
					}
					else
					{
						ClassProcess.IsOk = false;
					}

				}




			}
			catch (Exception ex)
			{

				MessageBox.Show(ex.Message, "ControllaIstanza", MessageBoxButtons.OK, MessageBoxIcon.Error);

			}
			finally
			{
				// SplitterOn is set in finally, so it becomes true even when the check throws.
				ClassProcess.SplitterOn = true;
				Log.printFile("ControllaIstanza end");
			}

			return xReturn;

		}//ControllaIstanza

		private void waitms(int ms, string desc)
		{

			Stopwatch sw = new Stopwatch();
			double dwait = default;


			try
			{
				dwait = 0;
				sw.Reset();
				sw.Start();

				Log.printFile("Wait " + ms.ToString() + " ms ... " + desc);

				while (true)
				{

					if (GetListProcessRenrorixActive().Count == 0)
						break;

					// This is the remaining time in seconds, clamped at zero. For example, ms=6000
					// with 4200 ms elapsed gives 1.8, shown as "1.8 sec".
					dwait = ((double)ms - sw.Elapsed.TotalMilliseconds) / 1000;
					if (dwait < 0)
						dwait = 0;

					this.Copyright.Text = dwait.ToString("0.0") + " sec";
					this.Copyright.Invalidate();

					if (sw.Elapsed.TotalMilliseconds >= ms)
						break;
					Thread.Sleep(30);
					// The loop runs on the UI thread, so DoEvents lets the countdown label repaint
					// between polls.
					Application.DoEvents();
				}

			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "waitms", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// The countdown text is cleared however the wait ends.
				this.Copyright.Text = "";
				Log.printFile("Wait " + ms.ToString() + " ms elapsed: " + sw.Elapsed.TotalMilliseconds.ToString("0.0") + " ms");
			}

		}//waitms



	}
}
