/*
 * Builds a vertical menu of eleven video entries and drives playback through
 * EvneliaVideos.pvDialog. Each entry is tied to a numbered .wmv file under the common application
 * data folder and to a first-frame image. SelectedIndex is 1-based: PlaySelectedVideo and
 * RestartCurrentVideo use list index SelectedIndex - 1, while StartNextVideo uses list index
 * SelectedIndex, which is the following entry. These methods read the index but never assign it.
 * It must be from 1 to 11 before Play or Restart runs, and the initial -1 is out of range for
 * every method.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Peltemex.Evnelia.Licensing.Dialog;
using Peltemex.Evnelia.Licensing.ClassLibrary.Common;
using Peltemex.Evnelia.Licensing.Properties;

namespace Peltemex.Evnelia.Licensing.ControlLibrary.Video
{
    public partial class VideoMenu : UserControl
    {
        /// <summary>
        /// Values run from 1 to 11 so that the constructor's loop counter plus one maps onto each
        /// member in order.
        /// </summary>
        private enum MenuOptions
        {
            Welcome = 1,
            Connect = 2,
            Templates = 3,
            Designer = 4,
            Toolbar = 5,
            Modes = 6,
            Navigation = 7,
            Properties = 8,
            Symbols = 9,
            Gadgets = 10,
            Conclusion = 11
        };

        /// <summary>
        /// This window handle is passed to every item and to each PlayVideo call.
        /// </summary>
        nint _videoWindowHandler = IntPtr.Zero;

        public List<VideoMenuItem> VideoMenuItems = new List<VideoMenuItem>();
        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; }
        }
        /// <summary>
        /// Must equal the number of MenuOptions members: the constructor creates one item per
        /// value, and StartNextVideo treats it as the last 1-based index.
        /// </summary>
        private int numItems = 11;
        /// <summary>
        /// This field initializer runs before the constructor body, so changing this public field
        /// afterwards does not alter the file paths already given to the items.
        /// </summary>
        public string videosPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SampleVendor\Evnelia Studio\Videos";

        public VideoMenu(nint vidoeWindowHandler)
        {
            _videoWindowHandler = vidoeWindowHandler;
            InitializeComponent();

            VideoMenuItem item = null;
            // For i from 0 to 10, the option is i + 1 and the file number matches it: i = 4 gives
            // Toolbar with Sequence-05.wmv. Only Welcome passes true as the third argument. Every
            // option has a case, so the default branch is not reached.
            for (int i = 0; i < numItems; i++)
            {
                MenuOptions option = (MenuOptions)(i + 1);
                switch (option)
                {
                    case MenuOptions.Welcome:
                        item = new VideoMenuItem(@"Welcome", _videoWindowHandler,true, 1);
                        item.FileLocation = videosPath + @"\Sequence-01.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_01;
                        break;
                    case MenuOptions.Connect:
                        item = new VideoMenuItem(@"Connect", _videoWindowHandler, false, 2);
                        item.FileLocation = videosPath + @"\Sequence-02.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_02;
                        break;
                    case MenuOptions.Templates:
                        item = new VideoMenuItem(@"Templates", _videoWindowHandler, false,3);
                        item.FileLocation = videosPath + @"\Sequence-03.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_03;
                        break;
                    case MenuOptions.Designer:
                        item = new VideoMenuItem(@"Designer", _videoWindowHandler,false,4);
                        item.FileLocation = videosPath + @"\Sequence-04.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_04;
                        break;
                    case MenuOptions.Toolbar:
                        item = new VideoMenuItem(@"Toolbar", _videoWindowHandler,false,5);
                        item.FileLocation = videosPath + @"\Sequence-05.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_05;
                        break;
                    case MenuOptions.Modes:
                        item = new VideoMenuItem(@"Modes", _videoWindowHandler,false,6);
                        item.FileLocation = videosPath + @"\Sequence-06.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_06;
                        break;
                    case MenuOptions.Navigation:
                        item = new VideoMenuItem(@"Navigation", _videoWindowHandler,false,7);
                        item.FileLocation = videosPath + @"\Sequence-07.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_07;
                        break;
                    case MenuOptions.Properties:
                        item = new VideoMenuItem(@"Properties", _videoWindowHandler,false,8);
                        item.FileLocation = videosPath + @"\Sequence-08.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_08;
                        break;
                    case MenuOptions.Symbols:
                        item = new VideoMenuItem(@"Symbols", _videoWindowHandler,false,9);
                        item.FileLocation = videosPath + @"\Sequence-09.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_09;
                        break;
                    case MenuOptions.Gadgets:
                        item = new VideoMenuItem(@"Gadgets", _videoWindowHandler,false,10);
                        item.FileLocation = videosPath + @"\Sequence-10.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_10;
                        break;
                    case MenuOptions.Conclusion:
                        item = new VideoMenuItem(@"Conclusion", _videoWindowHandler,false,11);
                        item.FileLocation = videosPath + @"\Sequence-11.wmv";
                        item.VideoPlayerBackgroundImage = Licensing.Properties.Resources.FirstFrame_Sequence_11;
                        break;
                    default:
                        break;
                }
                // Items stack 40 pixels apart, so the eleventh sits at y 400. VideoMenuItems[i] is
                // the item just added, which keeps list order and control order the same.
                item.Location = new Point(0, 40 * i);
                VideoMenuItems.Add(item);
                Controls.Add(VideoMenuItems[i]);
            }
        }

        /// <summary>
        /// Shows the selected entry's first frame, starts its file in the video window and marks
        /// that item selected. Example: SelectedIndex 3 uses list index 2, the Templates entry.
        /// </summary>
        public void PlaySelectedVideo()
        {
            EvneliaVideos.pvDialog.SetBackground(this.VideoMenuItems[_selectedIndex - 1].VideoPlayerBackgroundImage);
            EvneliaVideos.pvDialog.PlayVideo(this.VideoMenuItems[_selectedIndex - 1].FileLocation, _videoWindowHandler);
            this.VideoMenuItems[_selectedIndex - 1].SetSelected();
        }
        /// <summary>
        /// Reads list index SelectedIndex, one past the current 1-based entry, so SelectedIndex 3
        /// plays Designer. At 11 there is no next entry: the last frame of sequence 11 is shown,
        /// playback stops, and the pause button image is reset through videoControls.
        /// </summary>
        public void StartNextVideo()
        {
            if (_selectedIndex < numItems)
            {
                EvneliaVideos.pvDialog.SetBackground(this.VideoMenuItems[_selectedIndex].VideoPlayerBackgroundImage);
                EvneliaVideos.pvDialog.PlayVideo(this.VideoMenuItems[_selectedIndex].FileLocation, _videoWindowHandler);
                this.VideoMenuItems[_selectedIndex].SetSelected();
            }
            else
            {
                EvneliaVideos.pvDialog.SetBackground(Resources.LastFrame_Sequence_11);
                EvneliaVideos.pvDialog.StopVideo();
                EvneliaVideos.videoControls.ResetPauseButtonImage(false);
            }
        }
        /// <summary>
        /// Plays the current entry's file again and marks it selected, then sets the background to
        /// the first frame of the last menu item.
        /// </summary>
        public void RestartCurrentVideo()
        {
            EvneliaVideos.pvDialog.PlayVideo(this.VideoMenuItems[_selectedIndex - 1].FileLocation, _videoWindowHandler);
            this.VideoMenuItems[_selectedIndex - 1].SetSelected();
            EvneliaVideos.pvDialog.SetBackground(this.VideoMenuItems[numItems - 1].VideoPlayerBackgroundImage);
        }
    }
}
