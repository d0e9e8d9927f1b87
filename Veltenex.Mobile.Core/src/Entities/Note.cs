/*
 * Holds a note on a record with author, type and text, plus helpers for its print flag and date
 * display.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Note
{
    public Guid Id { get; set; }

    public string DocLink { get; set; }

    public DateTime? DateAdded { get; set; }

    public string User { get; set; }
    
    public string UserFirstName { get; set; }
    
    public string UserLastName { get; set; }

    public string Type { get; set; }

    public string TypeDesc { get; set; }

    public string Notes { get; set; }

    public string Printonord { get; set; }

    /// <summary>
    /// Anything other than empty or exactly 'N' counts as printable, so 'n' or 'X' returns true.
    /// </summary>
    public bool IsPrintNoteOnOrder()
    {
        if (Printonord.IsEmpty() ||
            Printonord == "N")
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns an empty string when DateAdded is null.
    /// </summary>
    public string GetDateAsString()
    {
        var dateString = string.Empty;
        if (DateAdded != null)
        {
            dateString = DateAdded.Value.ToString(Constants.DateFormatShort);
        }

        return dateString;
    }
}
