using System;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ComponentPro
{
	public partial class Progress : Form, IProgress
	{
		/// <summary>
		/// Builds the progress window for one run; the options come in already parsed and are only
		/// read here.
		/// </summary>
		public Progress(InstallerParameters parameters)
		{
			InitializeComponent();
			this.parameters = parameters;
		}

		// Class data members
		int taskCount;
		private InstallerParameters parameters;
		bool isClosed;
		int completeTaskCount;
		bool cancel;
		int tasksCount;
		int completeTasksCount;
		bool installingToolboxes;

		/// <summary>
		/// Closing while work is still running asks to confirm. On yes, the window hides and waits
		/// until every worker has counted itself done, so no worker reports to a form that is gone.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// Return if clearing thread
			if (isClosed)
				return;

			// Display a question to cancel installation if not complete
			if (completeTaskCount < taskCount &&
				MessageBox.Show("An installation task is still in progress. Are you sure you want to cancel this installation?",
						"ComponentPro Installer", MessageBoxButtons.YesNo) == DialogResult.No)
			{
				// Cancelling the event keeps the form open and the work going.
				e.Cancel = true;
			}
			else
			{
				// Cancel all threads
				cancel = true;

				// Clear the thread
				this.Hide();
				// A close that the toolbox work's message pumping takes in on this thread cannot wait
				// for that work here: the form stays hidden, and AddToolboxes closes it when done.
				if (installingToolboxes)
				{
					e.Cancel = true;
					return;
				}
				// Set during the wait so that the Close a finishing worker posts back returns
				// early here instead of asking the question again.
				isClosed = true;
				while (completeTaskCount < taskCount)
					Thread.Sleep(50);
				isClosed = false;
			}

			base.OnClosing(e);
		}
		/// <summary>
		/// Queues at most one help worker per help viewer. 2005 and 2008 share one worker, as do
		/// 2012 and 2013, so listing both versions still adds it only once. Version strings not
		/// listed below are ignored.
		/// </summary>
		private void AddHelps(IList<InstallerWorker> workers)
		{
			// Return if integrate status is not specifed
			if (parameters.IntegrateHelps == IntegrationStatus.None)
				return;

			// Check the help version specified in the args
			for (int i = 0; i < parameters.HelpVersions.Length; i++)
			{
				switch (parameters.HelpVersions[i])
				{
					// Check if Visual Studio 2010
					case "2010":
						// Add a worker to integrate the help content
						if (workers.IndexOf(Ide.VS2010Helps) == -1)
							workers.Add(Ide.VS2010Helps);
						break;

					// Check if Visual Studio 2005 and 2008
					case "2005":
					case "2008":
						// Add a worker to integrate the help content
						if (workers.IndexOf(Ide.InstallHelpViewer20058) == -1)
							workers.Add(Ide.InstallHelpViewer20058);
						break;

					// Check if Visual Studio 2012 or 2013
					case "2012":
					case "2013":
						// Add a worker to integrate the help content
						if (workers.IndexOf(Ide.VS2012and2013Helps) == -1)
							workers.Add(Ide.VS2012and2013Helps);
						break;

					// Check if Visual Studio 2015
					case "2015":
						// Add a worker to integrate the help content
						if (workers.IndexOf(Ide.VS2015and2017Helps) == -1)
							workers.Add(Ide.VS2015and2017Helps);
						break;
				}
			}
		}

		/// <summary>
		/// Help workers start on their own threads first. The toolbox work then runs on this UI
		/// thread and blocks it until it returns.
		/// </summary>
		protected override void OnShown(System.EventArgs e)
		{
			base.OnShown(e);

			// Create the list that would help integrate the help and toolboxes
			IList<InstallerWorker> workers = new List<InstallerWorker>();

			// Add all supporting help list
			AddHelps(workers);

			// Start the tasks
			DoWork(workers);

			// Now install the toolboxes
			AddToolboxes();
		}

		/// <summary>
		/// The toolbox work counts as one more task. Whichever of this and the help workers
		/// finishes last closes the form.
		/// </summary>
		private void AddToolboxes()
		{
			// Return if integrate status is not specifed
			if (parameters.IntegrateToolboxes == IntegrationStatus.None)
				return;

			// The toolbox task was already counted in DoWork

			// Beging install
			installingToolboxes = true;
			ToolBoxInstaller.InstallToolboxes(this, parameters);
			installingToolboxes = false;

			// Complete task and close
			// With no help workers this makes 1 == 1, so the form closes as soon as the toolboxes
			// are done.
			if (Interlocked.Increment(ref completeTaskCount) == taskCount)
				this.Close();
		}

		/// <summary>
		/// Starts one thread per worker. The task count is set from the list, plus the toolbox task,
		/// before any thread starts, so a fast worker cannot compare its count against a total that is still growing.
		/// </summary>
		private void DoWork(IList<InstallerWorker> workers)
		{
			// Inialize
			taskCount = workers.Count + (parameters.IntegrateToolboxes == IntegrationStatus.None ? 0 : 1);
			InstallWorkerInfo[] workosInfo = new InstallWorkerInfo[workers.Count];

			// Loop through all workers and run
			for (int i = 0; i < workers.Count; i++)
			{
				// Create info
				workosInfo[i] = new InstallWorkerInfo();

				// Set the worker
				workosInfo[i].worker = workers[i];

				// Set parameterized invoker
				ParameterizedThreadStart invoker = delegate(object state)
				{
					InstallWorkerInfo info = (InstallWorkerInfo)state;

					// Start the worker
					info.worker(this, parameters);

					// Complete task and close
					// This runs on a worker thread, so Close is posted to the UI thread rather
					// than called here.
					if (Interlocked.Increment(ref completeTaskCount) == taskCount)
						this.BeginInvoke((ThreadStart)Close);
				};

				// Start
				Thread t = new Thread(invoker);
				t.Start(workosInfo[i]);
			}
		}

		/// <summary>
		/// May be called from any thread; the text is posted to the UI thread and the caller does
		/// not wait.
		/// </summary>
		void IProgress.SetStatus(string str)
		{
			UpdateStatusTextDelegate updateText = new UpdateStatusTextDelegate(UpdateStatusText);
			BeginInvoke(updateText, new object[] { str });
		}

		/// <summary>
		/// Adds to the total that the progress bar is measured against. Each worker adds its own
		/// share once it knows its size.
		/// </summary>
		void IProgress.AddTasks(int count)
		{
			// Add the number of tasks
			tasksCount += count;
		}

		void IProgress.CompleteTask(int count)
		{
			// Increment the task count
			completeTasksCount += count;
			// Posts to the UI thread, so the worker goes on without waiting for the bar.
			BeginInvoke(new UpdateProgressDelegate(UpdateProgress));
		}

		/// <summary>
		/// Example: 3 of 8 done gives 300 / 8 = 37 percent. The Min keeps extra completions from
		/// going past 100. With no tasks announced yet, the bar is left alone.
		/// </summary>
		private void UpdateProgress()
		{
			// Set the progress as completed
			if (tasksCount > 0)
				progressBar.Value = Math.Min(((completeTasksCount * 100) / tasksCount), 100);
		}
		private void UpdateStatusText(string str)
		{
			// Add the string to the list and update the scroll position
			lsb.Items.Add(str);
			lsb.TopIndex = lsb.Items.Count - 1;
			// Redraws the list so the new line is drawn even while the UI thread is busy with
			// toolbox work.
			lsb.Update();
		}

		/// <summary>
		/// Help workers check this flag between items to stop early. It is set when the user
		/// confirms closing.
		/// </summary>
		public bool Cancel
		{
			// Get and set the cancel flag
			get { return cancel; }
			set { cancel = value; }
		}
	}

	// Information passed to an installer worker thread
	class InstallWorkerInfo
	{
		public InstallerWorker worker;
		public bool completed;
	}
}
