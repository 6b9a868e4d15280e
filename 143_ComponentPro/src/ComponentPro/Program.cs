using System;
using System.Windows.Forms;
using EnvDTE;
using EnvDTE80;

namespace ComponentPro
{
	public class Program
	{
        /// <summary>
        /// Show error if the syntax is wrong
        /// </summary>
        static void ShowErrorSyntax()
        {
            string[] args = Environment.GetCommandLineArgs();

            MessageBox.Show("Syntax invalid!", "Toolbox Installer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// COM calls into Visual Studio from this thread need a single-threaded apartment.
        /// </summary>
        [STAThread]
		public static void Main(string[] arguments)
		{
			InstallerParameters parameters = new InstallerParameters(arguments);

			// Show usage help if there are no valid args
			if (parameters.IntegrateToolboxes == IntegrationStatus.None &&
				parameters.IntegrateHelps == IntegrationStatus.None)
			{
				// The program only runs when a toolbox or help action is given. Version lists
				// alone do nothing.
				ShowErrorSyntax();
				return;
			}

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			Application.Run(new Progress(parameters));
		}

		/// <summary>
		/// An IProgress that ignores every report, so installer code can run without the window.
		/// </summary>
		class DummyProgress : IProgress
		{
			// Class data members
			bool cancel;
			/// <summary>
			/// Update the status string
			/// </summary>
			/// <param name="str">The status string</param>
			void IProgress.SetStatus(string str)
			{
			}

			/// <summary>
			/// Add the task count
			/// </summary>
			/// <param name="count">Add the task count</param>
			void IProgress.AddTasks(int count)
			{
			}

			/// <summary>
			/// Complete a task
			/// </summary>
			void IProgress.CompleteTask(int count)
			{
			}

			/// <summary>
			/// The cancel flag
			/// </summary>
			public bool Cancel
			{
				get { return cancel; }
				set { cancel = value; }
			}
		}
	}
}
