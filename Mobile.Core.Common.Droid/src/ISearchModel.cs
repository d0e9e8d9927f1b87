/*
 * Provides a model's search terms as an array of strings.
 */
namespace Mobile.Core.Common.Droid
{
    public interface ISearchModel
    {
        string[] SearchTerms { get; }
    }
}
