using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace DroidManager
{
    /// <summary>
    /// The sending end of ReceiveFiles: one file per connection to port 8000, first 1024 bytes of
    /// file information "name;size;" (ASCII, the rest zeros), then the file's bytes.
    /// </summary>
    static class SendFiles
    {
        public const int Port = 8000;

        /// <summary>
        /// Sends one PC file to the receiver at address (an IP address or a host name). progress
        /// gets the bytes sent so far after each block.
        /// </summary>
        public static void SendFile(string address, string filePath, Action<long> progress, int port = Port)
        {
            FileInfo file = new FileInfo(filePath);
            byte[] fileInformation = new byte[1024];
            Encoding.ASCII.GetBytes(file.Name + ";" + file.Length + ";").CopyTo(fileInformation, 0);
            using (TcpClient client = new TcpClient())
            {
                client.Connect(address, port);
                using (NetworkStream stream = client.GetStream())
                using (FileStream data = file.OpenRead())
                {
                    stream.Write(fileInformation, 0, fileInformation.Length);
                    byte[] buffer = new byte[64 * 1024];
                    long sent = 0;
                    int read;
                    while ((read = data.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stream.Write(buffer, 0, read);
                        sent += read;
                        progress(sent);
                    }
                }
            }
        }
    }
}
