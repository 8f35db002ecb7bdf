/*
 * Payloads for operation events. Created, archived and unarchived events carry only the operation,
 * while user-added and user-removed events also carry a user id.
 */
namespace Garvelin.Components.Analytics.Models
{
    public class OperationUserChangeDetails
    {
        public Operation Operation { get; set; }

        public string UserId { get; set; }
    }

    public class OperationChangeDetails
    {
        public Operation Operation { get; set; }
    }

    public class Operation
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
