/*
 * Wraps one attendee for the list, keeping the full name, a flag for the current user, and
 * initials made from the first letters of the first and last words of the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mobile.Core.Mvvm.Common.ViewModels;

namespace Veltenex.Mobile.Core.ViewModels.Appointment
{
    public class AttendeeItemViewModel : FeedItemViewModel
    {
        public string Initials { get; }
        public string FullName { get; }
        public bool IsCurrentUser { get; }

        public AttendeeItemViewModel(string fullName, bool isCurrentUser)
        {
            Initials = GetInitials(fullName);
            FullName = fullName;
            IsCurrentUser = isCurrentUser;
        }

        /// <summary>
        /// For example, " ann  marie smith " is trimmed and split into three words, ignoring the
        /// double space, and gives "AS"; "bob" gives "B"; a null or blank name gives an empty
        /// string before any splitting is done.
        /// </summary>
        private string GetInitials(string fullName)
        {
            //get first and last word's first letter
            string initials = string.Empty;
            List<string> words = new List<string>();
            if(string.IsNullOrWhiteSpace(fullName))
                return string.Empty;

            var splitString = fullName.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);

            foreach (string str in splitString)
            {
                words.Add(str[0].ToString().ToUpper());
            }

            if (words.Count == 1)
            {
                initials = words.First();
            }
            else
            {
                initials = words.First() + words.Last();
            }

            return initials;
        }
    }
}
