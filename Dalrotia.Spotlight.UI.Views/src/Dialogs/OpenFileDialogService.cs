/*
 * Wraps a Windows Forms OpenFileDialog behind IOpenFileDialog. The settable properties are copied
 * into a new dialog on each ShowDialog call. The chosen FileName and FileNames are copied back
 * afterwards, whatever the outcome. The DialogResult becomes true, false or null, and any
 * exception is logged and reported as false.
 */
namespace Dalrotia.Spotlight.UI.Views.Dialogs
{
    using System;
	using System.IO;
	using System.Windows.Forms;
	using Dalrotia.Spotlight.Common.Utils;
	using Dalrotia.Spotlight.Common.Utils.Logging;
	using Dalrotia.Spotlight.UI.Common.Interfaces;
	using DryIocAttributes;
	using Serilog;

	[ExportEx(typeof(IOpenFileDialog), IfAlreadyExported.AppendNotKeyed), TransientReuse]
	public class OpenFileDialogService : IOpenFileDialog
	{
		private readonly IEnvironment _environment;

		public OpenFileDialogService(IEnvironment environment)
		{
			_environment = environment;
		}

		public bool ValidateNames { get; set; } = true;
		public bool CheckPathExists { get; set; } = true;
		public bool CheckFileExists { get; set; }
		public bool MultiSelect { get; set; }
		public string Filter { get; set; }
		public string FileName { get; set; } = string.Empty;
		public string[] FileNames { get; private set; }
		public bool KeepLastPath { get; set; }

		/// <summary>
		/// Directory of the first selected file from the previous call, held per instance. The
		/// class is registered as transient, so each resolved instance starts empty.
		/// </summary>
		private string _lastPath;
		private readonly ILogger _logger = LoggerFactory.GetLogger<OpenFileDialogService>();

		public bool? ShowDialog()
		{
			try
			{
				using var openFileDialog = new OpenFileDialog
									{
										ValidateNames = ValidateNames,
										CheckPathExists = CheckPathExists,
										CheckFileExists = CheckFileExists,
										Multiselect = MultiSelect,
										FileName = FileName,
										Filter = Filter
									};

				// With KeepLastPath off, or before any file has been picked, the dialog opens in
				// the user's Personal folder.
				if (KeepLastPath && !string.IsNullOrEmpty(_lastPath))
				{
					openFileDialog.InitialDirectory = _lastPath;
				}
				else
				{
					openFileDialog.InitialDirectory = _environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}

				try
				{
					var dialogResult = openFileDialog.ShowDialog();
					switch (dialogResult)
					{
						case DialogResult.OK:
						case DialogResult.Yes:
							return true;
						case DialogResult.Cancel:
						case DialogResult.Abort:
						case DialogResult.Ignore:
						case DialogResult.Retry:
						case DialogResult.No:
							return false;
					}

					// Any result not listed, for example DialogResult.None, maps to null.
					return null;
				}
				finally
				{
					// Runs on every return path, so the last directory and selected names are
					// updated even after a cancel.
					if (openFileDialog.FileNames.Length > 0 && !string.IsNullOrWhiteSpace(openFileDialog.FileNames[0]))
					{
						_lastPath = Path.GetDirectoryName(openFileDialog.FileNames[0]);
					}

					FileNames = openFileDialog.FileNames;
					FileName = openFileDialog.FileName;
				}
			}
			catch (Exception e)
			{
				_logger.Error(e, "Unable to show open file dialog: {Message}", e.Message);
				// Failures are logged and returned as false, the same value a cancel gives.
				return false;
			}
		}
	}
}
