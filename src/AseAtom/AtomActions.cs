/*
 * Exposes script actions, marked with ActionAttr and ActionParam attributes that carry description
 * keys, flags and categories, for playing sounds, recording and managing named recordings, showing
 * video popups and driving a search-box screen object. Most short overloads fill in fixed values
 * and forward to a fuller overload, or go straight to MainWindow, its AppMngr or the project's
 * MediaManager. A recording is looked up or played under a reference name made of the RecSound
 * file-type prefix, a colon and the user's name. RecordSound and RecordingNameToRef build that
 * string the same way, so they must stay in step. AtomSearchBoxRef wraps one ThorSearchBox and
 * passes its properties and methods through to it.
 */
using System;
using System.Reflection;
using System.Drawing;
using PelteMex.Atom;
using PelteMex.Core;
using PelteMex.AseActionCommon;
using PelteMex.AseCore.Engine;

namespace PelteMex.AseAtom
{
    /// <summary>
    /// Actions for the AudioVideo category.
    /// </summary>
    [ActionAttr(null, null, null, ActionCategory.Sound)]
    public static class AudioVideoActions
    {
        /// <summary>
        /// Hands only the media manager and the sound id to AppMngr.PlaySound, so any wait or queue
        /// behaviour comes from that overload's own handling rather than from this class.
        /// </summary>
        [ActionAttr(null, "PlaySound1_DescriptionKey")]
        public static void PlaySound(AtomContext context, [ActionParam(ActionParamType.AudioFile, "PlaySound1_soundId_desc")] string soundId)
        {
            context.MainWindow.AppMngr.PlaySound(context.MainWindow.ProjectContext.MediaManager, soundId);
        }

        /// <summary>
        /// Forwards with queue fixed to true, so a sound played through this overload is queued;
        /// only the three-flag overload lets a script turn queueing off.
        /// </summary>
        [ActionAttr(null, "PlaySound2_DescriptionKey")]
        public static void PlaySound(AtomContext context, [ActionParam(ActionParamType.AudioFile, "PlaySound2_soundId_desc")] string soundId
            , [ActionParam(ActionParamType.Bool, "PlaySound2_wait_desc")]bool wait)
        {
            PlaySound(context, soundId, wait, true);
        }

        [ActionAttr(null, "PlaySound3_DescriptionKey")]
        public static void PlaySound(AtomContext context, [ActionParam(ActionParamType.AudioFile, "PlaySound3_soundId_desc")] string soundId
            , [ActionParam(ActionParamType.Bool, "PlaySound3_wait_desc")]bool wait
            , [ActionParam(ActionParamType.Bool, "PlaySound3_queue_desc")]bool queue)
        {
            // The wait begins before playback is requested, so the EndWait callback handed to
            // PlaySound always has a matching StartWait, even if playback ends at once.
            if (wait)
            {
                context.StartWait();
            }

            // With wait false no completion callback is passed (null) and nothing ends a wait;
            // with wait true, context.EndWait is the callback that releases the wait StartWait
            // began.
            context.MainWindow.AppMngr.PlaySound(context.MainWindow.ProjectContext.MediaManager, soundId, queue, wait ? context.EndWait : null);
        }

        /// <summary>
        /// Shows the recorder at offset (0, 0) with top-left justification and the stop button
        /// visible.
        /// </summary>
        [ActionAttr(null, "RecordSound1_DescriptionKey")]
		public static void RecordSound(AtomContext context, [ActionParam("RecordSound_name_desc")] string name, [ActionParam("RecordSound_seconds_desc")] double seconds)
		{
			RecordSound(context.MainWindow, context.ThisObject, name, seconds, new Point(0, 0), HorizontalJust.Left, VerticalJust.Top, false);
		}

        /// <summary>
        /// Uses xPos and yPos as the offset with centre justification on both axes, unlike the
        /// top-left placement of the first overload; the stop button stays visible.
        /// </summary>
        [ActionAttr(null, "RecordSound2_DescriptionKey")]
        public static void RecordSound(AtomContext context, [ActionParam("RecordSound_name_desc")] string name, [ActionParam("RecordSound_seconds_desc")] double seconds, [ActionParam("OpenPopup_xPos_desc")] int xPos, [ActionParam("OpenPopup_yPos_desc")] int yPos)
            {
            RecordSound(context.MainWindow, context.ThisObject, name, seconds, new Point(xPos, yPos), HorizontalJust.Center, VerticalJust.Center, false);
        }

