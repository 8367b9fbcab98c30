/*
 * Describes a request to a remote endpoint: a route, query values, and an optional access token
 * and extra headers, all set only through the constructors. Two requests are equal when their
 * routes and value dictionaries match.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace AlbeLix.Models.Remote.Models
{
    public class RemoteEndpointRequest
    {
        public string Route { get; private set; }

        public string AccessToken { get; private set; }

        public Dictionary<string, string> Values { get; private set; }

        public Dictionary<string, string> AdditionalHeaders { get; private set; }

        public RemoteEndpointRequest(
            string route,
            Dictionary<string, string> values)
        {
            Route = route;
            Values = values;
        }

        public RemoteEndpointRequest(
            string route,
            Dictionary<string, string> values,
            string accessToken,
            Dictionary<string, string> additionalHeaders)
            : this(route, values)
        {
            AccessToken = accessToken;
            AdditionalHeaders = additionalHeaders;
        }

        /// <summary>
        /// Compares Route and Values only, ignoring AccessToken and AdditionalHeaders. Values match
        /// when both are null, or when both have the same keys with equal strings regardless of
        /// order, so {a:1,b:2} equals {b:2,a:1}. One null and one non-null never match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is RemoteEndpointRequest data))
                return false;

            var bValuesEqual = false;
            if (Values != null &&
                data.Values != null)
            {
                bValuesEqual = Values.Keys.Count == data.Values.Keys.Count
                               && Values
                                   .Keys
                                   .All(k => data.Values.ContainsKey(k)
                                             && string.Equals(Values[k], data.Values[k]));
            }
            else
            {
                bValuesEqual = Values == null && data.Values == null;
            }

            var bRouteEqual = string.Equals(Route, data.Route);

            return bValuesEqual && bRouteEqual;
        }

        /// <summary>
        /// Starts at 13 and folds in each present part as hash*7 plus its hash; a blank Route or
        /// AccessToken is skipped instead of hashed.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 13;

            if (!string.IsNullOrWhiteSpace(Route))
                hashCode = hashCode * 7 + Route.GetHashCode();

            if (!string.IsNullOrWhiteSpace(AccessToken))
                hashCode = hashCode * 7 + AccessToken.GetHashCode();

            // Built from the entries, in any order, as Equals compares them.
            if (Values != null)
                hashCode = hashCode * 7 + Values.Aggregate(0, (hash, value) => hash ^ HashCode.Combine(value.Key, value.Value));

            return hashCode;
        }
    }
}
