/*
 * Grants subscriptions to users and reads and writes licence values kept in the first
 * WebsiteSettings row. The free-subscription methods load the active subscriptions of types 7, 9
 * and 10. For each user they add a UserSubscription for every one the user lacks that fits the
 * user's Device value, saving through the caller's Garvelin2Entities context.
 * AddSubscriptionToCountryUsers does the same for one subscription across the users of one
 * country. The licence methods store tokens in Auth1 (expiry date) and Auth2 (user limit), and
 * read them back by URL-decoding and passing them through Crypto.Decrypt.
 */
using Garvelin.ThunderCloud.DataAccess;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garvelin.ThunderCloud.General
{
    public class SubscriptionHelper
    {
        /// <summary>
        /// Update free subscriptions for provided user
        /// </summary>
        /// <returns>Number of subs that have been added</returns>
        public static int UpdateFreeSubscriptions(Garvelin2Entities ae, User user)
        {
            // Get all free subs
            List<Subscription> freeSubs = GetFreeSubscriptions(ae);

            // Update user sub
            return UpdateFreeSubscriptions(ae, user, freeSubs);
        }

        /// <summary>
        /// Returns how many users received at least one new subscription, not how many
        /// subscriptions were added. For example, with three users where only one gains two subs,
        /// the result is 1. The free-sub list is queried once and shared by every user, and each
        /// user's additions are saved separately.
        /// </summary>
        public static int UpdateFreeSubscriptions(Garvelin2Entities ae)
        {
            int updCount = 0;

            // Get all users
            List<User> users = ae.Users.ToList();

            // Get all free subs
            List<Subscription> freeSubs = GetFreeSubscriptions(ae);
            foreach (User user in users)
            {
                int result = UpdateFreeSubscriptions(ae, user, freeSubs);
                if (result > 0)
                {
                    updCount++;
                }
            }

            return updCount;
        }

        /// <summary>
        /// The Ids are checked on the related SubscriptionType, and inactive subscriptions are
        /// excluded.
        /// </summary>
        private static List<Subscription> GetFreeSubscriptions(Garvelin2Entities ae)
        {
            // Id 7 = Free Garvelin Connect 1.0,  Id 9 = Free Garvelin Connect 2.0,  Id 10 = Free Garvelin Connect 3.0
            return ae.Subscriptions.Where(s => (s.SubscriptionType.Id == 7 || s.SubscriptionType.Id == 10 || s.SubscriptionType.Id == 9) && s.Active).ToList();
        }

        /// <summary>
        /// Only this overload saves, and only when it added something. Because it leaves unsaved
        /// changes otherwise untouched, the public overloads depend on it to persist their work.
        /// </summary>
        private static int UpdateFreeSubscriptions(Garvelin2Entities ae, User user, IEnumerable<Subscription> freeSubs)
        {
            int updCount = 0;
            // Get all user subs
            List<int> userSubs = user.UserSubscriptions.Select(us => us.SubscriptionId).ToList();

            foreach (Subscription sub in freeSubs)
            {
                // Only check for introductory subs for matching device OS
                if (user.Device == 0 ||
                    (user.Device == 1 && sub.SubscriptionType.Id != 9 && sub.Id != 270) ||
                    (user.Device == 2 && sub.Id == 271))
                {
                    if (!userSubs.Contains(sub.Id))
                    {
                        UserSubscription userSub = new UserSubscription();
                        userSub.SubscriptionId = sub.Id;
                        userSub.UserId = user.Id;
                        userSub.ValidFrom = DateTime.Now;
                        // A Period of 99999 or more sets ValidTo to DateTime.MaxValue. Otherwise
                        // ValidTo is Period days after now, for example 30 days from now when
                        // Period is 30.
                        if (sub.Period >= 99999)
                        {
                            userSub.ValidTo = DateTime.MaxValue;
                        }
                        else
                        {
                            userSub.ValidTo = DateTime.Now.AddDays(sub.Period);
                        }
                        user.UserSubscriptions.Add(userSub);
                        updCount++;
                    }
                }
            }

            // Save if required
            if (updCount > 0)
            {
                ae.SaveChanges();
            }
            return updCount;
        }

        /// <summary>
        /// Returns 0 without saving when no subscription has the given Id. When the subscription
        /// exists, SaveChanges runs once after the loop, even if nobody was added.
        /// </summary>
        public static int AddSubscriptionToCountryUsers(Garvelin2Entities ae, int subId, string country)
        {
            int updCount = 0;

            Subscription sub = ae.Subscriptions.Where(s => s.Id == subId).FirstOrDefault();
            if (sub != null)
            {
                List<User> users = ae.Users.Where(u => u.Country == country).ToList();
                foreach (User user in users)
                {
                    // Existence is checked with a database query for each user, not through the
                    // user's loaded collection.
                    if (!ae.UserSubscriptions.Where(us => us.UserId == user.Id && us.SubscriptionId == subId).Any())
                    {
                        UserSubscription userSub = new UserSubscription();
                        userSub.SubscriptionId = sub.Id;
                        userSub.UserId = user.Id;
                        userSub.ValidFrom = DateTime.Now;
                        if (sub.Period >= 99999)
                        {
                            userSub.ValidTo = DateTime.MaxValue;
                        }
                        else
                        {
                            userSub.ValidTo = DateTime.Now.AddDays(sub.Period);
                        }
                        // Logs each grant to the console with the user's name and country.
                        Console.WriteLine("Adding sub to {0} from {1}", user.UserName, user.Country);

                        user.UserSubscriptions.Add(userSub);
                        updCount++;
                    }
                }
                ae.SaveChanges();
            }
            return updCount;
        }

        /// <summary>
        /// Get user limit for the Garvelin
        /// </summary>
        public static int GetUserLimit(Garvelin2Entities ae)
        {
            // The result depends on the stored key. With no settings row it stays 0. An empty
            // Auth2 gives 999999, and a present key that does not parse as an integer also gives
            // 0. For example, a key that decrypts to "25" returns 25.
            int limit = 0;
            bool keyPresent = false;
            try
            {
                // Only the first settings row is read, and the same holds in every method here.
                var ws = ae.WebsiteSettings.FirstOrDefault();
                if (ws != null)
                {
                    string key = ws.Auth2;
                    if (!string.IsNullOrEmpty(key))
                    {
                        keyPresent = true;
                        int l;
                        if (Int32.TryParse(Crypto.Decrypt(System.Web.HttpUtility.UrlDecode(key)), out l))
                        {
                            limit = l;
                        }
                    }
                    else
                    {
                        limit = 999999;
                    }
                }
            }
            catch (Exception)
            {
                // A stored key that cannot be read allows no users, as an unparsable one does
                limit = keyPresent ? 0 : 999999;
            }
            return limit;
        }

        /// <summary>
        /// Set user limit for the Garvelin
        /// </summary>
        /// <returns>bool, true if set correctly</returns>
        public static bool SetUserLimit(Garvelin2Entities ae, string token)
        {
            // Returns false when there is no settings row or when the save throws. The token is
            // stored unchanged, so GetUserLimit can read it only if it is in the URL-encoded form
            // that Crypto.Decrypt accepts.
            bool saveOk = false;
            try
            {
                var ws = ae.WebsiteSettings.FirstOrDefault();
                if (ws != null)
                {
                    ws.Auth2 = token;
                    ae.SaveChanges();
                    saveOk = true;
                }
            }
            catch (Exception)
            {
                saveOk = false;
            }
            return saveOk;
        }

        /// <summary>
        /// Check if licence has expired
        /// </summary>
        public static bool HasLicenceExpired()
        {
            // Opens its own context instead of taking the caller's. With no settings row or an
            // empty Auth1 the result is false.
            bool expired = false;
            using (Garvelin2Entities ae = new Garvelin2Entities())
            {
                try
                {
                    var ws = ae.WebsiteSettings.FirstOrDefault();
                    if (ws != null)
                    {
                        string auth = ws.Auth1;
                        if (!string.IsNullOrEmpty(auth))
                        {
                            // Expired by default now
                            expired = true;

                            DateTime expirationDate;
                            if (DateTime.TryParse(Crypto.Decrypt(System.Web.HttpUtility.UrlDecode(auth)), out expirationDate))
                            {
                                // The parsed date is compared with the current UTC time, not local
                                // time.
                                expired = (expirationDate < DateTime.UtcNow);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            return expired;
        }

        /// <summary>
        /// Get expiry date of the licence
        /// </summary>
        public static DateTime? GetExpiryDate()
        {
            // Stays null when there is no settings row, when Auth1 is empty or unparsable, or when
            // anything throws.
            DateTime? expiryDate = null;

            using (Garvelin2Entities ae = new Garvelin2Entities())
            {
                try
                {
                    var ws = ae.WebsiteSettings.FirstOrDefault();
                    if (ws != null)
                    {
                        string auth = ws.Auth1;
                        DateTime result;
                        if ((!String.IsNullOrEmpty(auth)) && DateTime.TryParse(Crypto.Decrypt(System.Web.HttpUtility.UrlDecode(auth)), out result))
                        {
                            expiryDate = result;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return expiryDate;
        }

        /// <summary>
        /// Set expiry date for the licence
        /// </summary>
        /// <returns>bool, true if set correctly</returns>
        public static bool SetLicenceExpiry(Garvelin2Entities ae, string token)
        {
            // Returns false when there is no settings row or when the save fails. As with
            // SetUserLimit, the token is stored as given, so it must already be in the form that
            // HasLicenceExpired and GetExpiryDate decode.
            bool saveOk = false;
            try
            {
                var ws = ae.WebsiteSettings.FirstOrDefault();
                if (ws != null)
                {
                    ws.Auth1 = token;
                    ae.SaveChanges();
                    saveOk = true;
                }
            }
            catch (Exception)
            {
                saveOk = false;
            }
            return saveOk;
        }
    }
}
