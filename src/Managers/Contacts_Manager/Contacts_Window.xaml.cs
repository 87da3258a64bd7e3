/*
 * Lists the device's contacts in a window by running one adb command in a hidden cmd.exe and
 * parsing what it prints. On load, RunAdbProcess starts the shell with redirected input and
 * output. Window_Loaded then types an adb shell command that uses su to run sqlite3 on the
 * contacts database, selecting each display name with its normalized number. Each output line
 * arrives asynchronously in adbProc_OutputDataReceived, is split at the first '|' into name and
 * phone, and is added to lstContactsView on the UI thread as a Contact_Info.
 */
using DroidManager.Core;
using DroidManager.Core.Classes.Base;
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DroidManager.Managers.Contacts_Manager
{
    /// <summary>
    /// Interaction logic for Contacts_Window.xaml
    /// </summary>
    public partial class Contacts_Window : Window
    {
        private AdbManager adb;
        /// <summary>
        /// Created once per window; the output handler is attached only when it is first created,
        /// so it is never attached twice.
        /// </summary>
        private Process adbProc = null;
        private string line = "";

        public Contacts_Window(AdbManager adbMan)
        {
            InitializeComponent();
            adb = adbMan;
        }

        private void RunAdbProcess()
        {
            try
            {
                if (adbProc == null)
                {
                    adbProc = new Process();
                    adbProc.OutputDataReceived += new DataReceivedEventHandler(adbProc_OutputDataReceived);
                }

                ProcessStartInfo info = new ProcessStartInfo("cmd.exe");

                info.CreateNoWindow = true;
                info.UseShellExecute = false;
                info.RedirectStandardOutput = true;
                // Input is redirected so the command can be typed into cmd after it starts; output
                // is delivered line by line through the event once BeginOutputReadLine runs.
                info.RedirectStandardInput = true;
                info.StandardOutputEncoding = Encoding.UTF8;
                info.WindowStyle = ProcessWindowStyle.Hidden;

                adbProc.StartInfo = info;
                adbProc.EnableRaisingEvents = true;

                adbProc.Start();
                adbProc.BeginOutputReadLine();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Starting Adb Server");
                Core.LogWriter.WriteError(ex.Message, "Connecting To Adb Server in Custom Command Window"
                                          , new string[] { "Stack Trace: ", ex.StackTrace });
            }
        }

        private void adbProc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Runs on a pool thread for every output line; e.Data is null when the stream closes,
            // which the check below skips.
            line = e.Data;
            try
            {
                int i = 0;
                string name = "";
                string phone = "";

                // sqlite3 separates columns with '|' by default, so a row reads like
                // "Ann|5551234"; lines without '|', such as cmd's own output, are skipped.
                if (line != null && line.Contains("|"))
                {
                    for (; i < line.Length && line[i] != '|'; i++)
                    {
                        name += line[i];
                    }

                    // Steps over the '|'; the phone takes the rest of the line, so "Ann|5551234"
                    // gives name "Ann" and phone "5551234".
                    i++;
                    for (; i != line.Length; i++)
                    {
                        phone += line[i];
                    }

                    // name and phone are fresh locals for each line, so every queued item keeps
                    // its own values.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        lstContactsView.Items.Add(new Contact_Info()
                        {
                            ContactName = name
                            ,
                            PhoneNumber = phone
                        });
                    }));
                }
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Reading ADB Output");
                Core.LogWriter.WriteError(ex.Message, "Reading Adb Server Output", new string[]{ "Stack Trace:", ex.StackTrace});
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                RunAdbProcess();

                string command = "shell su -c \"sqlite3 /data/data/com.android.providers.contacts/databases/contacts2.db select\\ distinct\\ raw_contacts.display_name,\\ phone_lookup.normalized_number\\ from\\ phone_lookup\\ left\\ outer\\ join\\ raw_contacts\\ on\\ phone_lookup.raw_contact_id=raw_contacts.contact_id\\ and\\ phone_lookup.normalized_number\\ is\\ not\\ null\"";
                // The adb path and command go to cmd's standard input as one line; if the process
                // did not start, this write throws and lands in the catch below.
                adbProc.StandardInput.WriteLine(string.Join(" ", new string[] { Core.Classes.Base.GlobalVariables.AdbPath, command }));
            }
            catch(Exception ex)
            {
                MessageBox.Show("Failed to load contacts", "Droid Manager", MessageBoxButton.OK, MessageBoxImage.Error);
                Core.LogWriter.WriteError(ex.Message, "Executing Custom Command", new string[] { "Stack Trace: ", ex.StackTrace });
            }

        }


    }

    /// <summary>
    /// Row object for one contact shown in lstContactsView.
    /// </summary>
    class Contact_Info
    {
        private string _ContactName, _PhoneNumber;

        public string ContactName
        {
            get { return _ContactName; }
            set { _ContactName = value; }
        }

        public string PhoneNumber
        {
            get { return _PhoneNumber; }
            set { _PhoneNumber = value; }
        }
    }
}