		/// <summary>
		/// Same as the fullest overload, but the stop button is never hidden.
		/// </summary>
		[ActionAttr(null, "RecordSound3_DescriptionKey")]
        public static void RecordSound(AtomContext context, [ActionParam("RecordSound_name_desc")] string name, [ActionParam("RecordSound_seconds_desc")] double seconds, [ActionParam("OpenPopup_xOffset_desc")] int xOffset, [ActionParam("OpenPopup_yOffset_desc")] int yOffset, [ActionParam(ActionParamType.Enum, "OpenPopup_hJust_desc")] HorizontalJust hJust, [ActionParam(ActionParamType.Enum, "OpenPopup_vJust_desc")] VerticalJust vJust)
		{
			RecordSound(context.MainWindow, context.ThisObject, name, seconds, new Point(xOffset, yOffset), hJust, vJust, false);
		}

		[ActionAttr(null, "RecordSound4_DescriptionKey")]
		public static void RecordSound(AtomContext context, [ActionParam("RecordSound_name_desc")] string name, [ActionParam("RecordSound_seconds_desc")] double seconds, [ActionParam("OpenPopup_xOffset_desc")] int xOffset, [ActionParam("OpenPopup_yOffset_desc")] int yOffset, [ActionParam(ActionParamType.Enum, "OpenPopup_hJust_desc")] HorizontalJust hJust, [ActionParam(ActionParamType.Enum, "OpenPopup_vJust_desc")] VerticalJust vJust, [ActionParam("RecordSound_HideStopButton")]bool hideStopButton)
		{
			RecordSound(context.MainWindow, context.ThisObject, name, seconds, new Point(xOffset, yOffset), hJust, vJust, hideStopButton);
		}

        /// <summary>
        /// Shared body of every RecordSound overload. Returns before any dialog appears when
        /// seconds is not positive. Otherwise it shows the record dialog against the target atom.
        /// It then releases any existing recording stored under the same name and embeds the
        /// dialog's audio file as the new recording. References are committed twice, once after the
        /// old record is cleared and once after the new link is added. The dialog is disposed when
        /// the using block ends.
        /// </summary>
        private static void RecordSound(MainWindow mainWindow, AtomRef target, string name, double seconds, Point offset, HorizontalJust horizontalJust, VerticalJust verticalJust, bool hideStopButton)
        {
		    // A duration of 0 or, for example, -2.5 records nothing and leaves any earlier
		    // recording of that name untouched.
		    if (seconds <= 0)
		        return;
		
			using (IRecordSoundDialog recDialog = mainWindow.AppMngr.GetSystemDialog<IRecordSoundDialog>(mainWindow))
			{
				recDialog.InitializeDialog(seconds, hideStopButton);
				// Everything below reads AudioFileName right after this call, so it relies on the
				// dialog's file being in place when ShowDialog returns.
				recDialog.ShowDialog(target._atom, offset, horizontalJust, verticalJust);

				var mediaManager = mainWindow.ProjectContext.MediaManager;
				string soundPath = mediaManager.FileTypeToRefName(FileType.RecSound);
				// With a prefix P and a name "hello", the lookup key is "P:hello", the same string
				// RecordingNameToRef builds for playback.
				string soundRef = soundPath + ":" + name;
                string storageUri;
                var record = mediaManager.GetRecordByRefName(soundRef, out storageUri);

				// When no recording of this name exists yet, record is null and the
				// clear-and-commit step is skipped.
				if (record != null)
				{
					// Clearing the old record's references and committing before the new link is
					// made releases the earlier recording, so a name never keeps two live
					// recordings.
					record.ClearAllReferences();
					mediaManager.CommitReferences();
				}

				// Read while the dialog is still inside the using block, before it is disposed.
				string tempFileName = recDialog.AudioFileName;

				// Take the wav file created and associate it with the MaMa
				soundRef = mediaManager.CreateEmbeddedLink(tempFileName, name);
				// soundRef now holds the value returned by CreateEmbeddedLink, not the
				// prefix-and-name string built above; the reference is added to that value.
				mediaManager.AddReference(soundRef, "■REC");
				mediaManager.CommitReferences();
			}
		}

