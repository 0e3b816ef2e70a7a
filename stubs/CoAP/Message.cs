// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): the RFC 7252 datagram format shared by client and server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace CoAP
{
    /// <summary>
    /// One CoAP datagram: 4-byte header, token, delta-encoded options (only Uri-Host, Uri-Path
    /// and Content-Format are written or read), then 0xFF and the payload.
    /// </summary>
    internal class Message
    {
        internal const int Con = 0;
        internal const int Non = 1;
        internal const int Ack = 2;

        private const int OptionUriHost = 3;
        private const int OptionUriPath = 11;
        private const int OptionContentFormat = 12;

        private static int lastMessageId = new Random().Next(0x10000);
        private static readonly Random random = new Random();

        internal int Type;
        internal int Code;
        internal int MessageId;
        internal byte[] Token = new byte[0];
        internal string Host;
        internal List<string> Path = new List<string>();
        /// <summary>-1 when the message carries no Content-Format option.</summary>
        internal int ContentFormat = -1;
        internal byte[] Payload = new byte[0];

        internal static int NextMessageId()
        {
            return Interlocked.Increment(ref lastMessageId) & 0xFFFF;
        }

        internal static byte[] NewToken()
        {
            byte[] token = new byte[4];
            lock (random)
            {
                random.NextBytes(token);
            }
            return token;
        }

        internal byte[] Encode()
        {
            MemoryStream stream = new MemoryStream();
            stream.WriteByte((byte)(0x40 | (Type << 4) | Token.Length));
            stream.WriteByte((byte)Code);
            stream.WriteByte((byte)(MessageId >> 8));
            stream.WriteByte((byte)MessageId);
            stream.Write(Token, 0, Token.Length);

            int last = 0;
            if (Host != null)
                WriteOption(stream, ref last, OptionUriHost, Encoding.UTF8.GetBytes(Host));
            foreach (string segment in Path)
                WriteOption(stream, ref last, OptionUriPath, Encoding.UTF8.GetBytes(segment));
            if (ContentFormat >= 0)
                WriteOption(stream, ref last, OptionContentFormat, UintBytes(ContentFormat));

            if (Payload != null && Payload.Length > 0)
            {
                stream.WriteByte(0xFF);
                stream.Write(Payload, 0, Payload.Length);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Returns null for anything that is not a well-formed version 1 message.
        /// </summary>
        internal static Message Decode(byte[] data, int length)
        {
            try
            {
                if (length < 4 || (data[0] >> 6) != 1 || (data[0] & 0x0F) > 8)
                    return null;

                Message m = new Message();
                m.Type = (data[0] >> 4) & 0x03;
                m.Code = data[1];
                m.MessageId = (data[2] << 8) | data[3];
                int pos = 4;
                m.Token = new byte[data[0] & 0x0F];
                Array.Copy(data, pos, m.Token, 0, m.Token.Length);
                pos += m.Token.Length;

                int number = 0;
                while (pos < length)
                {
                    if (data[pos] == 0xFF)
                    {
                        pos++;
                        m.Payload = new byte[length - pos];
                        Array.Copy(data, pos, m.Payload, 0, m.Payload.Length);
                        break;
                    }
                    int delta = data[pos] >> 4;
                    int size = data[pos] & 0x0F;
                    pos++;
                    delta = ReadExtended(data, ref pos, delta);
                    size = ReadExtended(data, ref pos, size);
                    if (delta < 0 || size < 0 || pos + size > length)
                        return null;

                    number += delta;
                    if (number == OptionUriHost)
                        m.Host = Encoding.UTF8.GetString(data, pos, size);
                    else if (number == OptionUriPath)
                        m.Path.Add(Encoding.UTF8.GetString(data, pos, size));
                    else if (number == OptionContentFormat)
                    {
                        m.ContentFormat = 0;
                        for (int i = 0; i < size; i++)
                            m.ContentFormat = (m.ContentFormat << 8) | data[pos + i];
                    }
                    pos += size;
                }
                return m;
            }
            catch (IndexOutOfRangeException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        private static void WriteOption(Stream stream, ref int last, int number, byte[] value)
        {
            int delta = number - last;
            last = number;
            stream.WriteByte((byte)((Nibble(delta) << 4) | Nibble(value.Length)));
            WriteExtended(stream, delta);
            WriteExtended(stream, value.Length);
            stream.Write(value, 0, value.Length);
        }

        private static int Nibble(int value)
        {
            return value < 13 ? value : value < 269 ? 13 : 14;
        }

        private static void WriteExtended(Stream stream, int value)
        {
            if (value >= 269)
            {
                stream.WriteByte((byte)((value - 269) >> 8));
                stream.WriteByte((byte)(value - 269));
            }
            else if (value >= 13)
            {
                stream.WriteByte((byte)(value - 13));
            }
        }

        private static int ReadExtended(byte[] data, ref int pos, int nibble)
        {
            if (nibble == 13)
                return data[pos++] + 13;
            if (nibble == 14)
            {
                int value = ((data[pos] << 8) | data[pos + 1]) + 269;
                pos += 2;
                return value;
            }
            return nibble == 15 ? -1 : nibble;
        }

        /// <summary>
        /// Unsigned option value in the fewest bytes (0 is the empty value).
        /// </summary>
        private static byte[] UintBytes(int value)
        {
            List<byte> bytes = new List<byte>();
            for (; value > 0; value >>= 8)
                bytes.Insert(0, (byte)value);
            return bytes.ToArray();
        }
    }
}
