/*
 * Stores up to 24 bytes of UTF-8 text inline in a value type. GetString24 encodes a string and
 * packs it into the three 8-byte fields, and ToString unpacks and decodes it. Unused bytes are
 * left as zero padding.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelin.Vector.Domain
{
  [StructLayout( LayoutKind.Explicit, Size = 24 )]
  public unsafe struct String24
  {
    public static int Size = sizeof( String24 );
    [ FieldOffset( 0 ) ]  long _convertedBytes0;
    [ FieldOffset( 8 ) ]  long _convertedBytes1;
    [ FieldOffset( 16 ) ] long _convertedBytes2;

    [SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Only violated because of << DebugAssert() << calls and ternary operator, which don't count as 'conditional branches'" )]
    public static String24 GetString24( String text )
    {
      // A null input is stored the same as an empty string.
      while ( text == null )
        text = String.Empty;

      // The text is first cut to 24 characters, then shortened one character at a time until its
      // UTF-8 form fits. For example, 24 copies of 'é' (48 bytes) shrink to 12 copies (24 bytes).
      while ( text.Length > Size )
        text = text.Substring( 0, Size );

      while ( Encoding.UTF8.GetByteCount( text ) > Size )
        text = text.Substring( 0, text.Length - 1 );

      var buffer = new Byte[ Size ];
      for ( var i = 0; i < Size; ++i )
        buffer[ i ] = 0;

      Encoding.UTF8.GetBytes( text, 0, text.Length, buffer, 0 );

      var result = new String24();
      // The buffer is copied byte by byte over the struct's own memory, filling all three long
      // fields.
      var stringPtr = ( Byte* )&result;
      fixed ( Byte* b = buffer )
      {
        for ( var i = 0; i < Size; ++i )
          stringPtr[ i ] = b[ i ];
      }

      return result;
    }

    public override String ToString()
    {
      var bytes = new Byte[ Size ];
      fixed ( Byte* stringPtr = bytes )
      {
        *( String24* )stringPtr = this;
      }

      var length = bytes.Length;
      // Trailing zero bytes are treated as padding, so text that ends in a NUL character does not
      // come back unchanged.
      while ( length > 0 && bytes[ length - 1 ] == 0 )
        --length;

      return Encoding.UTF8.GetString( bytes, 0, length );
    }
  }
}
