// Replacement for the Zeroconf package, which no registry here serves for net48. It holds only
// the members the program calls: one mDNS question for PTR records of a service type, sent to
// 224.0.0.251:5353, and the answers read for the scan time.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Zeroconf
{
    /// <summary>
    /// One answering host: the instance name of the service and the host's address.
    /// </summary>
    public class ZeroconfHost
    {
        /// <summary>
        /// The library's host also carries an Id, a list of addresses and a Services map from SRV
        /// and TXT records. This stub fills only DisplayName and a single IPAddress.
        /// </summary>
        public string DisplayName { get; set; }
        public string IPAddress { get; set; }

        public override string ToString()
        {
            return DisplayName + " " + IPAddress;
        }
    }

    public static class ZeroconfResolver
    {
        private static readonly IPEndPoint MulticastEndPoint = new IPEndPoint(System.Net.IPAddress.Parse("224.0.0.251"), 5353);

        /// <summary>
        /// Asks for the instances of protocol (e.g. "_http._tcp.local.") and collects the answers
        /// that arrive within scanTime. The question is sent retries + 1 times, spread over the
        /// scan time; each instance is returned once.
        /// </summary>
        public static async Task<IReadOnlyList<ZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime, int retries)
        {
            // The library's ResolveAsync gives scanTime and retries defaults and also takes a
            // retry delay, a callback and a cancellation token. This one needs all three arguments
            // and cannot be stopped before scanTime ends.
            string service = protocol.TrimEnd('.');
            var hosts = new Dictionary<string, ZeroconfHost>(StringComparer.OrdinalIgnoreCase);
            byte[] question = BuildQuestion(service);

            using (var client = new UdpClient(new IPEndPoint(System.Net.IPAddress.Any, 0)))
            {
                client.MulticastLoopback = true;
                DateTime end = DateTime.UtcNow + scanTime;
                int sends = Math.Max(1, retries + 1);
                TimeSpan interval = TimeSpan.FromTicks(scanTime.Ticks / sends);
                DateTime nextSend = DateTime.UtcNow;
                Task<UdpReceiveResult> receive = null;

                while (DateTime.UtcNow < end)
                {
                    if (sends > 0 && DateTime.UtcNow >= nextSend)
                    {
                        await client.SendAsync(question, question.Length, MulticastEndPoint).ConfigureAwait(false);
                        sends--;
                        nextSend += interval;
                    }
                    if (receive == null)
                    {
                        receive = client.ReceiveAsync();
                    }
                    DateTime wakeUp = sends > 0 && nextSend < end ? nextSend : end;
                    TimeSpan wait = wakeUp - DateTime.UtcNow;
                    if (wait < TimeSpan.Zero)
                    {
                        wait = TimeSpan.Zero;
                    }
                    if (await Task.WhenAny(receive, Task.Delay(wait)).ConfigureAwait(false) == receive)
                    {
                        UdpReceiveResult result = await receive.ConfigureAwait(false);
                        receive = null;
                        ReadAnswer(result.Buffer, result.RemoteEndPoint.Address, service, hosts);
                    }
                }
            }
            return hosts.Values.ToList();
        }

        private static byte[] BuildQuestion(string service)
        {
            var packet = new List<byte>(new byte[] { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0 });
            foreach (string label in service.Split('.'))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(label);
                packet.Add((byte)bytes.Length);
                packet.AddRange(bytes);
            }
            packet.Add(0);
            packet.AddRange(new byte[] { 0, 12, 0, 1 });    // PTR, IN
            return packet.ToArray();
        }

        /// <summary>
        /// Reads one response: PTR records of the service give the instance names, A records the
        /// addresses of the hosts. Where no A record comes along, the sender's address is taken.
        /// </summary>
        private static void ReadAnswer(byte[] packet, IPAddress sender, string service, Dictionary<string, ZeroconfHost> hosts)
        {
            try
            {
                if (packet.Length < 12 || (packet[2] & 0x80) == 0)
                {
                    return;     // not a response
                }
                int questions = packet[4] << 8 | packet[5];
                int records = (packet[6] << 8 | packet[7]) + (packet[8] << 8 | packet[9]) + (packet[10] << 8 | packet[11]);
                int offset = 12;
                for (int i = 0; i < questions; i++)
                {
                    ReadName(packet, ref offset);
                    offset += 4;
                }
                var instances = new List<string>();
                var addresses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                var targets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < records; i++)
                {
                    string name = ReadName(packet, ref offset);
                    int type = packet[offset] << 8 | packet[offset + 1];
                    int length = packet[offset + 8] << 8 | packet[offset + 9];
                    offset += 10;
                    int data = offset;
                    if (type == 12 && string.Equals(name, service, StringComparison.OrdinalIgnoreCase))
                    {
                        instances.Add(ReadName(packet, ref data));
                    }
                    else if (type == 33)
                    {
                        data += 6;
                        targets[name] = ReadName(packet, ref data);
                    }
                    else if (type == 1 && length == 4)
                    {
                        addresses[name] = new IPAddress(new[] { packet[data], packet[data + 1], packet[data + 2], packet[data + 3] }).ToString();
                    }
                    offset += length;
                }
                foreach (string instance in instances)
                {
                    string address = sender.ToString();
                    if (targets.TryGetValue(instance, out string target) && addresses.TryGetValue(target, out string found))
                    {
                        address = found;
                    }
                    else if (addresses.Count == 1)
                    {
                        address = addresses.Values.First();
                    }
                    string displayName = instance.EndsWith("." + service, StringComparison.OrdinalIgnoreCase)
                        ? instance.Substring(0, instance.Length - service.Length - 1)
                        : instance;
                    hosts[displayName + "@" + address] = new ZeroconfHost { DisplayName = displayName, IPAddress = address };
                }
            }
            catch (IndexOutOfRangeException)
            {
                // A truncated or malformed packet is passed over.
            }
        }

        private static string ReadName(byte[] packet, ref int offset)
        {
            var labels = new List<string>();
            int position = offset;
            bool jumped = false;
            for (int hops = 0; hops < 128; hops++)
            {
                int length = packet[position];
                if (length == 0)
                {
                    position++;
                    break;
                }
                if ((length & 0xC0) == 0xC0)
                {
                    int pointer = (length & 0x3F) << 8 | packet[position + 1];
                    if (!jumped)
                    {
                        offset = position + 2;
                    }
                    jumped = true;
                    position = pointer;
                    continue;
                }
                labels.Add(Encoding.UTF8.GetString(packet, position + 1, length));
                position += length + 1;
            }
            if (!jumped)
            {
                offset = position;
            }
            return string.Join(".", labels);
        }
    }
}
