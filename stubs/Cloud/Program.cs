// Stand-in of the cloud services, on 10.77.0.3 in stubs/lan's network, where the hosts
// file maps the code's cloud host names: port 80 open, and over HTTPS (the certificate that
// SSL_CERT_FILE names, its key beside it as .key) POST /api/DeviceDiscovery, answering from its data
// file (devices.json: the last-connected devices, and the others that IncludeAll adds), and
// POST /api/LogSubmission/, which keeps the uploaded file in --store <folder> and says where.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace CymeVel.Stubs.Cloud
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			var address = IPAddress.Parse("10.77.0.3");
			var store = args.Length > 1 && args[0] == "--store" ? args[1] : Path.Combine(Path.GetTempPath(), "cymevel-cloud");
			var certificate = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
			var devices = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "devices.json")));

			var builder = WebApplication.CreateBuilder();
			builder.Logging.ClearProviders();
			builder.WebHost.ConfigureKestrel(options =>
			{
				options.Listen(address, 80);
				options.Listen(address, 443, listen => listen.UseHttps(
					X509Certificate2.CreateFromPemFile(certificate, Path.ChangeExtension(certificate, ".key"))));
			});
			var app = builder.Build();
			app.MapPost("/api/DeviceDiscovery", async (HttpRequest request) =>
			{
				var query = await JsonNode.ParseAsync(request.Body);
				Console.WriteLine("discovery <- " + query.ToJsonString());
				var found = new JsonArray();
				var lists = (bool)query["IncludeAll"] ? new[] { "LastConnected", "Others" } : new[] { "LastConnected" };
				foreach (var list in lists)
				{
					foreach (var device in devices[list].AsArray())
						found.Add(device.DeepClone());
				}

				return Results.Json(new JsonObject { ["ClientGuid"] = query["ClientGuid"].DeepClone(), ["Devices"] = found });
			});
			app.MapPost("/api/LogSubmission/", async (HttpRequest request) =>
			{
				var form = await request.ReadFormAsync();
				Directory.CreateDirectory(store);
				var path = Path.Combine(store, Path.GetFileName(form.Files[0].FileName));
				using (var file = File.Create(path))
				{
					await form.Files[0].CopyToAsync(file);
				}

				var headers = request.Headers.Where(h => h.Key.StartsWith("X-")).Select(h => $"{h.Key}={h.Value}");
				Console.WriteLine($"log <- {path} {string.Join(" ", headers)}");
				return Results.Text(path);
			});
			Console.WriteLine("cloud on " + address);
			app.Run();
		}
	}
}
