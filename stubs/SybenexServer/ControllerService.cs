// Part of the stand-in for the product server (see Program.cs): a plain stand-in for the video
// matrix controller, a device. It reads [Int16 LE length][body] frames on a TCP port of this
// machine, signs keyboards on from the data file, keeps its routing state from their key lines
// and answers each batch of lines with a monitor data frame built from that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Sybenex.Stubs.Server
{
    public class ControllerService
    {
        private readonly ServerData m_data;
        private readonly TcpListener m_listener;

        public ControllerService(ServerData data, int iPort)
        {
            m_data = data;
            m_listener = new TcpListener(IPAddress.Loopback, iPort);
            m_listener.Start();
            Thread accept = new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = m_listener.AcceptTcpClient();
                    Thread session = new Thread(() => Serve(client));
                    session.IsBackground = true;
                    session.Start();
                }
            });
            accept.IsBackground = true;
            accept.Start();
        }

        /// <summary>
        /// One keyboard's link: its frames, its state and its answers.
        /// </summary>
        private class Link
        {
            public int KeyboardId;
            public short Monitor = 1;
            public short Camera;
            public int PendingKey;
            public int Speed;
            public int Number = -1;
            public int LastKey;
            public int LastNumber;
            public short Sequence;
            public bool Changed;
            public byte Error;
            /// <summary>The presets set, as camera * 10000 + preset.</summary>
            public readonly HashSet<int> Presets = new HashSet<int>();
        }

        private void Serve(TcpClient client)
        {
            Link link = new Link();
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    BinaryReader reader = new BinaryReader(stream);
                    while (true)
                    {
                        short sLength = reader.ReadInt16();
                        byte[] body = reader.ReadBytes(sLength);
                        Handle(link, body, stream);
                        if (!stream.DataAvailable)
                        {
                            Flush(link);
                            if (link.Changed)
                            {
                                link.Changed = false;
                                Send(stream, MonitorFrame(link));
                            }
                        }
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }
            catch (IOException)
            {
            }
        }

        private void Handle(Link link, byte[] body, NetworkStream stream)
        {
            if (body.Length == 0 || (body.Length == 3 && body[0] == (byte)'T'))
            {
                return;
            }
            if (body[0] == 63 && body[1] == 1)
            {
                // Sign-on: operator at 3, keyboard at 7. A keyboard of the data file with its
                // operator gets status 8 and its monitor; anything else gets status 0.
                int iOperator = BitConverter.ToInt32(body, 3);
                int iKeyboard = BitConverter.ToInt16(body, 7);
                XElement keyboard = m_data.Root.Elements("Keyboard").FirstOrDefault(k => (int)k.Attribute("Id") == iKeyboard && (int)k.Attribute("OperatorID") == iOperator);
                byte[] reply = new byte[12];
                reply[0] = 63;
                reply[1] = 1;
                reply[2] = 1;
                if (keyboard != null)
                {
                    link.KeyboardId = iKeyboard;
                    link.Monitor = (short)(int)keyboard.Attribute("MonitorNumber");
                    reply[3] = 8;
                    BitConverter.GetBytes((short)link.KeyboardId).CopyTo(reply, 4);
                    BitConverter.GetBytes(link.Monitor).CopyTo(reply, 6);
                }
                Send(stream, reply);
                return;
            }
            if (body[0] == 35)
            {
                Console.WriteLine("Keyboard " + link.KeyboardId + " macro " + Encoding.ASCII.GetString(body, 3, body.Length - 3).TrimEnd('\r'));
                link.LastKey = 603;
                link.Changed = true;
                return;
            }
            string strLine = Encoding.ASCII.GetString(body);
            if (!strLine.StartsWith("*5"))
            {
                Console.WriteLine("Keyboard " + link.KeyboardId + " raw command " + strLine);
                return;
            }
            // "*5" keyboard(3) "K0," keycode "," value "\r"
            string[] parts = strLine.Substring(8).TrimEnd('\r').Split(',');
            Key(link, int.Parse(parts[0]), int.Parse(parts[1]));
        }

        private void Key(Link link, int iKey, int iValue)
        {
            if (iKey >= 5000 && iKey <= 5009)
            {
                if (iValue == 1)
                {
                    link.Number = Math.Max(link.Number, 0) * 10 + (iKey - 5000);
                }
                return;
            }
            if (iKey == 850)
            {
                if (iValue == 1)
                {
                    Commit(link);
                }
                return;
            }
            Flush(link);
            link.PendingKey = iKey;
            link.Speed = iValue;
            link.Number = -1;
        }

        /// <summary>
        /// A key and its number take effect on the enter key: a monitor or camera selection, a
        /// preset, a macro, a sequence, a recorder or a source command.
        /// </summary>
        private void Commit(Link link)
        {
            if (link.PendingKey == 0)
            {
                return;
            }
            int iNumber = Math.Max(link.Number, 0);
            switch (link.PendingKey)
            {
                case 300:
                    link.Monitor = (short)iNumber;
                    break;
                case 301:
                    link.Camera = (short)iNumber;
                    break;
                case 705:
                    link.Error = (byte)(link.Presets.Contains(link.Camera * 10000 + iNumber) ? 0 : 1);
                    break;
                case 706:
                    link.Presets.Add(link.Camera * 10000 + iNumber);
                    break;
            }
            Done(link, iNumber);
        }

        /// <summary>
        /// PTZ keys carry their speed and the camera's number, with no enter key.
        /// </summary>
        private void Flush(Link link)
        {
            if (link.PendingKey >= 100 && link.PendingKey <= 111 || link.PendingKey == 702)
            {
                if (link.Number >= 0)
                {
                    link.Camera = (short)link.Number;
                }
                Done(link, link.Number);
            }
        }

        private void Done(Link link, int iNumber)
        {
            link.LastKey = link.PendingKey;
            link.LastNumber = iNumber;
            link.PendingKey = 0;
            link.Number = -1;
            link.Changed = true;
            if (link.LastKey != 705)
            {
                link.Error = 0;
            }
        }

        /// <summary>
        /// [track Int16][preamble 63][key % 100][key / 100][monitor][number][speed][camera][error].
        /// </summary>
        private static byte[] MonitorFrame(Link link)
        {
            MemoryStream frame = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(frame);
            writer.Write(++link.Sequence);
            writer.Write((byte)63);
            writer.Write((byte)(link.LastKey % 100));
            writer.Write((byte)(link.LastKey / 100));
            writer.Write(link.Monitor);
            writer.Write((short)link.LastNumber);
            writer.Write((short)link.Speed);
            writer.Write(link.Camera);
            writer.Write(link.Error);
            return frame.ToArray();
        }

        private static void Send(NetworkStream stream, byte[] body)
        {
            byte[] frame = new byte[body.Length + 2];
            BitConverter.GetBytes((short)body.Length).CopyTo(frame, 0);
            body.CopyTo(frame, 2);
            stream.Write(frame, 0, frame.Length);
        }
    }
}
