/*
 * Pairs a download-or-edit choice with a plain bundle of progress bar, label, counters and
 * completion flag for modal download progress.
 */
using System.Windows.Forms;

namespace PelteMex.DesignerCore.Dashboard
{
	public enum DownloadEditResponse
	{
		Download = 0,
		Edit = 1,
	}

	public struct DownloadModalProgress
	{
		public ProgressBar meter;
		public Label meterInfo;
		public int value;
		public int max;
		public int state;
		public bool completed;
	}
}
