/*
 * Navigation parameter for the note edit page. The JsonProperty attributes let Newtonsoft.Json
 * fill the private setters through the parameterless constructor. The other two constructors build
 * create mode, with a chosen type and no entity, or edit mode, with an existing note, the history
 * flag and a status.
 */
using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.ViewModels.Order.Notes;

public class ModifyNoteParam
{
    [JsonProperty]
    public LookUp SelectedType { get; private set; }

    [JsonProperty]
    public Note Entity { get; private set; }

    [JsonProperty]
    public bool IsCreateMode { get; private set; }

    [JsonProperty]
    public Guid OrderId { get; private set; }

    [JsonProperty]
    public bool IsHistorical { get; private set; }

    [JsonProperty]
    public string Status { get; private set; }

    public ModifyNoteParam()
    {
    }

    public ModifyNoteParam(LookUp selectedType, Guid orderId)
    {
        OrderId = orderId;
        SelectedType = selectedType;
        IsCreateMode = true;
        IsHistorical = false;
    }

    public ModifyNoteParam(Note entity, Guid orderId, bool isHistorical, string status)
    {
        OrderId = orderId;
        IsCreateMode = false;
        Entity = entity;
        IsHistorical = isHistorical;
        Status = status;
    }
}
