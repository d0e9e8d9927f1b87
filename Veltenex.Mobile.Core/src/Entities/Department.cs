namespace Veltenex.Mobile.Core.Entities;

public class Department : LookUp
{
}
