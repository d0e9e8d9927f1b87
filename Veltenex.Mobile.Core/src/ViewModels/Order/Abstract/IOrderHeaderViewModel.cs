/*
 * Contract for an order header view model, exposing its title, status, action type, completion and
 * historical flags, the note text, and async commands for the kebab menu, status change and action
 * selection.
 */
using System.Collections.Generic;
using Mobile.Core.Mvvm.Common.Commands;
using Mobile.Core.Mvvm.Common.Navigation;
using Veltenex.Mobile.Core.ViewModels.Abstract;

namespace Veltenex.Mobile.Core.ViewModels.Order.Abstract;
public interface IOrderHeaderViewModel : IHeaderViewModel, IPageParameter<OrderNavigationParameter>
{
    string Title { get; }

    string Status { get; }

    OrderActionType PageActionType { get; }

    bool IsOrderCompleted { get; }

    bool IsHistorical { get; }

    string HistoricalViewNoteText { get; }

    List<ActionItemViewModel> ActionsCollection { get; }

    IAsyncRelayCommand ShowKebabMenuCommand { get; }

    IAsyncRelayCommand ChangeStatusCommand { get; }

    /// <summary>
    /// Takes the selected ActionItemViewModel as its command parameter.
    /// </summary>
    IAsyncRelayCommand<ActionItemViewModel> ActionSelectedCommand { get; }
}
