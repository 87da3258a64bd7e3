/*
 * Runs adb commands typed by the user through one hidden cmd.exe process and shows their output in
 * a transcript. RunAdbProcess starts cmd.exe with redirected input and output when the window
 * loads. Each command is cleaned by CheckCommand, prefixed with the adb path, written as one line
 * to cmd's input, and added to the history list. Output lines arrive off the UI thread in
 * adbProc_OutputDataReceived, which drops echo lines and passes the rest to the transcript through
 * the Dispatcher and to lastCommandOutput. The history, the last command's output and the whole
 * transcript can each be saved to a text file, and closing the window kills the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace DroidManager.Custom_Controls
{
    /// <summary>
    /// Interaction logic for CustomCommands.xaml
    /// </summary>
    public partial class CustomCommands
    {
        /// <summary>
        /// Output lines kept for the latest command; a new list is made each time a command is
        /// sent, so an export holds only that command's lines.
        /// </summary>
        private List<string> lastCommandOutput = new List<string>();
        /// <summary>
        /// A cmd.exe process, not adb itself: each command is written to its standard input as a
        /// full command line that starts with the adb path.
        /// </summary>
        Process adbProc;
        int outputLineCount;

        /// <summary>
        /// True until the first command is sent; the first history item is removed then, and
        /// double-clicks on the history are ignored before that.
        /// </summary>
        private bool firstCommand = true;
        /// <summary>
        /// Set false just before a command is sent so that the next output line is dropped, and set
        /// true again by every line that is received.
        /// </summary>
        private bool readOutput = true;
        /// <summary>
        /// A non-zero flag makes Window_Loaded run startCommand at once and lock the window size.
        /// </summary>
        private int startFlag;
        private string startCommand;

        public CustomCommands(string command = "", int flag = 0)
        {
            InitializeComponent();
            startFlag = flag;
            startCommand = command;
        }

        private void txtResult_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Keeps the newest output in view as lines are appended.
            txtResult.ScrollToEnd();
        }

        private void btnExecuteCommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Nothing is sent if the process object was never created.
                if (adbProc != null)
                {
                    // A cmd process that has ended is started again with the same StartInfo, and
                    // asynchronous line reading has to be begun again for the new run.
                    if (adbProc.HasExited)
                    {
                        adbProc.Start();
                        adbProc.BeginOutputReadLine();
                    }
                    outputLineCount = 0;
                    readOutput = false;
                    lastCommandOutput = new List<string>();
                    txtResult.AppendText("--------------------------------------------------------\n" +
                                         DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Label_Command") +
                                         txtCommand.Text +
                                         "\n--------------------------------------------------------\n");
                    // The line written is the adb path, a space and the checked command; for
                    // example, with the Shell Command box checked, "adb ls /sdcard" is sent as the
                    // adb path followed by "shell ls /sdcard".
                    adbProc.StandardInput.WriteLine(string.Join(" ", DroidManager.Core.Classes.Base.GlobalVariables.AdbPath, CheckCommand(txtCommand.Text)));
                    if (firstCommand)
                    {
                        lstBoxCommands.Items.RemoveAt(0);
                        firstCommand = false;
                    }
                    // The text as typed, not the checked form, goes into the history; the output
                    // filter compares each line against this last item.
                    lstBoxCommands.Items.Add(txtCommand.Text);
                    txtCommand.Text = "";
                }
            }
            catch (Exception ex)
            {
                txtResult.AppendText(DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Error_ExecutingCustomCommand") + "\n");
                DroidManager.Core.LogWriter.WriteError(ex.Message, "Executing Custom Command",
                                                                           new[] { "Stack Trace: ", ex.StackTrace });
            }
        }

        private void RunAdbProcess()
        {
            try
            {
                // The process object and its output handler are created only once, so calling this
                // again does not add the handler a second time.
                if (adbProc == null)
                {
                    adbProc = new Process();
                    adbProc.OutputDataReceived += adbProc_OutputDataReceived;
                }

                // cmd.exe runs hidden with both streams redirected, so commands are fed through
                // StandardInput and output is read line by line as UTF-8.
                var cmdInfo = new ProcessStartInfo("cmd.exe")
                                  {
                                      CreateNoWindow = true,
                                      UseShellExecute = false,
                                      RedirectStandardOutput = true,
                                      RedirectStandardInput = true,
                                      StandardOutputEncoding = Encoding.UTF8, 
                                      WindowStyle = ProcessWindowStyle.Hidden
                                  };

                adbProc.StartInfo = cmdInfo;
                adbProc.EnableRaisingEvents = true;
                // Reading can begin only after Start; from then on OutputDataReceived is raised
                // off the UI thread for each line.
                adbProc.Start();
                adbProc.BeginOutputReadLine();
            }
            catch (Exception ex)
            {
                txtResult.AppendText(DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Error_FailedToConnectToServer"));
                DroidManager.Core.LogWriter.WriteError(ex.Message,
                                                            "Connecting To Adb Server in Custom Command Window",
                                                            new[] { "Stack Trace: ", ex.StackTrace });
            }
        }

        private string CheckCommand(string Command)
        {
            // Matches "adb" at the start, after optional whitespace, only when whitespace or the
            // end follows, so a word such as "adbd" is left alone.
            var re = new Regex(@"^\s*adb(?=\s|$)");
            var mc = re.Match(Command);
            if (mc.Success)
            {
                // Removes a leading "adb" word only, because the adb path is added again when the
                // command is sent. For example, "adb devices" becomes " devices", while
                // "push C:\adb\a.txt /sdcard/" is kept as typed.
                Command = re.Replace(Command, "");
            }
            // One leading whitespace character is dropped, such as the space left after "adb"; for
            // "adb  devices" the result still starts with one space.
            if (Command[0].ToString().Trim().Length.Equals(0))
            {
                Command = Command.Substring(1);
            }
            // When the Shell Command box is checked, "shell" is put in front unless the text
            // already contains "shell" as a word of its own.
            if (chkIsShellCommand.IsChecked.Value && !Regex.IsMatch(Command, @"(^|\s)shell(\s|$)"))
                Command = string.Join(" ", "shell", Command);
            // Only the whole text "exit", in any letter case, asks for confirmation; once the
            // shell prefix is added it reads "shell exit" and is sent as it is.
            if (Command.ToLower().Equals("exit"))
            {
                MessageBoxResult result = MessageBox.Show(DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Header_ExecutingExitCommand"), "Droid Manager",
                                                           MessageBoxButton.YesNo, MessageBoxImage.Question);
                switch (result)
                {
                    case MessageBoxResult.No:
                        {
                            // Declining turns the command into a single space, so only the adb
                            // path and spaces are written to cmd.
                            Command = " ";
                            break;
                        }
                    case MessageBoxResult.Yes:
                        {
                            // Closing the window raises Window_Closing, which kills the cmd
                            // process.
                            Close();
                            break;
                        }
                }
            }
            return Command;
        }

        private void adbProc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                string line;
                // A line is shown only if it is not blank, is not the first line after a command
                // was sent, and does not contain the last history entry, so lines that repeat the
                // typed command stay out of the transcript.
                if ((!(line= e.Data).Trim().Length.Equals(0))
                    && readOutput && !line.Contains(lstBoxCommands.Items[lstBoxCommands.Items.Count-1].ToString()))
                {
                    // This handler runs off the UI thread, so the text box is changed through the
                    // Dispatcher.
                    Dispatcher.BeginInvoke((Action) (() => { txtResult.AppendText(line+"\n");}));
                    lastCommandOutput.Add(e.Data);
                }
                outputLineCount++;
                readOutput = true;
            }
            catch (Exception ex)
            {
                DroidManager.Core.LogWriter.WriteError(ex.Message, "Reading Adb Server Output",
                                                            new[] { "Stack Trace:", ex.StackTrace });
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            txtCommand.Focus();
            // The process has to exist before the start command runs, because
            // btnExecuteCommand_Click sends nothing while adbProc is null.
            RunAdbProcess();
            if (startFlag != 0)
            {
                txtCommand.Text = startCommand;
                btnExecuteCommand_Click(this, new RoutedEventArgs());
                this.ResizeMode = System.Windows.ResizeMode.NoResize;
            }
        }

        private void txtCommand_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter runs the command only when the box holds more than whitespace, the same
                // rule that enables the Execute button.
                if (!txtCommand.Text.Trim().Length.Equals(0))
                    btnExecuteCommand_Click(this, new RoutedEventArgs());
            }
        }

        private void Window_Closing(object sender,  System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Kills the cmd process; if it was never started or has already exited, the
                // exception is logged and the window still closes.
                adbProc.Kill();
            }catch (Exception ex)
            {
                DroidManager.Core.LogWriter.WriteError(ex.Message, "Closing ADB Process in Custom Command Execution",
                                                            new[] { "Stack Trace: ", ex.StackTrace });
            }
        }

        private void btnExportCommandList_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog1 = new Microsoft.Win32.SaveFileDialog
            {
                Title = DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Header_ExportCommands"),
                AddExtension = true,
                OverwritePrompt = true,
                Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                DefaultExt = "txt"
            };
            // The file is written in the FileOk handler, which runs only when the user confirms a
            // file name.
            saveFileDialog1.FileOk += ExportCommandList_FileOk;
            saveFileDialog1.ShowDialog();
        }

        private void ExportCommandList_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var saveFileDialog1 = (Microsoft.Win32.SaveFileDialog) sender;
            // FileMode.Create replaces an existing file; the dialog has already asked before
            // overwriting.
            using (var fs = new System.IO.FileStream(saveFileDialog1.FileName, System.IO.FileMode.Create,
                                              System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
            {
                using (var sw = new System.IO.StreamWriter(fs))
                {
                    sw.WriteLine(DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Label_CommandsExecuted"));
                    sw.WriteLine("--------------------------------------------------------");
                    // Every history entry is written, including the first list item when no
                    // command has run yet.
                    foreach (string item in lstBoxCommands.Items)
                    {
                        sw.WriteLine(item.ToString());
                    }
                    sw.WriteLine("--------------------------------------------------------");
                }
            }
        }

        /// <summary>
        /// Writes the last command and the output lines collected for it. If no command has run,
        /// the placeholder and the lines read so far are written.
        /// </summary>
        private void ExportLastCommand_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var saveFileDialog1 = (Microsoft.Win32.SaveFileDialog) sender;
            using (var fs = new System.IO.FileStream(saveFileDialog1.FileName, System.IO.FileMode.Create,
                                              System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
            {
                using (var sw = new System.IO.StreamWriter(fs))
                {
                    // The latest command is the last history entry, because each command is
                    // appended to the list.
                    sw.WriteLine(string.Join(" ", DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Label_CommandExecuted"),
                                                  lstBoxCommands.Items[lstBoxCommands.Items.Count-1]));
                    sw.WriteLine("--------------------------------------------------------");
                    sw.WriteLine(DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Label_CommandOutput"));
                    foreach (string item in lastCommandOutput)
                    {
                        sw.WriteLine(item);
                    }
                    sw.WriteLine("--------------------------------------------------------");
                }
            }
        }

        private void btnExportLastCommand_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog1 = new Microsoft.Win32.SaveFileDialog
                                      {
                                          Title = DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Header_ExportLastCommandOutput"),
                                          AddExtension = true,
                                          OverwritePrompt = true,
                                          Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                                          DefaultExt = "txt",
                                      };
            saveFileDialog1.FileOk += ExportLastCommand_FileOk;
            saveFileDialog1.ShowDialog();
        }

        private void btnExportAll_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog1 = new Microsoft.Win32.SaveFileDialog
                                      {
                                          Title = DroidManager.Core.Classes.Base.GlobalVariables.GetUIString("Header_ExportAllCommands"),
                                          AddExtension = true,
                                          OverwritePrompt = true,
                                          Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*",
                                          DefaultExt = "txt",
                                      };
            saveFileDialog1.FileOk += ExportAll_FileOk;
            saveFileDialog1.ShowDialog();
        }

        private void ExportAll_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var saveFileDialog1 = (Microsoft.Win32.SaveFileDialog) sender;
            using (var fs = new System.IO.FileStream(saveFileDialog1.FileName, System.IO.FileMode.Create,
                                              System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite))
            {
                using (var sw = new System.IO.StreamWriter(fs))
                {
                    // Writes the whole transcript as shown, with the header placed before each
                    // command's output.
                    sw.Write(txtResult.Text);
                }
            }
        }

        private void lstBoxCommands_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Copies the chosen history entry back into the command box so it can be edited
                // and run again; nothing is copied before the first command has run.
                if (lstBoxCommands.SelectedIndex != -1 && !firstCommand)
                {
                    txtCommand.Text = lstBoxCommands.SelectedItem.ToString();
                }
            }catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void txtCommand_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // The Execute button is enabled only while the text is not all whitespace.
            btnExecuteCommand.IsEnabled = !txtCommand.Text.Trim().Length.Equals(0);
        }
    }
}
