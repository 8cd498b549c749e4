using System;
using System.Security.AccessControl;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Text;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;

namespace PipeServer
{
    class PipeServer
    {
        // Delegate type, instances provided by clients
        public delegate void MessageReceivedHandler(Client client, string message);

        // Events that clients can hook into
        public event MessageReceivedHandler MessageReceived;

        // P/Invoking windows functions, http://pinvoke.net is a good reference
        public const uint DUPLEX = (0x00000003);
        public const uint FILE_FLAG_OVERLAPPED = 0x40000000;
        public const int BUFFER_SIZE = 1024;
        public const int ERROR_PIPE_CONNECTED = 535;
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern SafeFileHandle CreateNamedPipe(
         String pipeName,
         uint dwOpenMode,
         uint dwPipeMode,
         uint nMaxInstances,
         uint nOutBufferSize,
         uint nInBufferSize,
         uint nDefaultTimeOut,
         IntPtr lpSecurityAttributes);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int ConnectNamedPipe(
           SafeFileHandle hNamedPipe,
           IntPtr lpOverlapped);

        /// <summary>
        /// The listen loop reads this on every pass, so a change applies only to instances created
        /// afterwards.
        /// </summary>
        public string PIPENAME = @"\\.\pipe\CFPocketGIS";

        // Property to access pipe name from client
        public string PipeName
        {
            get { return PIPENAME; }
            set { PIPENAME = value; }
        }

        Thread listenThread;
        bool _running;
        bool _needToStop;
        List<Client> clients;

        public PipeServer()
        {
            clients = new List<Client>();
        }

        public class Client
        {
            public SafeFileHandle handle;
            public FileStream stream;
        }

        public void Start()
        {
            CFPlugins.CFPOCKETGIS.WriteLog("Starting PipeServer");
            // Spawn a new thread which will listen for connections
            listenThread = new Thread(new ThreadStart(ListenForClients));
            // Set before the thread starts, so a loop that ends at once leaves it false.
            _running = true;
            listenThread.Start();
        }

        public bool Running { get { return _running; } }

        private void ListenForClients()
        {
            CFPlugins.CFPOCKETGIS.WriteLog("PipeServer: Starting ListenForClients loop");

            // Infite loop to listen for client connections
            while (!_needToStop)
            {
                // Each pass makes a new pipe instance, so every client gets its own handle; up to
                // 255 can exist at once.
                SafeFileHandle clientHandle =
                        CreateNamedPipe(
                        PIPENAME,             // pipe name 
                        FILE_FLAG_OVERLAPPED | DUPLEX, // read/write access 
                        0,       // message type pipe 
                        255,   // max instances 
                        BUFFER_SIZE,        // output buffer size 
                        BUFFER_SIZE,        // input buffer size 
                        0,            // client time-out 
                        IntPtr.Zero);         // no security attributes                    


                if (clientHandle.IsInvalid)
                {
                    // Exit will it auto stops listening, better to disconnect nicely first
                    _running = false;
                    return;
                }

                int success = ConnectNamedPipe(clientHandle, IntPtr.Zero);
                // A client that connected before the call makes it return 0 with
                // ERROR_PIPE_CONNECTED, and that pipe is connected all the same.
                if (success == 0 && Marshal.GetLastWin32Error() != ERROR_PIPE_CONNECTED)
                {
                    // Exit will it auto stops listening, better to disconnect nicely first
                    clientHandle.Close();
                    _running = false;
                    return;
                }

                Client c = new Client();
                c.handle = clientHandle;
                // The stream exists before the client is listed, so SendMessage can write to it
                // at once. isAsync is true to match FILE_FLAG_OVERLAPPED on the pipe handle.
                c.stream = new FileStream(c.handle, FileAccess.ReadWrite, BUFFER_SIZE, true);
                lock (clients)
                {
                    clients.Add(c);
                }


                // Readl all the data on a different worker thread so we dont hold up the
                // main loop
                Thread readThread = new Thread(new ParameterizedThreadStart(Read));
                readThread.Start(c);
            }

            _running = false;
            CFPlugins.CFPOCKETGIS.WriteLog("PipeServer: ListenForClients loop exited");
        }

        private void Read(object clientObj)
        {
            CFPlugins.CFPOCKETGIS.WriteLog("PipeServer: Client connected. Starting Read loop");

            Client c = (Client)clientObj;
            byte[] buffer = new byte[BUFFER_SIZE];
            ASCIIEncoding encoder = new ASCIIEncoding();

            while (true)
            {
                int bytesRead = 0;
                try
                {
                    // Pipe mode 0 is a byte stream, so one Read may hold part of a write or
                    // several writes joined, up to BUFFER_SIZE bytes, and each read is raised as
                    // its own message.
                    bytesRead = c.stream.Read(buffer, 0, BUFFER_SIZE);
                }
                catch
                {
                    // Pipe broken, lets clean up and exit
                    break;
                }

                // Zero bytes means the client closed its end.
                if (bytesRead == 0)
                    // Connection broken, lets clean up and exit
                    break;

                // Let any listners know we received a message
                if (MessageReceived != null)
                    MessageReceived(c, encoder.GetString(buffer, 0, bytesRead));
            }

            c.stream.Close();
            c.handle.Close();
            // The listen, reader and sender threads all touch clients, so every change goes
            // through this lock.
            lock (clients)
            {
                clients.Remove(c);
            }
        }

        public void SendMessage(string message)
        {
            // The lock is held through the writes so a reader thread cannot remove a client during
            // the loop; one slow client delays the rest.
            lock (clients)
            {
                ASCIIEncoding encoder = new ASCIIEncoding();
                // ASCII turns any character above 0x7F into '?'.
                byte[] messageBuffer = encoder.GetBytes(message);

                foreach (Client client in clients)
                {
                    try
                    {
                        client.stream.Write(messageBuffer, 0, messageBuffer.Length);
                        client.stream.Flush();
                    }
                    catch
                    {
                        // The client has gone; its reader thread removes it, and the rest still
                        // get the message.
                    }
                }
            }
        }

        public void Stop()
        {
            CFPlugins.CFPOCKETGIS.WriteLog("Stopping PipeServer");
            // The listen loop checks the flag at the top of its next pass. While it waits in
            // ConnectNamedPipe, a client of the server's own connects to wake it.
            _needToStop = true;
            if (listenThread != null && listenThread.IsAlive)
            {
                try
                {
                    using (NamedPipeClientStream wake = new NamedPipeClientStream(".", Path.GetFileName(PIPENAME)))
                        wake.Connect(1000);
                }
                catch
                {
                    // The loop has ended in the meantime.
                }
            }
        }
    }
}
