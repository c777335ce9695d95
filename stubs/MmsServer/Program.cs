// Stand-in of the media server, on 10.77.0.2 in stubs/lan's network: the TCP line
// protocol on 5004, HTTP on 80 (device description, REST script and poll API, cover art), and an
// mDNS advert of _ac-mcs._tcp. State comes from its data file (server.json, or --data <file>).
// Every received command is printed ("tcp <- …", "rest <address> <- …").
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Makaretu.Dns;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CymeVel.Stubs.MmsServer
{
	public static class Program
	{
		private const int LinePort = 5004;
		private const int HttpPort = 80;

		private static readonly ConcurrentDictionary<string, RestClient> RestClients = new ConcurrentDictionary<string, RestClient>();

		public static void Main(string[] args)
		{
			var dataFile = args.Length > 1 && args[0] == "--data" ? args[1] : Path.Combine(AppContext.BaseDirectory, "server.json");
			var server = new MediaServer(JsonSerializer.Deserialize<ServerData>(File.ReadAllText(dataFile)));
			var data = server.Data;
			server.PropertyChanged += (instance, property, value) =>
			{
				foreach (var client in RestClients.Values.Where(c => c.Instance == instance))
					client.Add(property, value);
			};

			var listener = new TcpListener(IPAddress.Parse(data.Address), LinePort);
			listener.Start();
			Task.Run(async () =>
			{
				while (true)
				{
					var client = await listener.AcceptTcpClientAsync();
					_ = Task.Run(() => new LineSession(server, client).Run());
				}
			});

			var discovery = new ServiceDiscovery();
			var profile = new ServiceProfile(data.Name, "_ac-mcs._tcp", LinePort, new[] { IPAddress.Parse(data.Address) });
			profile.AddProperty("lid", data.Guid.ToString());
			profile.AddProperty("desc", data.Name);
			profile.AddProperty("brand", data.Brand);
			profile.AddProperty("sku", data.Sku);
			discovery.Advertise(profile);

			var builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options =>
			{
				foreach (var host in data.Instances.Select(server.HostOf).Distinct())
					options.Listen(IPAddress.Parse(host), HttpPort);
			});
			var app = builder.Build();
			app.MapGet("/upnp/devdesc/data.xml", () => Results.Text(
				"<?xml version=\"1.0\"?>\r\n<root><device>" +
				(data.Name == null ? string.Empty : $"<friendlyName>{data.Name}</friendlyName>") +
				$"<modelNumber>{data.Model}</modelNumber><modelDescription>LID:{data.Guid} SKU:{data.Sku}</modelDescription></device></root>",
				"text/xml"));
			app.MapGet("/api/script/{**commands}", (HttpContext context) => Script(server, context));
			app.MapGet("/api/", (HttpContext context) =>
			{
				return Results.Json(new { events = Client(server, context).Take() });
			});
			app.MapGet("/getart", (string guid) =>
				data.Titles.Any(t => t.Guid.ToString() == guid)
					? Results.File(Path.Combine(AppContext.BaseDirectory, "art.png"), "image/png")
					: Results.NotFound());
			Console.WriteLine($"media server {data.Name} on {data.Address}");
			app.Run();
		}

		/// <summary>
		/// Runs the commands of one script request in order for that client's session, one request
		/// (or line-protocol command) at a time. SetInstance of
		/// an instance that another host runs answers 418 with that host in Location, and stops there.
		/// </summary>
		private static IResult Script(MediaServer server, HttpContext context)
		{
			lock (server)
				return Script(server, context, Client(server, context));
		}

		private static IResult Script(MediaServer server, HttpContext context, RestClient client)
		{
			var local = context.Connection.LocalIpAddress.ToString();
			var commands = context.Request.Path.Value.Substring("/api/script/".Length).Split('/', StringSplitOptions.RemoveEmptyEntries);
			foreach (var command in commands)
			{
				Console.WriteLine($"rest {local} <- {command}");
				var mrad = command.StartsWith("mrad.", StringComparison.OrdinalIgnoreCase);
				var (name, args) = LineSession.Parse(mrad ? command.Substring(5) : command);
				if (mrad && name == "SetZone")
				{
					server.SetZone(args[0]);
				}
				else if (name == "SetInstance" && server.FindInstance(string.Join(" ", args)) is InstanceData instance)
				{
					if (server.HostOf(instance) != local)
					{
						context.Response.Headers.Location = $"http://{server.HostOf(instance)}/";
						return Results.StatusCode(418);
					}
					client.Instance = instance;
				}
				else if (name == "GetStatus" && !mrad)
				{
					foreach (var property in server.Properties(client.Instance))
						client.Add(property.Key, property.Value);
				}
				else if (!mrad)
				{
					server.Execute(client.Instance, name, args);
				}
			}

			return Results.Text("OK");
		}

		private static RestClient Client(MediaServer server, HttpContext context) =>
			RestClients.GetOrAdd(context.Request.Query["clientId"].ToString() + context.Connection.LocalIpAddress,
				_ => new RestClient { Instance = server.FirstInstanceAt(context.Connection.LocalIpAddress.ToString()) });

		/// <summary>A REST session: its instance and the events not yet polled, in order.</summary>
		private class RestClient
		{
			private readonly List<RestEvent> _events = new List<RestEvent>();

			public InstanceData Instance { get; set; }

			public void Add(string name, string value)
			{
				lock (_events)
				{
					_events.Add(new RestEvent { name = name, value = value });
				}
			}

			public List<RestEvent> Take()
			{
				lock (_events)
				{
					var events = _events.ToList();
					_events.Clear();
					return events;
				}
			}
		}

		private class RestEvent
		{
			public string name { get; set; }
			public string value { get; set; }
		}
	}
}
