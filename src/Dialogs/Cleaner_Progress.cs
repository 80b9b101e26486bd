/*
 * Shows a progress window that cleans project files on a background worker and displays the
 * current status line while the clean runs. The caller uses one of two data constructors to pick
 * either a list of project files or a single project path. The worker starts on the form's first
 * paint, so the window is visible before the work begins. Status text flows from the clean routine
 * through the worker's callback and update event into the file name label. The form closes itself
 * when the worker reports that it has finished.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using PelteMex.Core;
using PelteMex.AppManager;


namespace PelteMex.Dialogs
{
	public class Cleaner_Progress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label fileName;
		private System.ComponentModel.Container components = null;

		private CleanerThread	_worker;
		private bool _firstPaint = false;

		/// <summary>
		/// Runs the project clean inside a Worker at the given thread priority; only one of
		/// _projFiles or _projPath is set, depending on the constructor used.
		/// </summary>
		private class CleanerThread : Worker
		{
			private AppMngr _appMngr;			
			private string[] _projFiles;
			private string _projPath;

			public CleanerThread(ThreadPriority priority, AppMngr appMngr, 
                string[] projFiles):base(priority)
			{
				_appMngr = appMngr;	
				_projFiles = projFiles;
			}

			public CleanerThread(ThreadPriority priority, AppMngr appMngr, string path)
				:base(priority)
			{
				_appMngr = appMngr;
				_projPath = path;
			}

			protected override void DoWork()
			{
				// A non-empty path takes precedence; otherwise the file list set by the other
				// constructor is cleaned.
				if(!string.IsNullOrEmpty(_projPath))
				{
                    ProjectSys.MpsManager.CleanProjectFile(_appMngr, new ProjectSys.MpsManager(),
                        _projPath, true, true, "\\cleaner.log", true, 
                        new ProjectSys.CleanProjectCallback(CleanProjectCallback));     				
				}
				else
				{
                    ProjectSys.MpsManager.CleanProjectFile(_appMngr, new ProjectSys.MpsManager(), 
                        _projFiles, true, true, "\\cleaner.log", true,
                        new ProjectSys.CleanProjectCallback(CleanProjectCallback));                    
				}

				// The base work runs only after the clean call has returned.
				base.DoWork ();
			}

            /// <summary>
            /// Forwards each status and percentage from the clean routine to WorkUpdate
            /// subscribers.
            /// </summary>
            private void CleanProjectCallback(string status, int percentage)
            {
                SendWorkUpdateEvent(status, percentage);
            }                        
		}

		public Cleaner_Progress()
		{	
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		public Cleaner_Progress(AppMngr appMngr, string[] projFiles)
			: this()
		{	
			_worker = new CleanerThread(ThreadPriority.Normal, appMngr, projFiles);
			_worker.WorkUpdate += new Worker.WorkUpdateHandler(_worker_WorkUpdate);
			_worker.WorkFinished += new Worker.WorkDoneHandler(_worker_WorkFinished);
		}

		public Cleaner_Progress(AppMngr appMngr, string path)
			: this()
		{
			_worker = new CleanerThread(ThreadPriority.Normal, appMngr, path);
			_worker.WorkUpdate += new Worker.WorkUpdateHandler(_worker_WorkUpdate);
			_worker.WorkFinished += new Worker.WorkDoneHandler(_worker_WorkFinished);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// OnPaint runs on every repaint, so this flag makes the worker start only once.
			if (!_firstPaint)
			{
				_firstPaint = true;
				_worker.Start();
			}
		}

		/// <summary>
		/// Only the status text is shown; the percentage is ignored.
		/// </summary>
		private void _worker_WorkUpdate(string status, int percentage)
		{			
			// Modify file name so displayed text is truncated.
			Size size = TextRenderer.MeasureText(status, this.fileName.Font, 
				this.fileName.Size, 
				TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);
			
			// Because MeasureText was called with ModifyString and PathEllipsis, status has been
			// shortened to fit the label's width before it is assigned.
			this.fileName.Text = status;			
		}

		/// <summary>
		/// Completion of the worker ends the dialog.
		/// </summary>
		private void _worker_WorkFinished()
		{
			Close();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.fileName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(45, 23);
            this.label1.TabIndex = 0;
            this.label1.Text = "File:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // fileName
            // 
            this.fileName.Location = new System.Drawing.Point(60, 15);
            this.fileName.Name = "fileName";
            this.fileName.Size = new System.Drawing.Size(645, 23);
            this.fileName.TabIndex = 0;
            this.fileName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // Cleaner_Progress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(718, 63);
            this.ControlBox = false;
            this.Controls.Add(this.fileName);
            this.Controls.Add(this.label1);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Cleaner_Progress";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Cleaner Progress";
            this.ResumeLayout(false);

		}
		#endregion
	}
}
