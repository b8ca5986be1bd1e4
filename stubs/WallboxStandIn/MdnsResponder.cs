using System.Net;
using System.Net.Sockets;
using System.Text;

namespace WallboxStandIn
{
    /// <summary>
    /// Answers mDNS questions for PTR "_http._tcp.local" with the instance "serial._http._tcp.local",
    /// its SRV record (port 80 on "wallbox&lt;serial with x for -&gt;.local") and the A record of
    /// the stand-in's own address. It listens on UDP 5353 (shared with other stand-ins through
    /// ReuseAddress), joins 224.0.0.251 on the loopback interface only, answers only askers on this
    /// host and always by unicast to the asker's address and port: it never sends to
    /// the multicast group.
    /// </summary>
    internal class MdnsResponder
    {
        private const string Service = "_http._tcp.local";
        private const int Ttl = 10;   // seconds; at most 10 in unicast answers to ordinary queriers

        private readonly IPAddress _address;
        private readonly string _instance;
        private readonly string _host;
        private readonly Socket _socket;

        public MdnsResponder(IPAddress address, string serial)
        {
            _address = address;
            _instance = serial + "." + Service;
            _host = "wallbox" + serial.Replace('-', 'x') + ".local";
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _socket.Bind(new IPEndPoint(IPAddress.Any, 5353));
            _socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse("224.0.0.251"), IPAddress.Loopback));
        }

        public void Start()
        {
            new Thread(Run) { IsBackground = true }.Start();
        }

        private void Run()
        {
            var buffer = new byte[9000];
            while (true)
            {
                try
                {
                    EndPoint sender = new IPEndPoint(IPAddress.Any, 0);
                    int length = _socket.ReceiveFrom(buffer, ref sender);
                    var asker = (IPEndPoint)sender;
                    // A querier bound to 0.0.0.0 that sends over lo shows up with source 0.0.0.0,
                    // which means this host; it is answered on 127.0.0.1.
                    if (asker.Address.Equals(IPAddress.Any))
                    {
                        asker = new IPEndPoint(IPAddress.Loopback, asker.Port);
                    }
                    if (IPAddress.IsLoopback(asker.Address) && AsksForService(buffer, length))
                    {
                        byte[] answer = Answer(buffer[0], buffer[1]);
                        _socket.SendTo(answer, asker);
                        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " mDNS PTR " + Service + " from " + asker + " -> " + _instance + " at " + _address);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " mDNS error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// True for a query (not a response) with a question of type PTR or ANY for Service.
        /// </summary>
        private static bool AsksForService(byte[] packet, int length)
        {
            if (length < 12 || (packet[2] & 0x80) != 0)
            {
                return false;
            }
            int questions = packet[4] << 8 | packet[5];
            int offset = 12;
            for (int i = 0; i < questions && offset + 4 <= length; i++)
            {
                string name = ReadName(packet, length, ref offset);
                int type = packet[offset] << 8 | packet[offset + 1];
                offset += 4;
                if ((type == 12 || type == 255) && string.Equals(name, Service, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        private static string ReadName(byte[] packet, int length, ref int offset)
        {
            var labels = new List<string>();
            int position = offset;
            bool jumped = false;
            for (int hops = 0; hops < 128 && position < length; hops++)
            {
                int labelLength = packet[position];
                if (labelLength == 0)
                {
                    position++;
                    break;
                }
                if ((labelLength & 0xC0) == 0xC0)
                {
                    if (!jumped)
                    {
                        offset = position + 2;
                    }
                    jumped = true;
                    position = (labelLength & 0x3F) << 8 | packet[position + 1];
                    continue;
                }
                labels.Add(Encoding.UTF8.GetString(packet, position + 1, labelLength));
                position += labelLength + 1;
            }
            if (!jumped)
            {
                offset = position;
            }
            return string.Join(".", labels);
        }

        /// <summary>
        /// The response: the query's id, the question repeated, one PTR answer and SRV and A as
        /// additional records.
        /// </summary>
        private byte[] Answer(byte id1, byte id2)
        {
            var packet = new List<byte> { id1, id2, 0x84, 0x00, 0, 1, 0, 1, 0, 0, 0, 2 };
            packet.AddRange(Name(Service));
            packet.AddRange(new byte[] { 0, 12, 0, 1 });

            AddRecord(packet, Service, 12, Name(_instance));

            var srv = new List<byte> { 0, 0, 0, 0, 0, 80 };   // priority 0, weight 0, port 80
            srv.AddRange(Name(_host));
            AddRecord(packet, _instance, 33, srv.ToArray());

            AddRecord(packet, _host, 1, _address.GetAddressBytes());
            return packet.ToArray();
        }

        private static void AddRecord(List<byte> packet, string name, int type, byte[] data)
        {
            packet.AddRange(Name(name));
            packet.AddRange(new byte[] { (byte)(type >> 8), (byte)type, 0, 1, 0, 0, 0, Ttl, (byte)(data.Length >> 8), (byte)data.Length });
            packet.AddRange(data);
        }

        private static byte[] Name(string name)
        {
            var bytes = new List<byte>();
            foreach (string label in name.Split('.'))
            {
                byte[] text = Encoding.UTF8.GetBytes(label);
                bytes.Add((byte)text.Length);
                bytes.AddRange(text);
            }
            bytes.Add(0);
            return bytes.ToArray();
        }
    }
}
