/*
 * Resolves a subscription's image to an absolute URL using the scheme and authority of a base URL,
 * dropping the base's own path.
 */
using System;
using System.Text.RegularExpressions;

namespace Garvelin.Components.ThunderCloud.Client.SubscriptionInfo
{
	public static class SubscriptionExtensions
	{
		public static string GetImageAbsoluteUrl(this Subscription subscription, string baseUrl)
		{
			var image = subscription?.Image;

			if (string.IsNullOrEmpty(image))
				return image;

			bool isImageRelativeUrl = !Regex.IsMatch(image?.ToLowerInvariant(), @"^(http|https)://");
			if (isImageRelativeUrl &&
				Uri.TryCreate(baseUrl, UriKind.Absolute, out var absoluteBaseUrl)) {
				image = absoluteBaseUrl.Scheme + "://" + absoluteBaseUrl.Authority + "/" + image.TrimStart('/');
			}
			return image;
		}
	}
}
