// Replacement of the Xamarin.FFImageLoading and Xamarin.FFImageLoading.Forms libraries (not served here):
// the members CymeVel calls. Images are downloaded for real and set on the view on the main looper.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace FFImageLoading.Config
{
	public class Configuration
	{
		public bool FadeAnimationEnabled { get; set; } = true;
		public bool FadeAnimationForCachedImages { get; set; } = true;
		public int HttpReadBufferSize { get; set; } = 8192;
		public TimeSpan DiskCacheDuration { get; set; } = TimeSpan.FromDays(30);
	}
}

namespace FFImageLoading.Views
{
	public class ImageViewAsync : Android.Widget.ImageView
	{
		public ImageViewAsync(Android.Content.Context context) : base(context)
		{
		}
	}
}

namespace FFImageLoading.Forms.Platform
{
	public static class CachedImageRenderer
	{
		public static bool IsInitialized { get; private set; }

		/// <summary>
		/// The argument is ignored; only the flag is set.
		/// </summary>
		public static void Init(bool? enableFastRenderer) => IsInitialized = true;
	}
}

namespace FFImageLoading.Work
{
	public interface IScheduledWork
	{
		bool IsCompleted { get; }
	}
}

namespace FFImageLoading
{
	using FFImageLoading.Views;
	using FFImageLoading.Work;

	public class ImageService
	{
		private HttpClient _client = new HttpClient();

		public static ImageService Instance { get; } = new ImageService();

		public Config.Configuration Config { get; private set; } = new Config.Configuration();

		public void Initialize(Config.Configuration configuration) => Config = configuration;

		public TaskParameter LoadUrl(string url) => new TaskParameter(this, url);

		internal Task<byte[]> Download(string url) => _client.GetByteArrayAsync(url);
	}

	/// <summary>One image load: where from, what shows meanwhile, and into which view.</summary>
	public class TaskParameter
	{
		private readonly ImageService _service;
		private readonly string _url;
		private string _loadingPlaceholder;

		internal TaskParameter(ImageService service, string url)
		{
			_service = service;
			_url = url;
		}

		public TaskParameter LoadingPlaceholder(string path)
		{
			_loadingPlaceholder = path;
			return this;
		}

		public IScheduledWork Into(ImageViewAsync imageView)
		{
			var work = new ScheduledWork();
			if (_loadingPlaceholder != null)
				imageView.Post(() => imageView.SetImageDrawable(imageView.Resources.GetDrawable(_loadingPlaceholder)));
			work.Task = Task.Run(async () =>
			{
				try
				{
					// Every load downloads afresh, with no memory or disk cache and no fade, so
					// the Configuration values are kept but never read, unlike the library.
					var data = await _service.Download(_url);
					var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);
					if (bitmap != null)
						imageView.Post(() => imageView.SetImageBitmap(bitmap));
				}
				catch (Exception)
				{
					// A failed download leaves the placeholder, as the library does.
				}
			});
			return work;
		}

		private class ScheduledWork : IScheduledWork
		{
			public Task Task { get; set; }

			public bool IsCompleted => Task?.IsCompleted ?? false;
		}
	}
}
