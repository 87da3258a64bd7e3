/*
 * Receives one file over TCP and saves it to a local folder, reporting progress into a TextBox and
 * a TextBlock. CreateTCPListener must succeed first. startReceiving then blocks until one client
 * connects, reads a fixed 1024-byte ASCII header of the form name;size; and writes the remaining
 * bytes to disk until the stated size arrives or the client closes. StopListener stops the
 * listener so a blocked accept throws and startReceiving prints the error. All UI updates are
 * queued through the controls' dispatchers.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Windows.Controls;
using System.Windows;
using System.IO;


namespace DroidManager
{
    class ReceiveFiles
    {
        // To Refer To A TextBox Control From ProgressReport Window
        TextBox txtProcessStatus;
        Socket socket;
        /// <summary>
        /// Assigned only in CreateTCPListener, so StopListener needs that call to have happened
        /// first.
        /// </summary>
        TcpListener Listen;
        TextBlock blkStatus;

        public ReceiveFiles(TextBox txtStatus, TextBlock dataSent)
        {
            txtProcessStatus = txtStatus;
            blkStatus = dataSent;
        }

        // Creates A TCP Listen For Incoming Connections, False When It Could Not Start
        public bool CreateTCPListener(String LocalIPAddress)
        {
            // IPAddress.Parse runs before the try, so a malformed address throws to the caller
            // instead of returning false.
            Listen = new TcpListener(IPAddress.Parse(LocalIPAddress), SendFiles.Port);
            try
            {
                Listen.Start();
                return true;
            }
            catch(Exception ex)
            {
                
                printStatus(ex.Message);
                return false;
            }
        }

        // Stops Listening, So A Waiting startReceiving Returns
        public void StopListener()
        {
            Listen.Stop();
        }

        // To Receive Data From Connected Client
        public void startReceiving(String DestinationAddress)
        {
            // Queued before any printStatus call, so the reset happens before the new messages are
            // appended.
            txtProcessStatus.Dispatcher.BeginInvoke(new Action(() => { txtProcessStatus.Text = "--"; }));
            printStatus("Waiting For Client To Connect");

            try
            {
                socket = Listen.AcceptSocket();
                printStatus("Connected To Client");

                ASCIIEncoding stcInfo = new ASCIIEncoding();
                byte[] ByteName = new byte[1024];
                // First 1024 Bytes Consists Of File Information Like File Name And Size; They May Arrive In Parts
                for (int got = 0, part = 1; got < 1024 && part > 0; got += part)
                {
                    // The offset lets each Receive continue where the last one stopped, for
                    // example 600 bytes then 424; a return of 0 means the client closed and ends
                    // the loop early.
                    part = socket.Receive(ByteName, got, 1024 - got, SocketFlags.None);
                }
                String stop = ";";
                string FileNameExtract = "";
                int posOfStop = 0;
                // ASCII decoding yields one character per byte, so index i in this string lines up
                // with ByteName[i] below.
                string getFileName = stcInfo.GetString(ByteName);

                // Terminates When Buffering Stops Or When End Of ByteName Is Reached
                for (int i = 0; i < 1024; i++)
                {
                    if (getFileName[i].ToString() != stop)
                    {
                        FileNameExtract += getFileName[i].ToString();
                    }
                    else
                    {
                        // posOfStop points just past the first ';'; for "dir/a.txt;2048;" the name
                        // is "dir/a.txt" and posOfStop is 10.
                        posOfStop = i + 1;
                        break;
                    }
                }

                // Save Name Of Incoming File
                string Filename = FileNameExtract;
                FileNameExtract = "";
                // The size field is copied into ten bytes, so it holds at most ten digits.
                byte[] FileSize = new byte[10];

                int k = 0;
                // Extract File Size And Start From End Of Stop Symbol
                for (int i = posOfStop; i < 1024; i++)
                {
                    if (getFileName[i].ToString() == stop)
                    {
                        break;
                    }
                    else
                    {
                        FileSize[k] = ByteName[i];
                        k++;
                    }
                }

                // Convert File Size To Readable String
                FileNameExtract = stcInfo.GetString(FileSize);


                // A size field that is not a number makes int.Parse throw, which the outer catch
                // prints.
                int size = int.Parse(FileNameExtract);

                // Save File In Buffer
                printStatus("Receiving File: " + Filename + "\n-- Size: " + TotalFileSize(size));
                // Each Receive reads up to 4 MiB (1024 × 4096 bytes) into this buffer.
                byte[] buffer = new Byte[1024 * 4096];
                // Save Bits That Have Not Been Received Yet
                int check = 0;
                int sent = 0;
                // Keep Only The Name Of The Incoming File Without Its Folder
                string SaveName = Path.GetFileName(Filename.Substring(Filename.LastIndexOf("/") + 1));

                // FileMode.Create replaces any existing file of that name in the destination.
                FileStream received = new FileStream(DestinationAddress + "\\" + SaveName, FileMode.Create);
                try
                {
                    while (true)
                    {
                        // Get Current Receiving Status
                        check = socket.Receive(buffer);
                        // Save Bits In File
                        for (int i = 0; i < check; i++)
                        {
                            received.WriteByte(buffer[i]);
                        }
                        // Increment Of Bits That Have Already Been Sent                        
                        sent = sent + check;

                        // The lambda reads sent when the dispatcher runs it, not when it is
                        // queued, so the shown figure can already include later chunks.
                        blkStatus.Dispatcher.BeginInvoke(new Action(() => { blkStatus.Text = "Received: " + Progress(sent) + " From: " + TotalFileSize(size); }));

                        // When Full File Has Been Received Or The Client Has Disconnected Close
                        if (sent == size || check == 0)
                        {
                            break;
                        }

                    }
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
               
                    // Reached after the loop ends or after a receive error, so the file is closed
                    // on both paths before the result is judged.
                    received.Close();
                
                // A Client That Disconnected Early Or A Socket Error Leaves The File Short Of Its Size
                if (sent == size)
                {
                    printStatus("File Successfully Received and Saved To Hard Disk");
                }
                else
                {
                    printStatus("File Incomplete: Received " + Progress(sent) + " Of " + TotalFileSize(size));
                }
            }
            catch (Exception ex)
            {
                printStatus("\n-- " + ex.Message);
            }
        }

        // To Inform User About Errors In Status Box
        public void printStatus(String Message)
        {
            // Appends rather than replaces, so messages pile up under the "--" set at the start of
            // startReceiving.
            txtProcessStatus.Dispatcher.BeginInvoke(new Action(() => { txtProcessStatus.Text += "\n-- " + Message; }));
        }

        private string Progress(int totalSent)
        {
            // The unit is picked by decimal digit count and scaled by powers of 1024 with integer
            // division: 999 gives "999 Bytes", 5000 has four digits and gives 5000/1024 = "4 KB",
            // and 1500000 has seven digits and gives "1 MB".
            if (totalSent.ToString().Length > 0 && totalSent.ToString().Length < 4)
            {
                return totalSent + " Bytes";
            }
            else
                if (totalSent.ToString().Length > 3 && totalSent.ToString().Length < 7)
                {
                    return (totalSent / 1024) + " KB";
                }
                else
                    if (totalSent.ToString().Length > 6 && totalSent.ToString().Length < 10)
                    {
                        return (totalSent / 1024 / 1024) + " MB";
                    }
                    else
                    {
                        return (totalSent / 1024 / 1024 / 1024) + " GB";
                    }
        }

        private string TotalFileSize(int FileSize)
        {
            // Same digit-count rule as Progress, applied to the size announced in the header.
            if (FileSize.ToString().Length > 0 && FileSize.ToString().Length < 4)
            {
                return FileSize + " Bytes";
            }
            else
                if (FileSize.ToString().Length > 3 && FileSize.ToString().Length < 7)
                {
                    return (FileSize / 1024) + " KB";
                }
                else
                    if (FileSize.ToString().Length > 6 && FileSize.ToString().Length < 10)
                    {
                        return (FileSize / 1024 / 1024) + " MB";
                    }
                    else
                    {
                        return (FileSize / 1024 / 1024 / 1024) + " GB";
                    }
        }


    }
}
