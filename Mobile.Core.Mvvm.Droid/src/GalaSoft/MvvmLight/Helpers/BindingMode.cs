/*
 * Lists the binding direction choices: default, one-time, one-way and two-way.
 */
namespace GalaSoft.MvvmLight.Helpers
{
    public enum BindingMode
    {
        Default,

        OneTime,

        OneWay,

        TwoWay,
    }
}
