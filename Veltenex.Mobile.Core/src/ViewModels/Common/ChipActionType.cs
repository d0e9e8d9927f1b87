/*
 * Lists the kinds of chip action: call, direction, search and filter fields, deletion and more
 * actions.
 */
namespace Veltenex.Mobile.Core.ViewModels.Common;

public enum ChipActionType
{
    Call,
    Direction,
    SearchField,
    Category,
    SubCategory,
    Manufacturers,
    ItemType,
    DeletionAble,
    MoreActionsAble
}
