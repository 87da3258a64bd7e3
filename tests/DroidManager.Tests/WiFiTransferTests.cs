/*
 * Checks SendFiles.SendFile against a loopback listener: one connection carries a 1024-byte header
 * and then the file bytes until the sender closes. Port 0 lets the system pick a free port, which
 * is read back from LocalEndpoint and passed to SendFile.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DroidManager.Tests
{
    /// <summary>
    /// The WiFi send (SendFiles) against a listener that reads the way ReceiveFiles does: the first
    /// 1024 bytes "name;size;", then the data until the sender closes. ReceiveFiles itself reports
    /// into WPF controls, which do not load here.
    /// </summary>
    public class WiFiTransferTests
    {
        [Fact]
        public void SendFileGivesNameSizeAndBytesOnOneConnection()
        {
            string file = Path.Combine(Path.GetTempPath(), "dm-wifi-" + Guid.NewGuid().ToString("N") + ".bin");
            byte[] data = new byte[300000];
            new Random(8).NextBytes(data);
            File.WriteAllBytes(file, data);
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                // The receiving side runs on its own task so it can accept the connection while
                // SendFile runs on the test thread.
                Task<Tuple<string, byte[]>> receive = Task.Run(() =>
                {
                    using (Socket socket = listener.AcceptSocket())
                    {
                        byte[] fileInformation = new byte[1024];
                        // Receive may return fewer bytes than asked for, so the header is read in
                        // a loop until all 1024 have arrived.
                        for (int got = 0; got < 1024; )
                            got += socket.Receive(fileInformation, got, 1024 - got, SocketFlags.None);
                        MemoryStream received = new MemoryStream();
                        byte[] buffer = new byte[4096];
                        // A Receive that returns zero bytes means the sender has closed, which
                        // ends the data.
                        for (int n; (n = socket.Receive(buffer)) > 0; )
                            received.Write(buffer, 0, n);
                        return Tuple.Create(Encoding.ASCII.GetString(fileInformation), received.ToArray());
                    }
                });
                long reported = 0;
                SendFiles.SendFile(IPAddress.Loopback.ToString(), file, sent => reported = sent, ((IPEndPoint)listener.LocalEndpoint).Port);

                Assert.True(receive.Wait(TimeSpan.FromSeconds(30)));
                string[] fields = receive.Result.Item1.Split(';');
                Assert.Equal(Path.GetFileName(file), fields[0]);
                Assert.Equal(data.Length, int.Parse(fields[1]));
                // The rest of the 1024-byte header after the last semicolon is NUL bytes, so the
                // third field is empty once they are trimmed.
                Assert.Equal("", fields[2].TrimEnd('\0'));
                Assert.Equal(data, receive.Result.Item2);
                // The progress callback's last value must equal the full length, 300000.
                Assert.Equal(data.Length, reported);
            }
            finally
            {
                listener.Stop();
                File.Delete(file);
            }
        }
    }
}
