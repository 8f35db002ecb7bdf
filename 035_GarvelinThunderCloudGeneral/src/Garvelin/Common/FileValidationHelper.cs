/*
 * Decides whether a file may be uploaded by its extension alone, checked case-insensitively
 * against the patterns in FILE_EXTENSIONS_FILTER. IsFileAllowedToBeUploaded extracts the
 * extension, and IsFileExtensionAllowed rewrites it into the filter's "*.ext" form before looking
 * it up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

namespace Garvelin.Common
{
    public class FileValidationHelper
    {
        public const string FILE_EXTENSIONS_FILTER = "Documents|*.bmp;*.jpg;*.jpeg;*.gif;*.png;*.tiff;*.jpeg;" +
            "*.pdf;*.txt;*.gpx;*.csv;*.abxbks;*.kml;*.kmz;*.pms;*.mas;*.geo;*.abxvc;*.abjl;*.abfl;*.abfls;*.geoinfo;*.html;"
            + "*.mov;*.mp4;*.mpeg4;*.avi;*.xml";

        /// <summary>
        /// Rebuilt on every access: the regex takes each "Name|patterns" pair, and the pattern part
        /// is split on ';', so "Documents|*.bmp;*.jpg" yields "*.bmp" and "*.jpg".
        /// </summary>
        private static List<string> AllowedFileExtensions
        {
            get
            {
                List<string> exts = new List<string>();

                Regex regex = new Regex("(?<Name>[^|]*)\\|(?<Extension>[^|]*)\\|?");

                foreach (Match m in regex.Matches(FILE_EXTENSIONS_FILTER))
                {
                    exts.AddRange(m.Groups["Extension"].Value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }

                return exts;
            }
        }
        private static bool IsFileExtensionAllowed(string extension)
        {
            //Normalize the exntension
            bool isOk = false;

            // Both ".pdf" and "pdf" become "*.pdf", matching the form of the stored patterns.
            if (!extension.StartsWith("."))
            {
                extension = "*." + extension;
            }
            else
            {
                extension = "*" + extension;
            }

            if (AllowedFileExtensions.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                isOk = true;
            }

            return isOk;
        }
		/***************************************************************
			* VALIDATION 
		***************/
        public static bool IsFileAllowedToBeUploaded(string file)
        {
            string extension = Path.GetExtension(file);

            // A name with no extension, or a null name, is rejected here.
            if (string.IsNullOrEmpty(extension))
            {
                return false;
            }
            else
            {
                return IsFileExtensionAllowed(extension);
            }
        }

    }
}