		/// <summary>
		/// Returns quietly when GetRecords gives null. Otherwise it clears the references of every
		/// record that matches the RecSound prefix and the name, then commits once for the whole
		/// batch.
		/// </summary>
		[ActionAttr(null, "DeleteRecording1_DescriptionKey")]
		public static void DeleteRecording(AtomContext context, [ActionParam("DeleteRecording1_name_desc")] string name)
		{
			var mediaManager = context.MainWindow.ProjectContext.MediaManager;
			var records = mediaManager.GetRecords(mediaManager.FileTypeToRefName(FileType.RecSound), name);
			if (records == null)
				return;

			foreach (var record in records)
				record.ClearAllReferences();

			mediaManager.CommitReferences();
		}

		/// <summary>
		/// Builds the recording's reference name and plays it through the ordinary PlaySound path,
		/// so a recording behaves like any other sound id.
		/// </summary>
		[ActionAttr(null, "PlayRecording1_DescriptionKey")]
		public static void PlayRecording(AtomContext context, [ActionParam(ActionParamType.Recording, "Recording_name_desc")]string name)
		{
            PlaySound(context, RecordingNameToRef(context, name));
		}

		/// <summary>
		/// Goes through the two-argument PlaySound, so queue ends up true here as well.
		/// </summary>
		[ActionAttr(null, "PlayRecording2_DescriptionKey")]
        public static void PlayRecording(AtomContext context, [ActionParam(ActionParamType.Recording, "Recording_name_desc")]string name, [ActionParam(ActionParamType.Bool, "PlaySound2_wait_desc")]bool wait)
		{
            PlaySound(context, RecordingNameToRef(context, name), wait);
        }

		[ActionAttr(null, "PlayRecording3_DescriptionKey")]
        public static void PlayRecording(AtomContext context, [ActionParam(ActionParamType.Recording, "Recording_name_desc")]string name, [ActionParam(ActionParamType.Bool, "PlaySound3_wait_desc")]bool wait, [ActionParam(ActionParamType.Bool, "PlaySound3_queue_desc")]bool queue)
		{
            PlaySound(context, RecordingNameToRef(context, name), wait, queue);
		}

        /// <summary>
        /// Joins the RecSound prefix, a colon and the name. This must match the key RecordSound
        /// uses when it looks for an existing recording.
        /// </summary>
        private static string RecordingNameToRef(AtomContext context, string name)
        {
            return context.MainWindow.ProjectContext.MediaManager.FileTypeToRefName(FileType.RecSound) + ":" + name;
        }

        #region Video actions

        /// <summary>
        /// Delegates straight to MainWindow.OpenVideoPopup with the video id alone.
        /// </summary>
        [ActionAttr(null, "OpenVideoPlayer_DescriptionKey", ActionCategory.VideoControl)]
        public static void OpenVideoPlayer(AtomContext context, [ActionParam(ActionParamType.VideoFile, "OpenVideoPlayer_videoId_desc")] string videoId)
        {
			context.MainWindow.OpenVideoPopup(videoId);
        }

        /// <summary>
        /// Passes -1 as the margin along with the page's default overlay colour; this is the only
        /// PopupVideo overload flagged Default.
        /// </summary>
        [ActionAttr(ActionFlags.Default, "PopupVideo1_DescriptionKey", ActionCategory.VideoControl)]
        public static void PopupVideo(AtomContext context, [ActionParam(ActionParamType.VideoFile, "PopupVideo1_videoId_desc")] string videoId)
        {
            context.MainWindow.PopupVideo(videoId, -1, Page.DefaultPopupOverlayColor);
        }

        [ActionAttr(null, "PopupVideo2_DescriptionKey", ActionCategory.VideoControl)]
        public static void PopupVideo(AtomContext context, [ActionParam(ActionParamType.VideoFile, "PopupVideo2_videoId_desc")] string videoId
                                                        , [ActionParam("PopupVideo2_margin_desc")]int margin)
        {
            context.MainWindow.PopupVideo(videoId, margin, Page.DefaultPopupOverlayColor);
        }

