/*
 * Supplies a fixed list of the fifty US states, each paired with its two-letter postal
 * abbreviation, in alphabetical order by state name. Each entry is a wrapper whose fields cannot
 * change after construction. Its ToString gives the full name, and DisplayText gives the
 * abbreviation or a placeholder when the abbreviation is blank.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mobile.Core.Utilities
{
    public static class StateNameAbbreviationList
    {
        /// <summary>
        /// ReadOnlyCollection wraps the list, so callers cannot add, remove or replace entries
        /// through it. List order is the order consumers see. The District of Columbia and the
        /// territories are not included.
        /// </summary>
        public static ReadOnlyCollection<StateNameAndAbbreviationWrapper> StatesAndAbbreviations = new ReadOnlyCollection<StateNameAndAbbreviationWrapper>(new List<StateNameAndAbbreviationWrapper>
{
    new StateNameAndAbbreviationWrapper("Alabama","AL"),
    new StateNameAndAbbreviationWrapper("Alaska","AK"),
    new StateNameAndAbbreviationWrapper("Arizona","AZ"),
    new StateNameAndAbbreviationWrapper("Arkansas","AR"),
    new StateNameAndAbbreviationWrapper("California","CA"),
    new StateNameAndAbbreviationWrapper("Colorado","CO"),
    new StateNameAndAbbreviationWrapper("Connecticut","CT"),
    new StateNameAndAbbreviationWrapper("Delaware","DE"),
    new StateNameAndAbbreviationWrapper("Florida","FL"),
    new StateNameAndAbbreviationWrapper("Georgia","GA"),
    new StateNameAndAbbreviationWrapper("Hawaii","HI"),
    new StateNameAndAbbreviationWrapper("Idaho","ID"),
    new StateNameAndAbbreviationWrapper("Illinois","IL"),
    new StateNameAndAbbreviationWrapper("Indiana","IN"),
    new StateNameAndAbbreviationWrapper("Iowa","IA"),
    new StateNameAndAbbreviationWrapper("Kansas","KS"),
    new StateNameAndAbbreviationWrapper("Kentucky","KY"),
    new StateNameAndAbbreviationWrapper("Louisiana","LA"),
    new StateNameAndAbbreviationWrapper("Maine","ME"),
    new StateNameAndAbbreviationWrapper("Maryland","MD"),
    new StateNameAndAbbreviationWrapper("Massachusetts","MA"),
    new StateNameAndAbbreviationWrapper("Michigan","MI"),
    new StateNameAndAbbreviationWrapper("Minnesota","MN"),
    new StateNameAndAbbreviationWrapper("Mississippi","MS"),
    new StateNameAndAbbreviationWrapper("Missouri","MO"),
    new StateNameAndAbbreviationWrapper("Montana","MT"),
    new StateNameAndAbbreviationWrapper("Nebraska","NE"),
    new StateNameAndAbbreviationWrapper("Nevada","NV"),
    new StateNameAndAbbreviationWrapper("New Hampshire","NH"),
    new StateNameAndAbbreviationWrapper("New Jersey","NJ"),
    new StateNameAndAbbreviationWrapper("New Mexico","NM"),
    new StateNameAndAbbreviationWrapper("New York","NY"),
    new StateNameAndAbbreviationWrapper("North Carolina","NC"),
    new StateNameAndAbbreviationWrapper("North Dakota","ND"),
    new StateNameAndAbbreviationWrapper("Ohio","OH"),
    new StateNameAndAbbreviationWrapper("Oklahoma","OK"),
    new StateNameAndAbbreviationWrapper("Oregon","OR"),
    new StateNameAndAbbreviationWrapper("Pennsylvania","PA"),
    new StateNameAndAbbreviationWrapper("Rhode Island","RI"),
    new StateNameAndAbbreviationWrapper("South Carolina","SC"),
    new StateNameAndAbbreviationWrapper("South Dakota","SD"),
    new StateNameAndAbbreviationWrapper("Tennessee","TN"),
    new StateNameAndAbbreviationWrapper("Texas","TX"),
    new StateNameAndAbbreviationWrapper("Utah","UT"),
    new StateNameAndAbbreviationWrapper("Vermont","VT"),
    new StateNameAndAbbreviationWrapper("Virginia","VA"),
    new StateNameAndAbbreviationWrapper("Washington","WA"),
    new StateNameAndAbbreviationWrapper("West Virginia","WV"),
    new StateNameAndAbbreviationWrapper("Wisconsin","WI"),
    new StateNameAndAbbreviationWrapper("Wyoming","WY")         
        });
    }

    /// <summary>
    /// Pairs a state name with its abbreviation. Both fields are readonly, so an instance never
    /// changes after it is constructed.
    /// </summary>
    public class StateNameAndAbbreviationWrapper
    {
        public readonly string State;
        public readonly string Abbreviation;

        public StateNameAndAbbreviationWrapper(string state, string abbreviation)
        {
            State = state;
            Abbreviation = abbreviation;
        }

        /// <summary>
        /// Returns the name, so any code that renders the object through ToString shows, for
        /// example, "New York" rather than "NY".
        /// </summary>
        public override string ToString()
        {
            return State;
        }

        /// <summary>
        /// A null, empty or whitespace-only abbreviation yields "Please Add", while ("Ohio","OH")
        /// yields "OH". No entry in the list above has a blank abbreviation, so the placeholder
        /// appears only for wrappers built elsewhere.
        /// </summary>
        public string DisplayText()
        {
            if (string.IsNullOrWhiteSpace(Abbreviation))
            {
                return "Please Add";
            }

            return Abbreviation;
        }
    }
}
