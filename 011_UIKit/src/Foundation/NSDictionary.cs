/*
 * Declares NSDictionary as an NSObject subclass with no members of its own.
 */
namespace Foundation
{
    public class NSDictionary : NSObject
    {
    }
}
