/*
 * Reads the subscriptions kept on this machine with one fixed query on the Application store and
 * turns each row into a Subscription.
 */
using System;
using System.Collections.Generic;
using PRITEDEX.Freedom.Connection;
using PRITEDEX.Freedom.Domain;

namespace PRITEDEX.Freedom.DataAccess.Mappers
{
    /// <summary>
    /// The subscriptions held on this machine (SUBSCRIPTION table of the Application store).
    /// </summary>
    public class SubscriptionMapper : MapperBase
    {
        private const string SELECT_ALL = "SELECT SUB_NAME, SUB_START, SUB_EXPIRY FROM SUBSCRIPTION ORDER BY SUB_NAME";

        public IList<ISubscription> List()
        {
            // Columns are read by position, so the lambda's indexes must follow the SELECT's
            // order: name, start, expiry.
            return DatabaseConnector.ExecuteReader<ISubscription>(DataType.Application, SELECT_ALL, false,
                reader => new Subscription(Convert.ToString(reader[0]), Convert.ToDateTime(reader[1]), Convert.ToDateTime(reader[2])));
        }
    }
}
