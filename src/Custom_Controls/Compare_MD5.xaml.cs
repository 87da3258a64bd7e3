/*
 * Shows a file name and its known MD5 checksum, and reports live whether the checksum the user
 * types matches it. The constructor only stores both strings, Window_Loaded puts them on screen,
 * and each text change compares against that displayed value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using DroidManager.Core.Classes.Base;

namespace DroidManager.Custom_Controls {
	/// <summary>
	/// Interaction logic for Compare_MD5.xaml
	/// </summary>
	public partial class Compare_MD5 : Window {
		string MD5;
		string FileTitle;
		public Compare_MD5(string MD5Sum,string FileName) {
			InitializeComponent();
			this.FileTitle = FileName;
			this.MD5 = MD5Sum;
		}

		private void btnDone_Click(object sender,RoutedEventArgs e) {
			this.Close();
		}

		private void txtMD5ToCompare_TextChanged(object sender,TextChangedEventArgs e) {
			// String.Equals is exact and case-sensitive, so the same digits typed in the other
			// letter case show as no match.
			if(txtMD5ToCompare.Text.Equals(blkMD5Sum.Text)) {
				blkResult.Text = GlobalVariables.GetUIString("Header_MD5Match");
				blkResult.Foreground = Brushes.Green;
			} else {
				blkResult.Text = GlobalVariables.GetUIString("Header_MD5DontMatch");
				blkResult.Foreground = Brushes.Red;
			}
		}

		private void Window_Loaded(object sender,RoutedEventArgs e) {
			this.blkFileName.Text = FileTitle;
			this.blkMD5Sum.Text = MD5;
		}

		private void Grid_KeyDown(object sender,KeyEventArgs e) {
			if(e.Key==Key.Escape) {
				this.Close();
			}
		}
	}
}
