/*
 * Holds a user's email and name, and derives upper-case initials from the name once, at
 * construction.
 */
using System.Linq;

namespace SyvoVex.Models
{
    public class Account
    {
        public Account(string email, string name) 
        {
            Email = email;
            Name = name;
            Initials = GetInitials(Name).ToUpper();
        }

        /// <summary>
        /// Splits on single spaces. One word gives its first two characters, or the whole word if
        /// it is shorter. Two or more words give the first letters of the first two, e.g. "alpha
        /// beta" gives "ab", upper-cased to "AB". If the first or second word is empty, the other
        /// word's first letter is used, and "NA" is returned when both are empty.
        /// </summary>
        string GetInitials(string value)
        {
            var stringComponents = value.Split(' ');
            if (!stringComponents.Any())
                return "NA";
            if (stringComponents.Count() == 1)
            {
                if (stringComponents[0].Length < 2)
                    return stringComponents[0];
                return stringComponents[0].Substring(0, 2);
            }

            if (stringComponents[0].Length < 1 && stringComponents[1].Length < 1)
                return "NA";

            if (stringComponents[0].Length < 1)
                return stringComponents[1].Substring(0, 1);
            if (stringComponents[1].Length < 1)
                return stringComponents[0].Substring(0, 1);
            
            return stringComponents[0].Substring(0, 1) + stringComponents[1].Substring(0, 1);
        }

        public string Email { get; }
        public string Name { get; }
        public string Initials { get; }
    }
}
