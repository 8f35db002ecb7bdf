/*
 * Holds a 16-byte fixed-layout record that pairs an entity id with a String8 index value. It also
 * offers a helper that turns free text into lowercase letters and digits separated by single
 * spaces.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Garvelin.Components.Common;
using Garvelin.IO;

namespace Garvelin.Vector.Domain
{
  [StructLayout( LayoutKind.Explicit, Size = 16 )]
  struct SearchIndex
  {
    public static readonly Int32 Size = ValueTypeHelper.GetSize<SearchIndex>();

    [FieldOffset( 0 )]
    public readonly UInt32 EntityId;
    [FieldOffset( 4 )]
    readonly UInt32 _unused; // so String8 will be properly aligned.
    [FieldOffset( 8 )]
    readonly String8 _indexValue;

    public SearchIndex( UInt32 entityId, [ NotNull ] String indexValue )
    {
      EntityId = entityId;
      _unused = 0;
      _indexValue = String8.GetString8( indexValue );
    }

    [SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Only violated because of << DebugAssert() << calls and ternary operator, which don't count as 'conditional branches'" )]
    [NotNull]
    internal static String NormalizeSearchString( [ NotNull ] String indexValue )
    {
      // The loop rewrites the copied characters in place. The write position newLength never
      // passes the read index i, so no unread character is overwritten. A run of whitespace
      // becomes one space, other non-alphanumerics are dropped and letters are lowercased. For
      // example, "  Foo,\tBAR!" becomes " foo bar", keeping one leading space.
      var chars = indexValue.ToCharArray();

      var newLength = 0;
      for ( var i = 0; i < chars.Length; ++i )
      {
        if ( Char.IsWhiteSpace( chars[ i ] ) )
        {
          if ( newLength == 0 || chars[ newLength - 1 ] != ' ' )
            chars[ newLength++ ] = ' ';
        }

        if ( !Char.IsLetterOrDigit( chars[ i ] ) )
          continue;

        chars[ newLength++ ] = Char.ToLower( chars[ i ] );
      }

      return new String( chars, 0, newLength );
    }

    [NotNull]
    public String IndexValue {
      get { return _indexValue.ToString(); }
    }
  }
}
