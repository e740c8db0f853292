// Stand-in for the LNS server's network interface: the link to the network side of the co-processor
// stand-in (LONNET-PROTOCOL.md), over TCP on this machine at the port of the setting LNS_NET_PORT
// (default 1628). This node's address is domain 0, subnet 1, node 126; the firmware answers the
// explicit messages it gets from there to that address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Echelon.LNS.Interop
{
    internal static class LonNet
    {
        private const byte QUERY_NV = 0x06, NV_VALUE = 0x0A, MSG_IN = 0x0E, MSG_OUT = 0x0F;
        private const byte DOMAIN = 0, SUBNET = 1, NODE = 126;
        private const int ANSWER_TIMEOUT = 1000;

        internal static readonly List<LcaMsgMonitorPoint> MonitorPoints = new List<LcaMsgMonitorPoint>();
        private static readonly object sync = new object();
        private static readonly object reading = new object();
        private static NetworkStream stream;
        private static int query = -1;
        private static byte[] answer;

        /// <summary>
        /// Reads the value the co-processor holds for the firmware's NV; throws when there is none.
        /// </summary>
        internal static byte[] ReadNv(int index)
        {
            lock (reading)
            {
                lock (sync)
                {
                    query = index;
                    answer = null;
                }
                Send(QUERY_NV, (byte)index);
                lock (sync)
                {
                    if (answer == null)
                        Monitor.Wait(sync, ANSWER_TIMEOUT);
                    query = -1;
                    if (answer == null || answer.Length == 0)
                        throw new IOException("The device holds no value for NV " + index);
                    return answer;
                }
            }
        }

        internal static void WriteNv(int index, byte[] data)
        {
            Send(NV_VALUE, new[] { (byte)index, (byte)data.Length }.Concat(data).ToArray());
        }

        /// <summary>
        /// A message that can't be sent is lost, as on the wire: the sender's own retries handle it.
        /// </summary>
        internal static void SendMessage(int code, byte[] data)
        {
            try
            {
                Send(MSG_IN, new[] { (byte)code, (byte)0, (byte)0, DOMAIN, SUBNET, NODE, (byte)data.Length }.Concat(data).ToArray());
            }
            catch (Exception)
            {
            }
        }

        private static void Send(byte code, params byte[] payload)
        {
            byte[] frame = new[] { code, (byte)(payload.Length + 2) }.Concat(payload).ToArray();
            NetworkStream link = Link();
            try
            {
                lock (link)
                    link.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
                Drop(link);
                throw;
            }
        }

        private static NetworkStream Link()
        {
            lock (sync)
            {
                if (stream == null)
                {
                    string port = Environment.GetEnvironmentVariable("LNS_NET_PORT");
                    TcpClient client = new TcpClient();
                    client.Connect(IPAddress.Loopback, port == null ? 1628 : int.Parse(port));
                    stream = client.GetStream();
                    new Thread(Receive) { IsBackground = true }.Start(stream);
                }
                return stream;
            }
        }

        private static void Drop(NetworkStream link)
        {
            lock (sync)
            {
                if (stream == link)
                    stream = null;
            }
            link.Close();
        }

        /// <summary>
        /// Frames are [code, total length, payload]: NV_VALUE [index, length, data] answers a query,
        /// MSG_OUT [code, service, auth, priority, tag, format, domain, subnet, node, length, data]
        /// carries a message of the firmware, kept when it is addressed to this node.
        /// </summary>
        private static void Receive(object state)
        {
            NetworkStream link = (NetworkStream)state;
            byte[] head = new byte[2];
            try
            {
                while (Fill(link, head))
                {
                    byte[] p = new byte[Math.Max(head[1] - 2, 0)];
                    if (!Fill(link, p))
                        break;
                    if (head[0] == NV_VALUE && p.Length >= 2)
                        lock (sync)
                        {
                            if (p[0] == query)
                            {
                                answer = p.Skip(2).Take(p[1]).ToArray();
                                Monitor.PulseAll(sync);
                            }
                        }
                    else if (head[0] == MSG_OUT && p.Length >= 10 && p[6] == DOMAIN && p[7] == SUBNET && p[8] == NODE)
                        lock (MonitorPoints)
                            foreach (LcaMsgMonitorPoint point in MonitorPoints.Where(m => m.MsgCode == p[0]))
                                point.Receive(p.Skip(10).Take(p[9]).ToArray());
                }
            }
            catch (Exception)
            {
                // The link is gone; the next call opens a new one.
            }
            Drop(link);
        }

        private static bool Fill(NetworkStream link, byte[] buffer)
        {
            for (int got = 0, n; got < buffer.Length; got += n)
                if ((n = link.Read(buffer, got, buffer.Length - got)) == 0)
                    return false;
            return true;
        }
    }
}
