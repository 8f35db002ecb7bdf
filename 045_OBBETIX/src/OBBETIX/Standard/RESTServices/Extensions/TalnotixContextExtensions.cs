using Talnotix.Core;
using Renmeza.ClientServices.TransportJson;
using Renmeza.ServiceInterface;
using OBBETIX.Standard.RESTServices.DataTransferObjects;
using Garvelin.Components.Common;
using System;
using System.Diagnostics;

namespace OBBETIX.Standard.RESTServices.Extensions
{
	/// <summary>
	/// Service lookups and logging or validation helpers hung off ITalnotixContext.
	/// </summary>
	public static class TalnotixContextExtensions
	{

		#region List of Well Known Services

		/// <summary>
		/// Returns the registered Talnotix.Core.ITalnotixLogManger implementation
		/// </summary>
		public static ITalnotixLogManager GetLogManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixLogManager>();
		}

		/// <summary>
		/// Returns the registered Talnotix.Core.ITalnotixDispatchManager implementation
		/// </summary>
		public static ITalnotixDispatchManager GetDispatch( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixDispatchManager>();
		}

		/// <summary>
		/// Returns the registered Talnotix.Core.ITalnotixJsonManager implementation
		/// </summary>
		public static ITalnotixJsonManager GetJson( this ITalnotixContext context )
		{
			// Unlike its siblings this has no null-conditional, so a null context throws here; the
			// false argument is passed straight to GetService.
			return context.GetService<ITalnotixJsonManager>( false );
		}

