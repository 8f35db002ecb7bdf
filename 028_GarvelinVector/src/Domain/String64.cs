/*
 * Keeps up to 64 bytes of UTF-8 text inside a 64-byte value made of eight long fields. GetString64
 * truncates, encodes and copies a string into those fields, and ToString reverses the copy and
 * decodes everything before the trailing zero bytes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelin.Vector.Domain
{
  [ StructLayout( LayoutKind.Explicit, Size = 64 ) ]
  public unsafe struct String64
  {
    public static int Size = sizeof( String64 );
    [ FieldOffset( 0  ) ] long _convertedBytes8;
    [ FieldOffset( 8  ) ] long _convertedBytes16;
    [ FieldOffset( 16 ) ] long _convertedBytes24;
    [ FieldOffset( 24 ) ] long _convertedBytes32;
    [ FieldOffset( 32 ) ] long _convertedBytes40;
    [ FieldOffset( 40 ) ] long _convertedBytes48;
    [ FieldOffset( 48 ) ] long _convertedBytes56;
    [ FieldOffset( 56 ) ] long _convertedBytes64;

    [SuppressMessage( "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Only violated because of << DebugAssert() << calls and ternary operator, which don't count as 'conditional branches'" )]
    public static String64 GetString64( String text )
    {
      // Null is handled as empty text, so the result decodes to an empty string.
      while ( text == null )
        text = String.Empty;

      // Long input is first cut to 64 characters, then trimmed from the end until it encodes to at
      // most 64 bytes. For example, a 70-character ASCII string keeps 64 characters, while 64
      // copies of 'é' keep only 32.
      while ( text.Length > Size )
        text = text.Substring( 0, Size );

      while ( Encoding.UTF8.GetByteCount( text ) > Size )
        text = text.Substring( 0, text.Length - 1 );

      var buffer = new Byte[ Size ];
      // A new array starts zeroed, so bytes beyond the encoded text stay zero and later act as the
      // end marker.
      Encoding.UTF8.GetBytes( text, 0, text.Length, buffer, 0 );

      var result = new String64();
      // The struct's fields are overwritten through a byte pointer with the buffer contents.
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
        *( String64* )stringPtr = this;
      }

      var length = bytes.Length;
      // Only trailing zeros are stripped, so a NUL at the end of the original text is lost on
      // decoding.
      while ( length > 0 && bytes[ length - 1 ] == 0 )
        --length;

      return Encoding.UTF8.GetString( bytes, 0, length );
    }
  }
}
