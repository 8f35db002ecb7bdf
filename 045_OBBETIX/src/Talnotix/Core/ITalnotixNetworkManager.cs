/*
 * Network abstractions: ITalnotixNetworkManager sends requests and returns raw text or
 * ITalnotixResponse results, ITalnotixRawFiler wraps direct file and directory operations, and
 * ITalnotixResponse reports success together with result or error text. Authentication is supplied
 * through an authGetter callback instead of a fixed header.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net.Http;
using System.Text;

namespace Talnotix.Core
{
	public interface ITalnotixNetworkManager
	{
		// [Ensure Init]...

		bool IsReachable();

		/// <summary>
		/// authGetter takes a bool and returns a TalnotixAuthHolder. Every argument after url is
		/// optional: timeoutMs defaults to -1, verb, params, headers, extras and bodyText default
		/// to null, and paramsInBody defaults to false.
		/// </summary>
		string SendRequest( string url, NameValueCollection requestParams = null,
			HttpMethod verb = null, Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1, NameValueCollection headers = null,
			bool paramsInBody = false, TalnotixResponseExtras extras = null, string bodyText = null );

		/// <summary>
		/// PostApi, DeleteApi and PatchApi share one shape: a body object, optional params and
		/// headers, an auth callback and a timeout, with the outcome returned as an
		/// ITalnotixResponse rather than a string.
		/// </summary>
		ITalnotixResponse PostApi( string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null,
			Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1 );

		ITalnotixResponse DeleteApi( string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null,
			Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1 );

		ITalnotixResponse PatchApi( string url, object body, NameValueCollection requestParams = null, NameValueCollection headers = null,
			Func<bool, TalnotixAuthHolder> authGetter = null, int timeoutMs = -1 );
	}

	public interface ITalnotixRawFiler
	{
		bool FileExists( string path );

		void FileDelete( string path );

		void FileMove( string fromPath, string toPath );

		bool DirectoryExists( string path );

		void DirectoryDelete( string path );

		void CreateDirectory( string path );

		string ReadAllText( string file, Encoding encoding = null );

		void WriteAllText( string file, string text, Encoding encoding = null );

		void AppendAllText( string file, string text, Encoding encoding = null );

		byte[] ReadAllBytes( string file );

		void WriteAllBytes( string file, byte[] data );

		FileStream Open( string path, FileMode mode );

		List<string> GetFiles( string path, string pattern = "*", bool recurse = false );

		List<string> GetDirectories( string path, string pattern = "*", bool recurse = false );

		string GetDirectoryName( string path );

		string GetFileName( string path );

		bool IsPathRooted( string path );
	}

	/// <summary>
	/// IsSuccess flags the outcome, alongside separate ResultData and ErrorData strings.
	/// </summary>
	public interface ITalnotixResponse
	{
		bool IsSuccess { get; }

		string ErrorData { get; }

		string ResultData { get; }
	}
}
