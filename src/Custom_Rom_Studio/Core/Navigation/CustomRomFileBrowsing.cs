/*
 * Lists drives and folder contents into one of three WPF list boxes, from any thread.
 * showLocalFiles reads a folder into the shared lstDirs and lstFiles lists. AddItems then pushes
 * their visible entries, through its Dispatcher, to the list that lstFlag chooses. A lock keeps
 * one listing running at a time. For folders and files, each item's Tag holds the full path and
 * its Content the display name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;
using System.Windows.Threading;
using DroidManager.Core;

using System.Linq;

using drawing = System.Drawing;
using System.Diagnostics;
namespace DroidManager.Custom_Rom_Studio.Core.Navigation {
	class CustomRomFileBrowsing {

		private object _lock = new object();
		private ListBox LocalFiles;
		private ListBox LocalSystemApps;
		private ListBox LocalUserApps;

		private List<string> lstDirs;
		private List<string> lstFiles;
		private System.IO.DriveInfo drive;

		public List<string> NextDirectory;
		public List<string> PreviouseDirectory;

		public CustomRomFileBrowsing(System.Windows.Controls.ListBox lstLocalFiles,System.Windows.Controls.ListBox lstSystemApps,System.Windows.Controls.ListBox lstUserApps) {
			LocalFiles = lstLocalFiles;
			LocalUserApps = lstUserApps;
			LocalSystemApps = lstSystemApps;
			NextDirectory = new List<string>();
			PreviouseDirectory = new List<string>();
		}

		public void getRoot() {
			foreach(var path in Directory.GetLogicalDrives()) {
				drive = new DriveInfo(path);
				if(drive.IsReady) {
					// BeginInvoke queues the add without waiting, so drives may appear after
					// getRoot returns; only drives reporting IsReady are listed, which skips for
					// example an empty optical drive.
					LocalFiles.Dispatcher.BeginInvoke((Action)(() => { LocalFiles.Items.Add(new ListBoxItem() { Content = path, Tag = path }); }));
				}
			}
		}

		private void getLocalFiles(string Dir) {
			lstDirs = new List<string>();
			lstFiles = new List<string>();
			// A missing folder leaves both lists empty; if enumerating files throws after folders
			// succeeded, the folders stay listed and the files list stays empty.
			if(Directory.Exists(Dir)) {
				try {
					lstDirs = Directory.EnumerateDirectories(Dir).ToList();
					lstFiles = Directory.EnumerateFiles(Dir).ToList();
				}
				catch(Exception e) { }
			}
		}

		/// <summary>
		/// The lock keeps concurrent calls from replacing the shared lstDirs/lstFiles while another
		/// call is still adding items. The local files list is refilled, not added to, as in
		/// FileBrowsing; a caller on a pool thread clears it itself first.
		/// </summary>
		public void showLocalFiles(string Dir,int lstFlag=-1) {
			lock(_lock) {
				// Only the main file list is cleared; flags 0 and 1 append to the app lists, and
				// flag 2 reaches AddItems but adds nothing.
				if(lstFlag == -1) {
					try {
						if(LocalFiles.Items.Count > 0)
							LocalFiles.Items.Clear();
					}
					catch(Exception) { }
				}
				// getLocalFiles must run first, because AddItems reads the lists it has just
				// replaced.
				getLocalFiles(Dir);
				AddItems(Dir,lstFlag);
			}
		}


		private void AddItems(string directory,int lstFlag = -1) {
			try {
				// Folders are added before files, and hidden entries are skipped. Each add runs on
				// the list's UI thread at Background priority, with Invoke waiting at most 500 ms.
				// dirInfo and dir are fresh on each iteration, so each queued lambda captures its
				// own entry.
				foreach(var dir in lstDirs) {
					var dirInfo = new DirectoryInfo(dir);
					if((dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) {
						switch(lstFlag) {
							case -1:
								LocalFiles.Dispatcher.Invoke((Action)(() => { LocalFiles.Items.Add(new ListBoxItem() { Content = dirInfo.Name, Tag = dir }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 0:
								LocalSystemApps.Dispatcher.Invoke((Action)(() => { LocalSystemApps.Items.Add(new ListBoxItem() { Content = dirInfo.Name, Tag = dir }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 1:
								LocalUserApps.Dispatcher.Invoke((Action)(() => { LocalUserApps.Items.Add(new ListBoxItem() { Content = dirInfo.Name, Tag = dir }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 2:
								break;
						}

					}
				}
				foreach(var file in lstFiles) {
					var fileInfo = new FileInfo(file);
					if((fileInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) {
						switch(lstFlag) {
							case -1:
								LocalFiles.Dispatcher.Invoke((Action)(() => { LocalFiles.Items.Add(new ListBoxItem() { Content = fileInfo.Name, Tag = file }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 0:
								LocalSystemApps.Dispatcher.Invoke((Action)(() => { LocalSystemApps.Items.Add(new ListBoxItem() { Content = fileInfo.Name, Tag = file }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 1:
								LocalUserApps.Dispatcher.Invoke((Action)(() => { LocalUserApps.Items.Add(new ListBoxItem() { Content = fileInfo.Name, Tag = file }); }), TimeSpan.FromMilliseconds(500), DispatcherPriority.Background);
								break;
							case 2:
								break;
						}

					}
				}
			}
			catch(Exception e) {
				// One failing entry, such as a file deleted while listing, ends the rest of this
				// listing; the error is logged with the folder path.
				LogWriter.WriteError(e.Message,"Error Viewing Directory:" + directory,"Stack Trace: ",e.StackTrace);
			}
		}
		/// <summary>
		/// A fresh ListBoxItem holding lstItem's Content and Tag is added to LocalFiles, since a
		/// WPF element can belong to only one items host at a time.
		/// </summary>
		private void adding(ListBox item,ListBoxItem lstItem) {
			ListBoxItem lstitem = new ListBoxItem();
			lstitem.Content = lstItem.Content;
			lstitem.Tag = lstItem.Tag;
			LocalFiles.Items.Add(lstitem);

		}
	}
}
