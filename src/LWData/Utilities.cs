namespace PelteMex.LWData
{
	using System;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Xml.XPath;
	using PelteMex.Native;
    
    public class Utilities 
	{
        public const int MaxPath = 259;

        public static FrameDimension GetFrameDimension(Image image)
		{
			if (image == null)
				return null;
			Guid [] guidArray = image.FrameDimensionsList;
			if (guidArray == null || guidArray.Length == 0)
				return null;

			// For a multi-frame image the Page dimension is preferred; otherwise the first listed
			// dimension is used.
			if (guidArray.Length > 1)
			{
				foreach (Guid g in guidArray)
				{
					if (g == FrameDimension.Page.Guid)
						return new FrameDimension(g);
				}
			}
			return new FrameDimension(guidArray[0]);
		}

		public static string GetUniqueNameCandidate(string baseName)
		{
			// extract any trailing number (of page)...
			string resultName;
			// Only a "(n)" right at the end counts, so "Page(3)" becomes "Page(4)" and "Page"
			// becomes "Page(2)".
			Regex re = new Regex(@"\([0-9]+\)$", RegexOptions.IgnoreCase);
			MatchCollection m = re.Matches(baseName);
			if (m.Count > 0)
			{
				// increment any number we found...
				Match mtch = m[0];
				string numAsString = mtch.ToString();
				// remove the parens
				numAsString = numAsString.Replace("(", "").Replace(")", "");
				// Convert.ToInt16 throws above 32767, so a suffix such as "(40000)" cannot be
				// incremented.
				int pageNum = Convert.ToInt16(numAsString);
				pageNum++;
				string sfxStr = "(" + pageNum + ")";
				resultName = baseName.Substring(0, (baseName.Length - mtch.ToString().Length)) + sfxStr;
			}
			else
			{
				// there wasn't any number on, so take the name and add one...
				resultName = baseName + "(2)";
			}
			return resultName;
		}

		// this method will check for collisions with the file name in dir, and
		// add text suffixes to assure unique names
		public static string GetUniqueFileName(string name, string extension, string dir )
		{
			string ret = name;
			string testPath = Path.Combine(dir, ret + extension);
			// This keeps trying until nothing exists at that path; the returned value is the full
			// path, not only the name.
			while (File.Exists(testPath))
			{
				ret = GetUniqueNameCandidate(ret);
				testPath = Path.Combine(dir, ret + extension);
			}
			return testPath;
		}

		// Launches an application from within Atlas
		//	-path: path to the executable to launch
		//	-arguments: the command line arguments to pass in at launch (can be null)
		//	-completionCallback: an EventHandler to be called when the application exits (can be null).  Parameters not used
		//	-appWndHandle: an IntPtr representing the window handle of the parent on launch (used to display error windows post-launch)
		//	-forceAdministrator: start the process with administrative privileges
		// Throws an exception if the process fails to launch
		public static void LaunchApplication(string path, string arguments, EventHandler completionCallback, IntPtr appWndHandle, bool forceAdministrator)
		{
			// setup to call the new application, and restore the current working folder...
			string curDir = Directory.GetCurrentDirectory();

			try
			{
				// check the path for a rooted path... The rooted path
				// is something like "em://tools/calendar/memobox.exe"  -- we Parse::GetDirectoryName()
				// out "em://tools/calendar" and us it to SetCurrentDirectory, so that the launch works...
				if(Path.IsPathRooted(path))
				{
					Directory.SetCurrentDirectory(Path.GetDirectoryName(path));
				}
			}
			catch( Exception e )
			{
				MessageBox.Show("Unable to locate application: "+Environment.NewLine+Environment.NewLine+e.ToString(), "Bad path to Application", MessageBoxButtons.OK, MessageBoxIcon.Stop );
				return;
			}

			// build the process start-up arguments
			ProcessStartInfo pInfo = new ProcessStartInfo();
			// Shell execute lets Windows choose the handler from the file type, which is also what
			// the "runas" verb needs.
			pInfo.UseShellExecute = true; // need this so that a URL ("http://foo") can be opened by the default web browser
			pInfo.WorkingDirectory = Environment.CurrentDirectory;
			pInfo.FileName= path;
			if(arguments != null)
			{
				pInfo.Arguments = arguments;
			}
			if (forceAdministrator && !UAC.IsElevated)	// only need if not already elevated
			{
				// this is the secret sauce, it will cause Windows to display a UAC prompt.  If the user selects "yes"
				// then the started process will have administrative tokens.
				pInfo.Verb = "runas";
			}
			// check for windows to display the error
			// If the application failed to start it can show that in the application window
			if(appWndHandle != IntPtr.Zero)
			{
				pInfo.ErrorDialog = true;
				pInfo.ErrorDialogParentHandle = appWndHandle;
			}

			// set up the process
			Process p = new Process();
			p.StartInfo = pInfo;

			if(completionCallback != null)
			{
				p.EnableRaisingEvents = true;
				// The Exited handler is called on a worker thread, and WaitForExit also blocks the
				// caller until the launched program closes.
				p.Exited += new EventHandler(completionCallback.Invoke);
			}
			
			// now launch it...
			try
			{
				p.Start();
				if(completionCallback != null)
				{
					p.WaitForExit();
				}
			}
			catch
			{
				// The original exception is dropped; callers see only the path in the message.
				throw new Exception("Failed to launch application: '"+path+"'");
			}
			finally
			{
				// The working directory is restored whether or not the launch worked, because it
				// is shared across the whole process.
				Directory.SetCurrentDirectory(curDir);
			}
		}

        //------------------------------------------------------------------------------
        // Download URL 
		//
		public static bool DownloadUrl(string url, Stream toStream)
		{
			try
			{
				// to and from stream can be file streams, network streams, etc.
				WebRequest myRequest = WebRequest.Create(url);
				WebResponse myResponse = myRequest.GetResponse();
				Stream fromStream = myResponse.GetResponseStream();

				byte [] bytes = new byte[1024];

				while(true)
				{
					int rd = fromStream.Read(bytes, 0, bytes.Length);
					if(rd == 0)
					{
						break;
					}
					toStream.Write(bytes, 0, rd);
				}
				// The response and toStream are left open; toStream belongs to the caller.
				fromStream.Close();
				return true;
			}
			catch( Exception )
			{
				return false;
			}
		}

		public static long DriveFreeSpace()
		{
			return DriveFreeSpace(AppDomain.CurrentDomain.BaseDirectory);
		}

		public static long DriveFreeSpace(String pathOnDrive)
		{
			// Only the drive root of the path is used, so any path on the same drive gives the
			// same answer.
			System.IO.DriveInfo info = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(pathOnDrive));
			return info.AvailableFreeSpace;
		}

		public static long DriveCapacity()
		{
			// get capacity of primary drive
			System.IO.DriveInfo info = new System.IO.DriveInfo(System.IO.Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory));
			return info.TotalSize;
		}

		public static void DeleteFile(string path)
		{
			if(!File.Exists(path))
			{
				return;
			}
			FileAttributes attrib = File.GetAttributes(path);
			if((attrib & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
                // Clear the ReadOnly attribute.
                File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly );
			}
			try
			{
				File.Delete(path);
			}
			catch( Exception )
			{
			}
		}

		// Deletes a folder that is empty (no files, no sub-folders)
		public static void DeleteFolderIfEmpty(string path)
		{
			DirectoryInfo info = new DirectoryInfo(path);
			if(info == null)
			{
				return;
			}
			if(info.GetFiles().Length == 0 && info.GetDirectories().Length == 0)
			{
				try
				{
					// Recursive delete is used even though the folder was just found to be empty.
					Directory.Delete(path, true);
					return;
				}
				catch( Exception )
				{
				}
			}
		}

		public static string ReadRegKeyString(string p)
		{
			// split the registry values into their parts...

			// example "HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\BootLogo\INFORMATION"
			// "HKEY_LOCAL_MACHINE", "SYSTEM", "CurrentControlSet", "Control", "BootLogo", "INFORMATION"

			string[] parts = p.Split(new Char[] {'\\', '/'});
			Microsoft.Win32.RegistryKey rootKey;

			string root = parts[0];
			switch (root)
			{
				case "HKEY_LOCAL_MACHINE": rootKey = Microsoft.Win32.Registry.LocalMachine; break;
				case "HKEY_CURRENT_USER": rootKey = Microsoft.Win32.Registry.CurrentUser; break;
				case "HKEY_CLASSES_ROOT": rootKey = Microsoft.Win32.Registry.ClassesRoot; break;
				case "HKEY_CURRENT_CONFIG": rootKey = Microsoft.Win32.Registry.CurrentConfig; break;
				default: throw new Exception("Unrecognized registry key '"+parts[0]+"' - need to add it to code." );
			}

			// all but the first and last parts are the path for the subkey...
			string subKeyPath = string.Empty;
			// With only a root and value name this loop does nothing, and the root key itself is
			// opened.
			for(int ii = 1; ii < parts.Length-1; ++ii)
			{
				subKeyPath = Path.Combine(subKeyPath, parts[ii]);
			}
			Microsoft.Win32.RegistryKey subKey = rootKey.OpenSubKey(subKeyPath);
			if(subKey == null)
			{
				// doesn't exist...
				return null;
			}
			try
			{
				// get the value of the last in parts...this is the name of the Key
				// value names are all caps - so call to upper as well
				root = ((string)subKey.GetValue(parts[parts.Length-1].ToUpper())).Replace("\"", "");
			}
			catch
			{
				throw new Exception("Reading registry "+p.ToUpper());
			}
			return root;
		}

		public static string GetSerialNumber()
		{
			string path = @"SOFTWARE\PelteMex\Xpress";
			
			Microsoft.Win32.RegistryKey rootKey = Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey subKey = rootKey.OpenSubKey(path);
			
			if(subKey == null)
			{
				// doesn't exist...
				return string.Empty;
			}
			
			string serialNum = (string)subKey.GetValue("serialNum");
            if (serialNum == null)
                return string.Empty;

			return serialNum;
		}
		
		public static bool WriteSerialNumber(string serialNum)
		{
			string fullPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\PelteMex\\Xpress";
			string subPath = "serialNum";
			
			if( string.IsNullOrEmpty( serialNum ) ) {
				return false;
			} 

			try {
				Microsoft.Win32.Registry.SetValue(fullPath, subPath, serialNum, Microsoft.Win32.RegistryValueKind.String);
            }
			catch {
				return false;
			}

			return true;
		}
		
        //---------------------------------------------------------------
		// Utility routines to close data files so that data file sync doesn't fail
		public static void CloseDataFiles()
        {
			LWDataManager.CloseDataFiles();

   			// force a hard finalization of any remaining lemmall data files...
			GC.Collect();
			GC.WaitForPendingFinalizers();
		}

        //-------------------------------------------------------------------------
		// Triggers a system reboot
		public static void Reboot()
		{
			Trace.WriteLine("Reboot() called.");

			// close any open lemmall data files first...
			CloseDataFiles();

			// now force the reboot...
			try
			{
				IntPtr hProcess = NativeMethods.GetCurrentProcess();
				NativeMethods.TokPriv1Luid tokenPrivilege;
				IntPtr hToken = IntPtr.Zero;

				if(!NativeMethods.OpenProcessToken(hProcess, (NativeMethods.TOKEN_ADJUST_PRIVILEGES | NativeMethods.TOKEN_QUERY), ref hToken))
				{
					Trace.WriteLine("Reboot: OpenProcessToken() failed "+Marshal.GetLastWin32Error());
				}

				// One privilege entry enables SE_SHUTDOWN_NAME for the process token; the shutdown
				// calls below need it.
				tokenPrivilege.Count = 1;
				tokenPrivilege.Luid = 0;
				tokenPrivilege.Attr = NativeMethods.SE_PRIVILEGE_ENABLED;
				if(!NativeMethods.LookupPrivilegeValue(null, NativeMethods.SE_SHUTDOWN_NAME, ref tokenPrivilege.Luid))
				{
					Trace.WriteLine("Reboot: LookupPrivilegeValue() failed "+Marshal.GetLastWin32Error());
				}

				if(!NativeMethods.AdjustTokenPrivileges(hToken, false, ref tokenPrivilege, 0, IntPtr.Zero, IntPtr.Zero))
				{
					Trace.WriteLine("Reboot: AdjustTokenPrivileges() failed "+Marshal.GetLastWin32Error());
				}
			}
			catch( Exception e )
			{
				Trace.WriteLine("Reboot: Setting privs failed: "+e.ToString() );
			}

			// InitiateSystemShutdownEx asks for a forced reboot with no delay; ExitWindowsEx is
			// then also called, and the outcome of each is logged.
			if(NativeMethods.InitiateSystemShutdownEx(null, null, 0, true, true, NativeMethods.ShutdownReason.SHTDN_REASON_MAJOR_APPLICATION | NativeMethods.ShutdownReason.SHTDN_REASON_MINOR_INSTALLATION))
			{
				Trace.WriteLine("Reboot: InitiateSystemShutdownEx() ok - system should be rebooting");
			}
			else
			{
				Trace.WriteLine("Reboot: InitiateSystemShutdownEx() failed "+Marshal.GetLastWin32Error());
			}
			if(NativeMethods.ExitWindowsEx(NativeMethods.ExitWindows.Reboot | NativeMethods.ExitWindows.Force, NativeMethods.ShutdownReason.SHTDN_REASON_MAJOR_APPLICATION | NativeMethods.ShutdownReason.SHTDN_REASON_MINOR_INSTALLATION))
			{
				Trace.WriteLine("Reboot: ExitWindowsEx() ok - system should be rebooting");
			}
			else
			{
				Trace.WriteLine("Reboot: ExitWindowsEx() failed "+Marshal.GetLastWin32Error());
			}
		}

		public static void ChangeWriteFilterState(bool enable)
		{
			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo("fbwfmgr");
				if (enable)
					startInfo.Arguments = "/enable";
				else
					startInfo.Arguments = "/disable";
				startInfo.RedirectStandardOutput = true;
				startInfo.CreateNoWindow = true;
				startInfo.UseShellExecute = false;
				Process proc = Process.Start(startInfo);
				StreamReader output = proc.StandardOutput;
				// Waiting for exit before reading the output can hang if the tool's output fills
				// the pipe buffer.
				proc.WaitForExit();
				if (proc.HasExited)
				{
					string theResult = output.ReadToEnd();
					Trace.WriteLine("Change write filter output: " + theResult);
				}
			}
			catch (Exception exc)
			{
				Trace.WriteLine("FBWF reset exception: " + exc);
			}
		}
	}
}
