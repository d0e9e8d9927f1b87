/*
 * Presents one order note as a list row, computing its display strings once in the constructor. A
 * null type description or note text becomes an empty string.
 */
using Mobile.Core.Mvvm.Common.ViewModels;
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.ViewModels.Abstract;
using TinyIoC;

namespace Veltenex.Mobile.Core.ViewModels.Order.Notes;

public class OrderNoteItemViewModel : SMFeedItemViewModel
{
    public Note Note { get; }

    public Guid OrderId { get; }

    public string Date { get; }

    public string Author { get; }

    public string Title { get; }

    public string Text { get; }

    public bool TextIsEmpty => string.IsNullOrEmpty(Text);

    public OrderNoteItemViewModel(Note note, Guid orderId)
    {
        Note = note;
        OrderId = orderId;
        Date = note.GetDateAsString();
        // The author is first and last name joined by one space, so a missing name still leaves
        // that space.
        Author = note.UserFirstName + " " + note.UserLastName;
        Title = note.TypeDesc ?? string.Empty;
        Text = note.Notes ?? string.Empty;
        TinyIoCContainer.Current.BuildUp(this);
    }
}
