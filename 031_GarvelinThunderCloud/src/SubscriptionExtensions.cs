/*
 * Works out a subscription's install status from its feeds and drops the feeds the product no
 * longer supports. It stores the status, with its translated text, on the subscription.
 */
using PRITEDEX.Freedom.Domain;
using PRITEDEX.Freedom.Service;
using PRITEDEX.Freedom.Settings;
using System;
using Garvelin.Components.ThunderCloud.Client;
using Garvelin.Desktop.Common;

namespace Garvelin.ThunderCloud
{
    static class SubscriptionExtensions
    {
        /// <summary>
        /// installed becomes true if any supported feed is installed, and complete stays true only
        /// if all of them are. With three supported feeds of which two are installed this gives
        /// Incomplete; with none installed, NotInstalled; with no supported feeds at all, complete
        /// stays true and the result is Installed. An expiry in the past gives Expired whatever the
        /// feeds say.
        /// </summary>
        public static SubscriptionInfo.SubscriptionStatus CheckInstallation(this SubscriptionInfo.Subscription subscription)
        {
            var installed = false;
            var complete = true;
            var unsupportedFeeds = new System.Collections.Generic.List<SubscriptionInfo.Feed>();
            foreach (var feed in subscription.Feeds)
            {
                if (!feed.IsFeedSupported())
                {
                    Console.WriteLine("unsupported feed type {0} for {1}", feed.Type, feed.Name);
					unsupportedFeeds.Add(feed);
					continue;
                }
                var installState = feed.CheckInstallation();
                complete &= installState;
                installed |= installState;
            }
            // Unsupported feeds are removed after the first loop because removing them inside it
            // would change the collection while it is being enumerated.
            foreach (var feed in unsupportedFeeds)
            {
				// feed is not supported any longer. 
				// remove from subscription to prevent downloading and display
                subscription.Feeds.Remove(feed);
            }

            var status = SubscriptionInfo.SubscriptionStatus.NotInstalled;
            if (subscription.Expiry < DateTime.Now)
            {
                status = SubscriptionInfo.SubscriptionStatus.Expired;
            }
            else if (complete)
            {
                status = SubscriptionInfo.SubscriptionStatus.Installed;
            }
            else if (installed)
            {
                status = SubscriptionInfo.SubscriptionStatus.Incomplete;
            }

            subscription.Status = status;
            subscription.StatusText = TranslateSubscriptionInstalled(status);
            return status;
        }

        /// <summary>
        /// Matches by Id only, so a different feed object with the same Id counts as contained.
        /// </summary>
        public static bool ContainsFeed(this SubscriptionInfo.Subscription subscription, SubscriptionInfo.Feed feed)
        {
            var retVal = false;
            foreach (var f in subscription.Feeds)
            {
                if (f.Id == feed.Id)
                {
                    retVal = true;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Looks up the display text for a status; any value other than the three named ones gets
        /// the not-installed text.
        /// </summary>
        private static string TranslateSubscriptionInstalled(SubscriptionInfo.SubscriptionStatus state)
        {
            string statusString;
            switch (state)
            {
                case SubscriptionInfo.SubscriptionStatus.Installed:
                    statusString = VocabularyService.Instance.GetText("SubscriptionInstalled.Installed");
                    break;
                case SubscriptionInfo.SubscriptionStatus.Incomplete:
                    statusString = VocabularyService.Instance.GetText("SubscriptionInstalled.Incomplete");
                    break;
                case SubscriptionInfo.SubscriptionStatus.Expired:
                    statusString = VocabularyService.Instance.GetText("SubscriptionInstalled.Expired");
                    break;
                default:
                    statusString = VocabularyService.Instance.GetText("SubscriptionInstalled.NotInstalled");
                    break;
            }
            return statusString;
        }
    }
}
