/*
 * Describes a saved payment card shown by its masked number, network and name.
 */
using Newtonsoft.Json;
using System;

namespace Veltenex.Mobile.Core.Entities.MobileModels
{
    public class StoredCard
    {
        public Guid Id { get; set; }

        public string NetworkDesc { get; set; }

        [JsonProperty("ccMask")]
        public string СcMask { get; set; }

        public string Name { get; set; }

        public string Pref { get; set; }

        /// <summary>
        /// True only for 'Y' or 'y'; null or any other text gives false.
        /// </summary>
        public bool IsPreferred => string.Equals(Pref, "Y", StringComparison.InvariantCultureIgnoreCase);
    }
}
