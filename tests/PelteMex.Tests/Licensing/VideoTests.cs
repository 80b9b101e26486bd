/*
 * Plays the tutorial video menu and checks the selected index and the player state as playback
 * moves from clip to clip. Clips missing from the videos folder are created as empty files first,
 * and only the files created are deleted afterwards, so files already there are left alone. The
 * menu and the player dialog are static members, shared by every call inside the using block.
 */
using System.Collections.Generic;
using System.IO;
using Peltemex.Evnelia.Licensing.ControlLibrary.Video;
using Peltemex.Evnelia.Licensing.Dialog;
using Xunit;

namespace PelteMex.Tests.Licensing
{
	[Collection("Licensing")]
	public class VideoTests
	{
		[Fact]
		public void TutorialVideosPlayInMenuOrderAndStopAfterTheLast()
		{
			// made records only the files this test creates, so the finally removes those and
			// nothing else, and the folder is created only when some clip is missing.
			var made = new List<string>();
			string folder = null;
			try
			{
				using (var driver = new DialogDriver())
				using (var videos = new EvneliaVideos())
				{
					folder = Path.GetFullPath(EvneliaVideos.videoMenu.videosPath);
					// The renderer's stand-in reads no frames: empty files stand in for the clips.
					foreach (VideoMenuItem item in EvneliaVideos.videoMenu.VideoMenuItems)
					{
						if (File.Exists(item.FileLocation))
							continue;
						Directory.CreateDirectory(folder);
						File.WriteAllBytes(item.FileLocation, new byte[0]);
						made.Add(item.FileLocation);
					}
					// Playing item 0 sets SelectedIndex to 1, so the index runs one ahead of the
					// item's list position, and the next clip raises it to 2.
					EvneliaVideos.videoMenu.VideoMenuItems[0].PlayItemVideo();
					Assert.Equal(1, EvneliaVideos.videoMenu.SelectedIndex);
					Assert.Equal(VideoPlayer.State.Playing, EvneliaVideos.pvDialog.PlayerState);

					EvneliaVideos.pvDialog.PauseVideo();
					Assert.Equal(VideoPlayer.State.Paused, EvneliaVideos.pvDialog.PlayerState);

					// What the end of a clip does: the next one in the menu plays.
					EvneliaVideos.videoMenu.StartNextVideo();
					Assert.Equal(2, EvneliaVideos.videoMenu.SelectedIndex);
					Assert.Equal(VideoPlayer.State.Playing, EvneliaVideos.pvDialog.PlayerState);

					// With item 10 selected, moving on leaves the player Uninit instead of
					// Playing.
					EvneliaVideos.videoMenu.VideoMenuItems[10].SetSelected();
					EvneliaVideos.videoMenu.StartNextVideo();
					Assert.Equal(VideoPlayer.State.Uninit, EvneliaVideos.pvDialog.PlayerState);
				}
			}
			finally
			{
				made.ForEach(File.Delete);
			}
		}
	}
}
