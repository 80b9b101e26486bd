/*
 * Represents the top-level project, identified by its own object type, and rebuilds the media
 * reference counts for the whole tree. ReReferenceProject clears every reference, walks all
 * records with commits held back, restores the previous commit mode, optionally commits the
 * counts, and finally detaches the log writer.
 */
using System.IO;

using DataManager;
using PelteMex.CoreDialogs;
using PelteMex.AppManager;
using PelteMex.Atom;

namespace ProjectSys {
    public class MpsRootProject : MpsProject {
        public override int ObjectTypeID {
            get {
                return (int)MpsObjectType.RootProject;
            }
        }
//=============================================================================================
        public MpsRootProject() {}
//=============================================================================================
        public MpsRootProject(string name) : base(name) {}
//=============================================================================================
        public void ReReferenceProject(AppMngr appMngr, bool doCommit, StreamWriter logWriter) {
            // The same ImportInfo used by imports supplies the media manager and the context that
            // IncrementRefs needs.
            ProjectSys.MpsProject.ImportInfo info = new ProjectSys.MpsProject.ImportInfo(appMngr, DataManager as MpsManager);
            // Kept so the caller's commit mode can be restored once counting ends.
            bool origPendCommits = info.MainWindow.MediaManager.PendCommits;
            info.MainWindow.MediaManager.LogWriter = logWriter;
            // Holding commits back while counting means references are built up in full before
            // anything is committed.
            info.MainWindow.MediaManager.PendCommits = true;

            // Clearing first means each reference is counted once from the current records instead
            // of being added on top of the old counts.
            info.MainWindow.MediaManager.ClearAllReferences();
            foreach (DataRecord rec in this) {
                // IncrementRefs recurses into folders, so looping over the top-level records is
                // enough to reach the whole tree.
                IncrementRefs(info, rec);
            }

            info.MainWindow.MediaManager.PendCommits = origPendCommits;
            if (doCommit) {
                // Without doCommit, the rebuilt counts are left uncommitted.
                info.MainWindow.MediaManager.CommitReferences();
            }
            info.MainWindow.MediaManager.LogWriter = null;
        }
//==[]=========================================================================================
    }
}
