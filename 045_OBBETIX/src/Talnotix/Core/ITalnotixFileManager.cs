/*
 * File-system abstraction that exposes a BasePath and covers folder creation, cleaning and
 * deletion, file moves and deletes, text and byte reads and writes, and opening streams. It also
 * lists files and folders and handles timestamps, MD5 hashes, sizes and path helpers. Every member
 * that takes a path, apart from PathIsRooted, PathCombine and PathValidate, also takes an absolute
 * flag that defaults to false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Talnotix.Core
{
	public interface ITalnotixFileManager
	{
		string BasePath { get; }

		void EnsureFolder( string path, bool absolute = false );

		bool FileExists( string path, bool absolute = false );

		bool FolderExists( string path, bool absolute = false );

		void MoveFile( string source, string target, bool absolute = false );

		void DeleteFile( string file, bool absolute = false );

		void CleanFolder( string path, bool absolute = false );

		void DeleteFolder( string path, bool absolute = false );

		/// <summary>
		/// Encoding defaults to null on every text method, which leaves the choice of encoding to
		/// the implementation.
		/// </summary>
		string ReadAllText( string file, bool absolute = false, Encoding encoding = null );

		void WriteAllText( string file, string text, bool absolute = false, Encoding encoding = null );

		void AppendAllText( string file, string text, bool absolute = false, Encoding encoding = null );

		byte[] ReadAllBytes( string file, bool absolute = false );

		void WriteAllBytes( string file, byte[] data, bool absolute = false );

		FileStream Open( string relFile, FileMode mode, bool absolute = false );

		/// <summary>
		/// By default GetDirectories and GetFiles match the pattern "*" and do not recurse into
		/// subfolders.
		/// </summary>
		List<string> GetDirectories( string path, string pattern = "*", bool recurse = false, bool absolute = false );

		List<string> GetFiles( string path, string pattern = "*", bool recurse = false, bool absolute = false );

		DateTime GetLastWriteUtc( string file, bool absolute = false );

		void SetLastWriteUtc( string file, DateTime valueUtc, bool absolute = false );

		string GetMd5Hash( string file, bool absolute = false );

		long GetSize( string file, bool absolute = false );

		bool PathIsRooted( string path );

		string PathCombine( params string[] paths );

		string PathValidate( string path, bool isFilename = false, bool forceForwardSlash = false );
	}
}
