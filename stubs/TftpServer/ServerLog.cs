// Part of the TFTP server stand-in (see Program.cs): its log.

using System;
using System.Globalization;
using System.IO;

namespace TftpServer
{
    /// <summary>
    /// Appends lines to &lt;log folder&gt;/OpenTFTPServerMT&lt;yyyyMMdd&gt;.log, the file
    /// batchFirmwareUpdatePopup reads. Each line is "[dd-MMM-yy HH:mm:ss] text": the reader takes
    /// characters 1 to 18 as the time and keeps lines dated at or after the start of its run, so the
    /// time is rounded up to the whole second (a line is never dated before what it reports).
    /// The file is opened for each line and shared, since the program truncates it in place.
    /// </summary>
    internal class ServerLog
    {
        private readonly string folder;
        private readonly object writeLock = new object();

        public ServerLog(string folder)
        {
            this.folder = folder;
        }

        public void Write(string text)
        {
            DateTime now = DateTime.Now;
            DateTime stamp = new DateTime((now.Ticks + TimeSpan.TicksPerSecond - 1) / TimeSpan.TicksPerSecond * TimeSpan.TicksPerSecond);
            string line = "[" + stamp.ToString("dd-MMM-yy HH:mm:ss", CultureInfo.InvariantCulture) + "] " + text;
            string path = Path.Combine(folder, "OpenTFTPServerMT" + now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");

            lock (writeLock)
            {
                Directory.CreateDirectory(folder);
                using (FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.WriteLine(line);
                }
            }
        }
    }
}
