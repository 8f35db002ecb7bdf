/*
 * Decides whether a file path may be uploaded by matching its extension, ignoring case, against
 * the patterns in a file-dialog style filter string.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.IO;


namespace Garvelin.Common
{
    public class FileValidationHelper
    {
        /// <summary>
        /// The format is "Name|pattern;pattern|Name|pattern…". Each pattern must keep the "*.ext"
        /// form, because the check compares against it literally.
        /// </summary>
        public const string FILE_EXTENSIONS_FILTER = "Documents|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tiff;*.jpeg;*.pdf;*.txt;*.gpx;*.csv;*.abxbks;*.kml;*.kmz;*.pms;*.mas;*.geo;*.abxvc;*.abjl;*.abfl;*.abfls;*.geoinfo;*.html;*.mov;*.mp4;*.mpeg4;*.avi;*.xml";

        private static List<String> AllowedFileExtensions
        {
            get
            {
                List<string> extensions = new List<string>();

                // Each match captures one name/pattern pair. The trailing pipe is optional, so the
                // last pair still matches.
                var filterPattern = new Regex(@"(?<Name>[^|]*)\|(?<Extension>[^|]*)\|?");
                foreach (Match m in filterPattern.Matches(FILE_EXTENSIONS_FILTER))
                {
                    // For the single "Documents" pair this yields entries such as "*.bmp" and
                    // "*.pdf". The list is rebuilt on every access.
                    extensions.AddRange(m.Groups["Extension"].Value.Split(new Char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }

                return extensions;
            }
        }

        private static bool IsFileExtensionAllowed(String extension)
        {
            bool allowed = false;


            // Path.GetExtension returns ".pdf", which becomes "*.pdf". A bare "pdf" also becomes
            // "*.pdf".
            if (!extension.StartsWith("."))
                extension = "*." + extension;
            else
                extension = "*" + extension;

            if (AllowedFileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
                allowed = true;

            return allowed;
        }

        public static bool IsFileAllowedToBeUploaded(String file)
        {
            String extension = Path.GetExtension(file);

            // Paths without an extension, such as "readme" or a name ending in a dot, are rejected
            // here.
            if (String.IsNullOrEmpty(extension))
                return false;

            return IsFileExtensionAllowed(extension);
        }

    }
}
