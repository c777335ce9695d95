/*
 * These tests run the app's IFtpClient against StandIn.Ftp, which serves a temporary folder, and
 * check the results on disk. One test covers nested and repeated directory creation and an upload.
 * The other shows that a rejected login makes both operations return false.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using CymeVel.Services;
using CymeVel.Tests.Network;
using Xunit;

namespace CymeVel.Tests.App
{
	public class FtpTests
	{
		[Fact]
		public async Task UploadsAFileAndCreatesANestedDirectoryTwice()
		{
			var folder = Directory.CreateTempSubdirectory().FullName;
			using (StandIn.Ftp(folder))
			{
				var ftp = StandIn.App<IFtpClient>();
				ftp.Initialize("ftp://10.77.0.3/", new NetworkCredential("cymevel", "secret"));

				Assert.True(await ftp.CreateDirectory("logs/2026/12"));
				Assert.True(Directory.Exists(Path.Combine(folder, "logs/2026/12")));
				// Creating a directory that already exists still counts as success.
				Assert.True(await ftp.CreateDirectory("logs/2026/12"));
				// A leading slash names the same root as a relative path does.
				Assert.True(await ftp.CreateDirectory("/logs/2027"));
				Assert.True(Directory.Exists(Path.Combine(folder, "logs/2027")));

				var local = Path.GetTempFileName();
				File.WriteAllText(local, "hello");
				Assert.True(await ftp.UploadFile(local, "logs/2026/12/hello.txt"));
				Assert.Equal("hello", File.ReadAllText(Path.Combine(folder, "logs/2026/12/hello.txt")));
			}
		}

		[Fact]
		public async Task AFailingLoginFails()
		{
			using (StandIn.Ftp(Directory.CreateTempSubdirectory().FullName))
			{
				var ftp = StandIn.App<IFtpClient>();
				ftp.Initialize("ftp://10.77.0.3/", new NetworkCredential("cymevel", "wrong"));

				// With the wrong password both calls return false rather than throwing.
				Assert.False(await ftp.CreateDirectory("logs"));
				Assert.False(await ftp.UploadFile(Path.GetTempFileName(), "hello.txt"));
			}
		}
	}
}
