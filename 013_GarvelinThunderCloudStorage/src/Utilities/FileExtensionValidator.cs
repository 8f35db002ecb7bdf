/*
 * Checks file names and extensions against an allow-list, comparing both sides in one normalised
 * form so "TXT", ".txt" and " txt" all match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Garvelin.ThunderCloud.Storage.Utilities;

public class FileExtensionValidator : IFileExtensionValidator
{
    private readonly HashSet<string> _validExtensions;
    private bool _allowAllExtensions;

    /// <summary>
    /// The string is split on commas or semicolons, so "jpg; .PNG" yields "jpg" and "png"; null
    /// gives an empty list.
    /// </summary>
    public FileExtensionValidator(string validExtensions)
        : this((validExtensions ?? "").Split([',', ';']))
    {
    }

    public FileExtensionValidator(IEnumerable<string> validExtensions)
    {
        validExtensions ??= [];
        // Entries that normalise to empty, such as one left by a trailing comma, are dropped.
        _validExtensions = validExtensions.Select(Normalise).Where(e => !string.IsNullOrEmpty(e)).ToHashSet();
    }

    /// <summary>
    /// One-way switch: once called, every extension passes.
    /// </summary>
    public void AllowAll()
    {
        _allowAllExtensions = true;
    }

    public bool ValidateExtension(string ext)
    {
        return _allowAllExtensions || _validExtensions.Contains(Normalise(ext));
    }

    public bool ValidateFile(string filename)
    {
        // A name without an extension is rejected even after AllowAll.
        if (!Path.HasExtension(filename))
        {
            return false;
        }

        return ValidateExtension(Path.GetExtension(filename));
    }
    private static string? Normalise(string? ext)
    {
        if (ext == null)
        {
            return null;
        }
        
        // Remove any whitespace.
        ext = ext.Trim([' ']);

        // Remove any leading '.' characters. They are optional.
        ext = ext.TrimStart(['.']);
        ext = ext.ToLower();

        return ext;
    }
}
