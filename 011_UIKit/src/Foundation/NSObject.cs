/*
 * Empty base class from which NSDictionary and NSString derive.
 */
namespace Foundation
{
    public class NSObject
    {
        public NSObject()
        {

        }
    }
}
