/*
 * Loads the cover image for a GUID into an Android image view, showing the bundled placeholder
 * image meanwhile; a null view is ignored.
 */
using FFImageLoading;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Views;
using System;
using CymeVel.Common.Utils;

namespace CymeVel.Droid.Helpers
{
	public static class CoverImageHelper
	{
		public static void Load(ImageViewAsync imageView, Guid guid)
		{
			if (imageView is null)
			{
				return;
			}

			var uri = CymeVel.Common.Utils.CoverImageHelper.GetUri(guid);

			var task = ImageService.Instance.LoadUrl(uri).LoadingPlaceholder("no_cover.jpeg")
				.Into(imageView);
		}
	}
}