        [ActionAttr(ActionFlags.PowerUser, "PopupVideo3_DescriptionKey", ActionCategory.VideoControl)]
        public static void PopupVideo(AtomContext context, [ActionParam(ActionParamType.VideoFile, "PopupVideo2_videoId_desc")] string videoId
                                                        , [ActionParam("PopupVideo2_margin_desc")]int margin
                                                        , [ActionParam(ActionParamType.Color, "PopupVideo_overlayColor_desc")] AseColor overlayColor)
		{
            // Unwraps the script colour to its underlying _color before handing it to the main
            // window.
            context.MainWindow.PopupVideo(videoId, margin, overlayColor._color);
		}

		/// <summary>
		/// Places the video in an explicit rectangle instead of a margin. For example, 10, 20, 300,
		/// 200 spans x from 10 to 310 and y from 20 to 220.
		/// </summary>
		[ActionAttr(null, "PopupVideo5_DescriptionKey", ActionCategory.VideoControl)]
        public static void PopupVideo(AtomContext context, [ActionParam(ActionParamType.VideoFile, "PopupVideo2_videoId_desc")] string videoId
                                                        , [ActionParam("PopupVideo5_xPos_desc")]int xPos, [ActionParam("PopupVideo5_yPos_desc")]int yPos
                                                        , [ActionParam("PopupVideo5_width_desc")]int width, [ActionParam("PopupVideo5_height_desc")]int height)
        {
            context.MainWindow.PopupVideo(videoId, new Rectangle(xPos, yPos, width, height), Page.DefaultPopupOverlayColor);
		}

		[ActionAttr(ActionFlags.PowerUser, "PopupVideo6_DescriptionKey", ActionCategory.VideoControl)]
        public static void PopupVideo(AtomContext context, [ActionParam(ActionParamType.VideoFile, "PopupVideo2_videoId_desc")] string videoId
                                                        , [ActionParam("PopupVideo5_xPos_desc")]int xPos, [ActionParam("PopupVideo5_yPos_desc")]int yPos
                                                        , [ActionParam("PopupVideo5_width_desc")]int width, [ActionParam("PopupVideo5_height_desc")]int height
                                                        , [ActionParam(ActionParamType.Color, "PopupVideo_overlayColor_desc")] AseColor overlayColor)
		{
            context.MainWindow.PopupVideo(videoId, new Rectangle(xPos, yPos, width, height), overlayColor._color);
		}

        #endregion Video actions
    }

    #region Atom.ThorSearchBox actions

    /// <summary>
    /// Script-facing wrapper for a ThorSearchBox in the SearchBox category. Each property accessor
    /// and method is its own action, and each takes the screen object as its first script argument.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [ActionAttr(null, "this_DescriptionKey", ActionCategory.SearchBox)]
    internal class AtomSearchBoxRef : AtomRef
    {
        /// <summary>
        /// The same object that was handed to the base constructor, held as a ThorSearchBox so the
        /// members below can reach its properties without casting.
        /// </summary>
        public ThorSearchBox _searchBoxAtom;

        public AtomSearchBoxRef(ThorSearchBox searchBox)
            : base(searchBox)
        {
            _searchBoxAtom = searchBox;
        }

        /// <summary>
        /// Returns null rather than throwing for any atom that is not a ThorSearchBox, so callers
        /// can try this factory on arbitrary atoms.
        /// </summary>
        public static AtomSearchBoxRef CreateFromAtom(Atom.Atom atom)
        {
            var atomSearchBox = atom as ThorSearchBox;
            if (atomSearchBox == null)
                return null;
            return new AtomSearchBoxRef(atomSearchBox);
        }

        /// <summary>
        /// Creates a ThorSearchBox owned by the main window and sets its bounds and name. It adds
        /// the box to the current page before wrapping it, so the returned reference already points
        /// at an on-page object.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "NewSearchBoxDescription")]
        public static AtomSearchBoxRef NewVocabularyGrid(AtomContext context, string name, AseRectangle rect)
        {
            ThorSearchBox newSearchBoxAtom = new ThorSearchBox(context.MainWindow);
            newSearchBoxAtom.BoundingBox = (Rectangle)rect;
            newSearchBoxAtom.Name = name;
            AddAtomToCurrentPage(context, newSearchBoxAtom);

            return new AtomSearchBoxRef(newSearchBoxAtom);
        }