		/// <summary>
		/// Returns the registered Talnotix.Core.ITalnotixNetworkManager implementation
		/// </summary>
		public static ITalnotixNetworkManager GetNetManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixNetworkManager>();
		}

		/// <summary>
		/// Returns the registered Renmeza.ServiceInterface.ITalnotixTcClient implementation
		/// </summary>
		public static ITalnotixTcClient GetTcClient( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixTcClient>();
		}

		/// <summary>
		/// Returns the registered Renmeza.ServiceInterface.ITalnotixAssetManager implementation
		/// </summary>
		public static ITalnotixAssetManager GetAssetManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixAssetManager>();
		}

        /// <summary>
        /// Returns the registered Renmeza.ServiceInterface.ITalnotixVideoManager implementation
        /// </summary>
		public static ITalnotixVideoManager GetVideoManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixVideoManager>();
		}

		/// <summary>
		/// Returns the registered Renmeza.ServiceInterface.ITalnotixDiscoveryManager implementation
		/// </summary>
		[Obsolete( "Will be removed soon." )]
		public static ITalnotixDiscoveryManager GetDiscoveryManager( this ITalnotixContext context )
		{
			return context?.GetService<ITalnotixDiscoveryManager>();
		}

        /// <summary>
        /// Returns the registered Talnotix.Core.ITalnotixSettingsManager implementation
        /// </summary>
		public static ITalnotixSettingsManager GetSettingsManager(this ITalnotixContext context)
		{
			return context?.GetService<ITalnotixSettingsManager>();
		}

		#endregion

		#region Fancy Log Helpers

		/// <summary>
		/// Logs [Debug] with  a single message.
		/// </summary>
		[Conditional( "DEBUG" )]
		public static void Debug( this ITalnotixContext context, string msg, string tag = null, bool condition = true )
		{
            // Lets callers gate a debug line without wrapping the call in their own if.
            if (!condition)
            {
                return;
            }

            if (context != null)
            {
                // A context without a registered log manager drops the message instead of
                // throwing.
                context.GetLogManager()?.Log(TalnotixLogLevel.Debug, $"{context.GetLogPrefix( tag )}: {msg}");
            }
        }

		/// <summary>
		/// Logs [Info] with  a single message.
		/// </summary>
		public static void Info( this ITalnotixContext context, string msg, string tag = null )
		{
            if (context != null)
            {
                context.GetLogManager()?.Log(TalnotixLogLevel.Info, $"{context.GetLogPrefix( tag )}: {msg}");
            }
        }

		/// <summary>
		/// Logs [Warn] with  a single message.
		/// </summary>
		public static void Warn( this ITalnotixContext context, string msg, string tag = null )
		{
            if (context != null)
            {
                context.GetLogManager()?.Log(TalnotixLogLevel.Warn, $"{context.GetLogPrefix( tag )}: {msg}");
            }
        }

        /// <summary>
        /// Logs [Error] with a message, an exception message and inner exception message.
        /// </summary>
        public static void Error( this ITalnotixContext context, string msg, Exception exc = null, string tag = null )
        {
            if (context != null)
            {
                // Both the exception and its inner exception are printed in full; with no
                // exception the message just gains two trailing spaces.
                context.GetLogManager()?.Log(TalnotixLogLevel.Error, $"{context.GetLogPrefix( tag )}: {msg} {exc?.ToString()} {exc?.InnerException?.ToString()}");
            }
        }

		/// <summary>
		/// Logs [Error] with a single message.
		/// </summary>
		public static void Error( this ITalnotixContext context, string msg, string tag = null )
		{
            if (context != null)
            {
                // Delegates with a null exception so the format matches the three-argument
                // overload.
                context.Error(msg, null, tag);
            }
        }

		/// <summary>
		/// Writes a message to the log stream for an exception that shouldn't have happened.
		/// </summary>
		public static bool HandleUnexpected( this ITalnotixContext context, string msg, Exception exc, string tag = null )
		{
			if (context != null)
			{
                context.Error(msg, exc, tag);
            }
            return true;
		}

        #endregion

        #region Exception Helpers

		/// <summary>Ensures the given service is available</summary>
		public static TService ValidateService<TService>( this ITalnotixContext context )
		{
			// Context is dereferenced directly, so a null context throws before the service check.
			TService result = context.GetService<TService>();
			if (result == null)
			{
				throw new ArgumentException($"requires service: {typeof( TService ).Name}");
			}

			return result;
		}

		/// <summary>Ensures the given parameter is not null</summary>
		public static void ValidateParam( this ITalnotixContext context, object obj, string name )
		{
			if (obj == null)
			{
				throw new ArgumentException($"requires param: {name}");
			}
		}

		/// <summary>Ensures the given string is not null and contains something</summary>
		public static void ValidateParamStr( this ITalnotixContext context, string str, string name, bool allowWhitespace = false )
		{
			if (allowWhitespace && String.IsNullOrEmpty( str ))
			{
				throw new ArgumentException($"requires param: {name}");
			}

			if (!allowWhitespace && String.IsNullOrWhiteSpace( str ))
			{
				throw new ArgumentException($"requires non-blank param: {name}");
			}
		}

		///< <summary>Ensures the given integer falls inclusively between min and max (defaulted to integer range)</summary>
		public static void ValidateParam( this ITalnotixContext context, int value, string name, int min = 0, int max = Int32.MaxValue )
		{
			if (value < min)
			{
				throw new ArgumentException($"requires param: {name} >= {min}");
			}

			if (value > max)
			{
				throw new ArgumentException($"requires param: {name} <= {max}");
			}
		}

		/// <summary>Ensures the given array is not null and contains at least one element</summary>
		public static void ValidateParam( this ITalnotixContext context, string[] param, string name, bool allowEmpty = false )
		{
			if (param == null)
			{
				throw new ArgumentException($"requires param: {name}");
			}

			if (!allowEmpty && param.Length == 0)
			{
				throw new ArgumentException($"requires non-empty array param: {name}");
			}
		}

		/// <summary>Ensures the given array is not null and contains at least one element</summary>
		public static void ValidateParam( this ITalnotixContext context, byte[] param, string name, bool allowEmpty = false )
		{
			if (param == null)
			{
				throw new ArgumentException($"requires param: {name}");
			}

			if (!allowEmpty && param.Length == 0)
			{
				throw new ArgumentException($"requires non-empty array param: {name}");
			}
		}

		private static string GetLogPrefix( this ITalnotixContext context, string tag )
		{
			// Example: Tag "Map" with tag "Sync" gives "Map-Sync"; a null tag gives just "Map".
			return $"{context.Tag}{( tag != null ? "-" + tag : "" )}";
		}

		#endregion
	}
}
