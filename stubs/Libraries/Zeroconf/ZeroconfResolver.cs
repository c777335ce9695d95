// Replacement of the Zeroconf library (not served here): the members CymeVel calls.
// The query itself goes out through Makaretu.Dns.Multicast.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Makaretu.Dns;

namespace Zeroconf
{
	/// <summary>Finds the hosts that advertise a service over mDNS.</summary>
	public static class ZeroconfResolver
	{
		/// <summary>
		/// Asks the local network for protocol (such as "_http._tcp.local.") and collects the answers
		/// that arrive within scanTime.
		/// </summary>
		public static async Task<IReadOnlyList<IZeroconfHost>> ResolveAsync(string protocol, TimeSpan scanTime)
		{
			var records = new ConcurrentQueue<ResourceRecord>();
			using (var mdns = new MulticastService())
			{
				mdns.AnswerReceived += (s, e) =>
				{
					foreach (var record in e.Message.Answers.Concat(e.Message.AdditionalRecords))
						records.Enqueue(record);
				};
				// The query goes out once the service has found the network interfaces to send it on.
				mdns.NetworkInterfaceDiscovered += (s, e) => mdns.SendQuery(new DomainName(protocol), DnsClass.IN, DnsType.PTR);
				mdns.Start();
				await Task.Delay(scanTime);
				mdns.Stop();
			}

			var all = records.ToList();
			var service = new DomainName(protocol);
			var hosts = new List<IZeroconfHost>();
			var instances = all.OfType<PTRRecord>().Where(r => r.Name == service).Select(r => r.DomainName).Distinct();
			foreach (var instance in instances)
			{
				var srv = all.OfType<SRVRecord>().FirstOrDefault(r => r.Name == instance);
				var address = srv == null ? null : all.OfType<ARecord>().FirstOrDefault(r => r.Name == srv.Target);
				if (address == null)
					continue;

				var properties = all.OfType<TXTRecord>().Where(r => r.Name == instance)
					.Select(r => (IReadOnlyDictionary<string, string>)r.Strings
						.Select(s => s.Split(new[] { '=' }, 2))
						.GroupBy(p => p[0])
						.ToDictionary(g => g.Key, g => g.First().Length > 1 ? g.First()[1] : string.Empty))
					.ToList();
				var ip = address.Address.ToString();
				hosts.Add(new ZeroconfHost
				{
					DisplayName = instance.Labels[0],
					Id = ip,
					IPAddress = ip,
					Services = new Dictionary<string, IService> { [protocol] = new Service { Port = srv.Port, Properties = properties } }
				});
			}

			return hosts;
		}

		private class ZeroconfHost : IZeroconfHost
		{
			public string DisplayName { get; set; }
			public string Id { get; set; }
			public string IPAddress { get; set; }
			public IReadOnlyDictionary<string, IService> Services { get; set; }
		}

		private class Service : IService
		{
			public int Port { get; set; }
			public IReadOnlyList<IReadOnlyDictionary<string, string>> Properties { get; set; }
		}
	}
}
