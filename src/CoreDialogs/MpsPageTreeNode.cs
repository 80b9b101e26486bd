/*
 * Shows an MPS page as a project-tree node whose icon is a 64-pixel framed thumbnail of the page,
 * and sends the node's menu, double-click and task commands to the owning atlas or to the parent
 * project node. The thumbnail is built lazily: Height and Draw call UpdateThumbnail whenever none
 * is cached. UpdateThumbnail renders and saves a thumbnail on the page record when the record
 * lacks one, then loads it into a framed bitmap. The click handlers shown here raise a ProjectTask
 * through OnTask, which acts only when the parent is an MpsProjectTreeNode. New-item and paste
 * tasks go to that parent; open and print go to the owner.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using PelteMex.AseCore.Engine;
using PelteMex.Core;
using PelteMex.WinControls;
using DataManager;
using ProjectSys;

namespace PelteMex.CoreDialogs
{
   /// <summary>
   /// This special ProjectTreeNode is used for MPS pages.
   /// </summary>
   public class MpsPageTreeNode : MpsFolderTreeNode
   {
      /// <summary>
      /// Side length in pixels, used both for rendering the page and for the framed icon bitmap.
      /// </summary>
      const int THUMBNAIL_SIZE = 64;

      MpsPage _page;
      /// <summary>
      /// Null means the icon still has to be built; it stays null when no thumbnail could be
      /// loaded, so the next Height or Draw tries again.
      /// </summary>
      Bitmap _thumbnail = null;

      public override string FriendlyName { get { return "Page"; } }
      public override bool CanDrag() { return true; }
      public MpsPage Page { get { return _page; } }

      public MpsPageTreeNode(IProjectAtlas owner, MpsPage page, ProjectTree projTree) : base(owner, page, projTree) { _page = page; }

      /// <summary>
      /// Refreshes the node's name first, then its thumbnail icon.
      /// </summary>
      public void Update()
      {
         UpdateName();
         UpdateThumbnail();
      }

      /// <summary>
      /// Builds the thumbnail when none is cached, before returning the base height.
      /// </summary>
      public override int Height
      {
         get
         {
            if (_thumbnail == null)
            {
               UpdateThumbnail();
            }

            return base.Height;
         }
      }

      public override void Draw(Graphics g, Rectangle rect, bool asDropTarget)
      {
         if(_thumbnail == null)
         {
            UpdateThumbnail();
         }
         base.Draw(g, rect, asDropTarget);
      }

      public void UpdateThumbnail()
      {
         _thumbnail = null;

         // With no stored thumbnail, the page is opened in a new MainWindow with a fresh
         // MpsContext and rendered at 64x64. If OpenPage returns null, nothing is saved.
         if (!_page.HasThumbnail())
         {
            MpsManager mngr = _page.DataManager as MpsManager;
				AppMngr appMngr = Owner.AppMngr;
				MpsContext context = new MpsContext(mngr, appMngr.ScriptEngine, null);
				PelteMex.Atom.Page p = PelteMex.Atom.Page.OpenPage(new MainWindow(appMngr, context, new BasicMainWndHost()), _page);

            if (p != null)
            {
               Bitmap bitmap = p.CreateBitmap(THUMBNAIL_SIZE, THUMBNAIL_SIZE);

               _page.SaveThumbnail(bitmap);
            }
         }

         // Checked again because the block above may just have saved one.
         if (_page.HasThumbnail())
         {
            Image img = _page.LoadThumbnail();

            if (img == null)
            {
               // Returning here leaves _thumbnail null, the icons unchanged and the tree not
               // invalidated.
               return;
            }

            // A new 32bpp ARGB bitmap starts fully transparent, so the area outside the frame
            // stays transparent.
            _thumbnail = new Bitmap(THUMBNAIL_SIZE, THUMBNAIL_SIZE, PixelFormat.Format32bppArgb);

            Graphics g = Graphics.FromImage(_thumbnail);

            // Draws the loaded image centred inside the PageFrame resource frame, filling the
            // whole 64x64 bitmap.
            WinControl.DrawFramedImage(g, new WinControl.ImgFrame(Resources.PageFrame, new Padding(6, 6, 6, 6), new Padding(1, 1, 6, 6)), 
                                       img, new Rectangle(0, 0, THUMBNAIL_SIZE, THUMBNAIL_SIZE), HorizontalJust.Center, VerticalJust.Center);
            
            g.Dispose();
         }

         // One bitmap serves as both the expanded and the contracted icon; the tree is then
         // repainted to show it.
         _expandedIcon = _contractedIcon = _thumbnail;
         InvalidateTree();
      }

		/// <summary>
		/// The owner's tab text for this record is refreshed only when the base rename reports
		/// success.
		/// </summary>
		public override bool Rename()
		{
			var ret = base.Rename();
			if(ret)
				_owner.ResetTabText(this.Record.RecordID);
			return ret;
		}

      public override bool CanDrop(DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge) { return base.CanDrop(onNode, dropEdge); }
      /// <summary>
      /// A drop onto this node is accepted only on an edge, never Inside.
      /// </summary>
      public override bool CanAcceptDrop(DvTreeNode dropNode, DvTreeNode onNode, DvTreeView.SelectionEdge dropEdge)
      {
         return dropEdge != DvTreeView.SelectionEdge.Inside;
      }

      public override void OnMouseDoubleClick(int x, int y, MouseButtons buttons)
      {
         if (_projectTree.DisableDoubleClick) { return; }
         _owner.OpenPage(Record.RecordID, true, _owner.AppMngr.SettingsCache.ShowPageTabControl);
      }

      /// <summary>
      /// Every task is ignored unless the parent is an MpsProjectTreeNode.
      /// </summary>
      public override void OnTask(ProjectTask task)
      {
         MpsProjectTreeNode parent = Parent as MpsProjectTreeNode;
         if(parent == null) { return; }

         if (task == ProjectTask.OpenPage) { _owner.OpenPage(Record.RecordID, true, _owner.AppMngr.SettingsCache.ShowPageTabControl);  return; }
         if(task == ProjectTask.Print) { _owner.PrintPage(_page); return; }
         // Copy only records the page's id on the tree; Paste later hands this node to the parent,
         // which uses that id.
         if (task == ProjectTask.Copy) { _projectTree.InternalCopyRecId = _page.RecordID; return; }
         if (task == ProjectTask.Paste) { parent.PasteCopiedRecord(this); return; }

         if (task == ProjectTask.NewBlankProject) { parent.NewActivity(false); return; }
         if (task == ProjectTask.NewProjectFromTemplate) { parent.NewActivity(true); return; }
         if (task == ProjectTask.NewBlankPage) { parent.NewPage(false, this); return; }
         if (task == ProjectTask.NewPageFromTemplate) { parent.NewPage(true, this); return; }

         // EditActions is absorbed here and never reaches the base handler.
         if(task == ProjectTask.EditActions) { return; }

         base.OnTask(task);
      }

      protected override void BuildContextMenu(ContextMenuStrip menu)
      {
         menu.Items.Add("Open", null, new EventHandler(this.Open_Click));

         ToolStripMenuItem newMenu = new ToolStripMenuItem("New", null);

         newMenu.DropDownItems.Add(new ToolStripMenuItem("Activity...", null, new EventHandler(this.NewBlankProject_Click)));
         newMenu.DropDownItems.Add(new ToolStripSeparator());
         newMenu.DropDownItems.Add(new ToolStripMenuItem("Page...", null, new EventHandler(this.NewBlankPage_Click)));
         newMenu.DropDownItems.Add(new ToolStripMenuItem("Page from Template...", null, new EventHandler(this.NewPageFromTemplate_Click)));

         menu.Items.Add(newMenu);

         menu.Items.Add("Rename...", null, new EventHandler(this.Rename_Click));
         menu.Items.Add("Delete...", null, new EventHandler(Delete_Click));
         menu.Items.Add("Copy", null, new EventHandler(Copy_Click));

         // Paste is offered only when a record id above zero was copied and the parent can paste
         // it. The cast throws if the parent is of another type.
         if (_projectTree.InternalCopyRecId > 0 && ((MpsProjectTreeNode)Parent).CanPaste(_projectTree.InternalCopyRecId))
         {
            menu.Items.Add("Paste", null, new EventHandler(PastePage_Click));
         }

         menu.Items.Add(new ToolStripSeparator());
         menu.Items.Add("Edit Shared Variables...", null, new EventHandler(EditVariables_Click));
         menu.Items.Add("Edit Macros...", null, new EventHandler(EditMacros_Click));
         menu.Items.Add(new ToolStripSeparator());
         menu.Items.Add("Print Page", null, new EventHandler(PrintPage_Click));
      }

      void NewBlankProject_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.NewBlankProject);
      }
      void NewProjectFromTemplate_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.NewProjectFromTemplate);
      }

      void NewBlankPage_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.NewBlankPage);
      }

      void NewPageFromTemplate_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.NewPageFromTemplate);
      }

      void PastePage_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.Paste);
      }

      void Open_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.OpenPage);
      }

      void ExpandAll_Click(Object sender, EventArgs e)
      {
         ExpandAll();
      }

      void PrintPage_Click(Object sender, EventArgs e)
      {
         OnTask(ProjectTask.Print);
      }
   }
}