        /// <summary>
        /// The getter and setter are registered as two separate actions; both read or write the
        /// wrapped box's FillOrder directly.
        /// </summary>
        public FillOrder FillOrder
        {
            [ActionAttr(ActionFlags.PowerUser, "SB_GetFillOrder_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            get { return _searchBoxAtom.FillOrder; }
            [ActionAttr(ActionFlags.PowerUser, "SB_SetFillOrder_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SB_SetFillOrderParam_DescriptionKey")]
            set { _searchBoxAtom.FillOrder = value; }
        }

        /// <summary>
        /// Passes straight through to the wrapped box's FolderOrder, with the getter and setter
        /// each exposed as its own action.
        /// </summary>
        public FolderOrder FolderOrder
        {
            [ActionAttr(ActionFlags.PowerUser, "SB_GetFolderOrder_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            get { return _searchBoxAtom.FolderOrder; }
            [ActionAttr(ActionFlags.PowerUser, "SB_SetFolderOrder_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            [param: ActionParam(ActionParamType.Enum, "SB_SetFolderOrderParam_DescriptionKey")]
            set { _searchBoxAtom.FolderOrder = value; }
        }

        /// <summary>
        /// Passes straight through to ShowFolders on the wrapped box.
        /// </summary>
        public bool ShowFolders
        {
            [ActionAttr(ActionFlags.PowerUser, "SB_GetShowFolders_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            get { return _searchBoxAtom.ShowFolders; }
            [ActionAttr(ActionFlags.PowerUser, "SB_SetShowFolders_DescriptionKey"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
            [param: ActionParam(ActionParamType.Bool, "SB_SetShowFoldersParam_DescriptionKey")]
            set { _searchBoxAtom.ShowFolders = value; }
        }

        [ActionAttr(ActionFlags.PowerUser, "SB_CanGoBack"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public bool CanGoBack()
        {
            return false;
        }

        [ActionAttr(ActionFlags.PowerUser, "SB_GoBack"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public void GoBack()
        {
        }

        /// <summary>
        /// Returns the wrapped box's SearchSource as it stands.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "SB_GetSearchSource"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public string GetVocabularySource()
        {
            return _searchBoxAtom.SearchSource;
        }

        /// <summary>
        /// Flagged both Default and PowerUser, and writes the value straight into SearchSource.
        /// </summary>
        [ActionAttr(ActionFlags.Default | ActionFlags.PowerUser, "SB_SetSearchSource"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public void SetSearchSource([ActionParam("SB_SetSearchSource_ValueDescriptionKey")] string value)
        {
            _searchBoxAtom.SearchSource = value;
        }

        [ActionAttr(ActionFlags.PowerUser, "SB_SetSearchSource"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public void SetVocabularySource([ActionParam("SB_SetSearchSource_ValueDescriptionKey")] string value, [ActionParam(ActionParamType.Bool, "SB_SetSearchSource_ClearDescriptionKey")] bool clearHistory)
        {
            _searchBoxAtom.SearchSource = value;
        }

        /// <summary>
        /// Gives null when the box has no button template; otherwise it wraps the atom through
        /// AtomContext.AtomWrapper so scripts receive an AtomRef.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "SB_GetButtonTemplate"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public AtomRef GetButtonTemplate()
        {
            var atom = _searchBoxAtom.ButtonTemplate;
            return atom == null ? null : AtomContext.AtomWrapper(atom);
        }

        /// <summary>
        /// Follows the same null-or-wrap rule as GetButtonTemplate, but for the folder template.
        /// </summary>
        [ActionAttr(ActionFlags.PowerUser, "SB_GetFolderTemplate"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public AtomRef GetFolderTemplate()
        {
            var atom = _searchBoxAtom.FolderTemplate;
            return atom == null ? null : AtomContext.AtomWrapper(atom);
        }

        [ActionAttr(ActionFlags.PowerUser, "SB_PageUp"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public void VocabularyPageUp()
        {
        }

        [ActionAttr(ActionFlags.PowerUser, "SB_PageDown"), ActionParam(ActionParamType.ScreenObject, "SB_object_desc")]
        public void VocabularyPageDown()
        {
        }
    }

    #endregion

    [ActionAttr(null, null, null, ActionCategory.Crawler)]
    public class CrawlerActions
    {
        public CrawlerActions()
        {
        }
    }
}
