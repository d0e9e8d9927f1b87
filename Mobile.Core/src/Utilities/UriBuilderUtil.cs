/*
 * Builds URIs fluently around one UriBuilder. Each With method changes that builder and returns
 * the same instance so calls chain. Build returns the resulting Uri, and AsQueryString returns the
 * path with the query re-encoded parameter by parameter.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;

namespace Mobile.Core.Utilities
{
    public class UriBuilderUtil
    {
        private readonly UriBuilder uriBuilder;

        public UriBuilderUtil(string baseAddress)
        {
            uriBuilder = new UriBuilder(baseAddress);
        }

        public UriBuilderUtil WithHttpScheme()
        {
            uriBuilder.Scheme = Uri.UriSchemeHttp;
            return this;
        }

        public UriBuilderUtil WithSecureHttpScheme()
        {
             uriBuilder.Scheme = Uri.UriSchemeHttps;
            return this;
        }

        public UriBuilderUtil WithFileScheme()
        {
             uriBuilder.Scheme = Uri.UriSchemeFile;
            return this;
        }

        public UriBuilderUtil WithCustomScheme(string scheme)
        {
             uriBuilder.Scheme = scheme;
            return this;
        }
        
        /// <summary>
        /// Parses the current query, appends the pair and writes the query back. A repeated name
        /// therefore keeps every value instead of replacing the earlier ones.
        /// </summary>
        public UriBuilderUtil WithQueryParam(string name, string value)
        {
            var queryString = HttpUtility.ParseQueryString(uriBuilder.Query);
            queryString.Add(name, value);
            uriBuilder.Query = queryString.ToString();
            return this;
        }

        /// <summary>
        /// Serializes the value to JSON first, so an object with X = 1 becomes {"X":1}, and then
        /// adds it as a string.
        /// </summary>
        public UriBuilderUtil WithQueryParam(string name, object value)
        {
            string jsonObj = JsonConvert.SerializeObject(value);
            WithQueryParam(name, jsonObj);

            return this;
        }
        
        public Uri Build()
        {
            return uriBuilder.Uri;
        }
        
        public string AsQueryString()
        {
            var uri = uriBuilder.Path + "?";
            var queryString = HttpUtility.ParseQueryString(uriBuilder.Query);
            var paramList = new List<string>();
            foreach (var name in queryString.AllKeys)
            {
                // Get joins repeated values with commas, so splitting yields one pair per value.
                // Adding id as 1 and then 2 produces "id=1&id=2".
                queryString.Get(name).Split(',').ForEach(val =>
                {
                    paramList.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(val));
                });
            }

            string joinedQuery = string.Join("&", paramList);

            return uri + joinedQuery;
        }
    }
}
