/*
 * Read-only description of one downloadable feed entry: what it is, which product versions it
 * supports, its version and dates, where to download it, its size and MD5 string, and whether it
 * is mandatory.
 */
using System;
using System.Collections.Generic;

namespace PRITEDEX.Freedom.Domain
{
    public interface IFeedItem
    {
        string Identity { get; }
        FeedItemType Type { get; }
        string Comments { get; }
        List<ProductVersion> SupportedProductVersion { get; }
        VersionSerializable  Version { get; }	
        DateTime  LastUpdated { get; }
        DateTime  Expiry { get; }
        string DownloadURL { get; }
        bool IsMandatory { get; }	
        string MD5 { get; }
        long Size { get; }	
        string CustomAction { get; }
    }
}
