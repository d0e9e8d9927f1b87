// A purchase order line being prepared or edited, possibly linked to a work order line. Two blueprints are equal when their Id is, so an edited copy still stands for the same line.
using Veltenex.Mobile.Core.Entities;
using Veltenex.Mobile.Core.Entities.PurchaseOrders;

namespace Veltenex.Mobile.Core.ViewModels.PurchaseOrders.Parameters;

public record PoDetailBlueprint
{
    /// <summary>
    /// Each new blueprint gets a fresh Guid. The conversion from PurchaseOrderItem overwrites it
    /// with the item's Id, so a blueprint of an existing line keeps that line's identity.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();
    public string ItemNo { get; init; }
    public Guid ItemTemplateId { get; init; }
    public string Desc { get; init; }
    public string Type { get; init; }
    public decimal Qty { get; init; }
    public decimal Price { get; init; }
    /// <summary>
    /// Extended is stored exactly as given; nothing here recomputes it from Qty and Price.
    /// </summary>
    public decimal Extended { get; init; }
    public Guid? OrderId { get; init; }
    public string OrderNo { get; init; }
    public Guid? OrderDetId { get; init; }
    public Guid? JobId { get; init; }
    public DateTime? ScheduleDate { get; init; }

    /// <summary>
    /// Because only Id is compared, two blueprints with the same Id but different Qty or Price are
    /// equal, and a HashSet or Distinct keeps only one of them. A null argument is never equal.
    /// </summary>
    public virtual bool Equals(PoDetailBlueprint other) => other is not null && Id == other.Id;

    /// <summary>
    /// Hashes Id alone so that it agrees with Equals.
    /// </summary>
    public override int GetHashCode() => Id.GetHashCode();

    /// <summary>
    /// The with expression copies every other property, Id included, so the result still equals the
    /// blueprint passed in.
    /// </summary>
    public static PoDetailBlueprint UpdateBluePrintWithNewDetails(PoDetailBlueprint blueprint, string desc, decimal qty, decimal price, decimal extended)
        => blueprint with { Desc = desc, Qty = qty, Price = price, Extended = extended };

    /// <summary>
    /// Narrows the double quantity to decimal; for example, 2.5 becomes 2.5m, while a double
    /// outside decimal's range or a NaN throws OverflowException.
    /// </summary>
    public static PoDetailBlueprint UpdateBluePrintWithNewDetails(PoDetailBlueprint blueprint, string desc, double qty, decimal price, decimal extended)
        => UpdateBluePrintWithNewDetails(blueprint, desc, (decimal)qty, price, extended);

    /// <summary>
    /// Maps QtyOrd, Cost, ItemGuid and JobGuid onto Qty, Price, ItemTemplateId and JobId. Because
    /// the conversion is implicit, a PurchaseOrderItem can be passed wherever a blueprint is
    /// expected.
    /// </summary>
    public static implicit operator PoDetailBlueprint(PurchaseOrderItem item) => new()
    {
        Id = item.Id,
        ItemNo = item.ItemNo,
        ItemTemplateId = item.ItemGuid,
        Desc = item.Desc,
        Type = item.Type,
        Qty = item.QtyOrd,
        Price = item.Cost,
        Extended = item.Extended,
        OrderId = item.OrderId,
        OrderNo = item.OrderNo,
        OrderDetId = item.OrderDetId,
        JobId = item.JobGuid,
        ScheduleDate = item.ScheduleDate
    };

    // The line as the item detail editor shows it.
    public static implicit operator Detail(PoDetailBlueprint blueprint) => new()
    {
        Id = blueprint.Id,
        ItemNo = blueprint.ItemNo,
        ItemGuid = blueprint.ItemTemplateId,
        Desc = blueprint.Desc,
        Type = blueprint.Type,
        QtyOrd = (double)blueprint.Qty,
        Price = blueprint.Price,
        Extended = blueprint.Extended,
        JobGuid = blueprint.JobId
    };
}
