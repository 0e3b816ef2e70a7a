// Part of the TFTP server stand-in (see Program.cs): the TFTP protocol, RFC 1350, read requests only.

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TftpServer
{
    /// <summary>
    /// Answers read requests on UDP port 69. Each transfer runs on its own thread and socket (its own
    /// transfer id): 512-byte DATA blocks, each sent again when its ACK does not come within a second, at
    /// most five times. One log line per request, for the client "ip:port":
    /// "Client ip:port file, n Blocks Served" when the last block is acknowledged, otherwise
    /// "Client ip:port file, &lt;reason&gt;" (the reader shows the text after the comma).
    /// </summary>
    internal class FileServer
    {
        public const int Port = 69;

        private const int BlockSize = 512;
        private const int AckTimeout = 1000;
        private const int Retransmits = 5;

        private const int OpRead = 1;
        private const int OpData = 3;
        private const int OpAck = 4;
        private const int OpError = 5;

        private const int ErrorUndefined = 0;
        private const int ErrorFileNotFound = 1;
        private const int ErrorAccessViolation = 2;
        private const int ErrorIllegalOperation = 4;
        private const int ErrorUnknownTransferId = 5;

        private readonly string root;
        private readonly IPAddress address;
        private readonly ServerLog log;
        private Socket listener;

        public FileServer(string root, IPAddress address, ServerLog log)
        {
            this.root = Path.GetFullPath(root);
            this.address = address;
            this.log = log;
        }

        /// <summary>
        /// Binds port 69 (throws SocketException when it cannot) and listens on a background thread.
        /// </summary>
        public void Start()
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            listener.Bind(new IPEndPoint(address, Port));
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen()
        {
            byte[] buffer = new byte[BlockSize + 4];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = listener.ReceiveFrom(buffer, ref remote);
                }
                catch (SocketException)
                {
                    continue;
                }

                IPEndPoint client = (IPEndPoint)remote;
                int opcode = length >= 2 ? (buffer[0] << 8) | buffer[1] : 0;
                string[] fields = Encoding.ASCII.GetString(buffer, 2, Math.Max(length - 2, 0)).Split('\0');
                string fileName = fields.Length > 0 ? fields[0] : "";

                if (opcode == OpRead && fields.Length >= 2)
                {
                    string mode = fields[1];
                    Thread transfer = new Thread(() => Serve(client, fileName, mode));
                    transfer.IsBackground = true;
                    transfer.Start();
                }
                else
                {
                    SendError(listener, client, ErrorIllegalOperation, "Only read requests are served");
                    log.Write("Client " + client + " " + fileName + ", Only read requests are served");
                }
            }
        }

        /// <summary>
        /// Sends one file to the client from a new socket and logs the outcome.
        /// </summary>
        private void Serve(IPEndPoint client, string fileName, string mode)
        {
            string request = "Client " + client + " " + fileName + ", ";
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(new IPEndPoint(address, 0));

                if (!string.Equals(mode, "octet", StringComparison.OrdinalIgnoreCase))
                {
                    SendError(socket, client, ErrorUndefined, "Only octet mode is served");
                    log.Write(request + "Only octet mode is served");
                    return;
                }

                string path = Path.GetFullPath(Path.Combine(root, fileName.TrimStart('/', '\\')));
                if (!path.StartsWith(root + Path.DirectorySeparatorChar))
                {
                    SendError(socket, client, ErrorAccessViolation, "Access violation");
                    log.Write(request + "Access violation");
                    return;
                }
                if (!File.Exists(path))
                {
                    SendError(socket, client, ErrorFileNotFound, "File not found");
                    log.Write(request + "File not found");
                    return;
                }

                try
                {
                    using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        byte[] data = new byte[BlockSize + 4];
                        int blocks = 0;
                        int length;
                        do
                        {
                            blocks++;
                            length = ReadBlock(file, data, 4);
                            ushort block = unchecked((ushort)blocks);
                            data[0] = 0;
                            data[1] = OpData;
                            data[2] = (byte)(block >> 8);
                            data[3] = (byte)block;

                            string failure = SendBlock(socket, client, data, length + 4, block);
                            if (failure != null)
                            {
                                log.Write(request + failure);
                                return;
                            }
                        }
                        while (length == BlockSize);

                        log.Write(request + blocks + " Blocks Served");
                    }
                }
                catch (IOException ex)
                {
                    SendError(socket, client, ErrorUndefined, ex.Message);
                    log.Write(request + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sends a DATA packet until its ACK comes back. Returns null then, or the reason of failure:
        /// no ACK after the retransmits, or an ERROR from the client.
        /// </summary>
        private static string SendBlock(Socket socket, IPEndPoint client, byte[] data, int length, ushort block)
        {
            byte[] reply = new byte[BlockSize + 4];
            for (int attempt = 0; attempt <= Retransmits; attempt++)
            {
                socket.SendTo(data, length, SocketFlags.None, client);
                DateTime deadline = DateTime.UtcNow.AddMilliseconds(AckTimeout);
                while (true)
                {
                    int left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0 || !socket.Poll(left * 1000, SelectMode.SelectRead))
                    {
                        break;
                    }

                    EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    int received;
                    try
                    {
                        received = socket.ReceiveFrom(reply, ref remote);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }

                    if (!remote.Equals(client))
                    {
                        SendError(socket, (IPEndPoint)remote, ErrorUnknownTransferId, "Unknown transfer ID");
                        continue;
                    }
                    int opcode = received >= 4 ? (reply[0] << 8) | reply[1] : 0;
                    if (opcode == OpError)
                    {
                        return "Error from client: " + Encoding.ASCII.GetString(reply, 4, received - 4).TrimEnd('\0');
                    }
                    // An ACK of an earlier block is a duplicate and is not answered (RFC 1350 leaves
                    // the retransmit to the timeout).
                    if (opcode == OpAck && ((reply[2] << 8) | reply[3]) == block)
                    {
                        return null;
                    }
                }
            }
            return "Timeout";
        }

        private static int ReadBlock(FileStream file, byte[] buffer, int offset)
        {
            int total = 0;
            int read;
            while (total < BlockSize && (read = file.Read(buffer, offset + total, BlockSize - total)) > 0)
            {
                total += read;
            }
            return total;
        }

        private static void SendError(Socket socket, IPEndPoint client, int code, string message)
        {
            byte[] text = Encoding.ASCII.GetBytes(message);
            byte[] packet = new byte[text.Length + 5];
            packet[1] = OpError;
            packet[3] = (byte)code;
            Array.Copy(text, 0, packet, 4, text.Length);
            socket.SendTo(packet, client);
        }
    }
}
