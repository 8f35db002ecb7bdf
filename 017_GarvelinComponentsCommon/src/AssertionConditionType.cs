namespace Garvelin.Components.Common
{
    // ReSharper disable InconsistentNaming
    public enum AssertionConditionType
    {
        /// <summary>
        /// The values are fixed at 0 to 3, so renumbering changes what stored or compared values
        /// mean.
        /// </summary>
        IS_TRUE = 0,
        IS_FALSE = 1,
        IS_NULL = 2,
        IS_NOT_NULL = 3
    }
    // ReSharper restore InconsistentNaming
}
