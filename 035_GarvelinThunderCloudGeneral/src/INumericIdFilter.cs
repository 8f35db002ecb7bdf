/*
 * Declares an on/off filter over integer ids that can be set or cleared.
 */
namespace Garvelin.ThunderCloud.General
{
    public interface INumericIdFilter
    {
        bool Enabled { get; }

        bool Passes(int? id);

        void Set(int[] userIds);

        void Clear();
    }
}
