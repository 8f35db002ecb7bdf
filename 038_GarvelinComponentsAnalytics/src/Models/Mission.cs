/*
 * Payloads for operation events. Single-member changes carry a user id, while created, archived
 * and restored events carry only the operation.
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
