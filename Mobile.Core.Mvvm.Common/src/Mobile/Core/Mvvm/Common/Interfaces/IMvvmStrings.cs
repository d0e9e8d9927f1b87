/*
 * Texts the shared MVVM code reads for empty results and a done label.
 */
namespace Mobile.Core.Mvvm.Common.Interfaces;

public interface IMvvmStrings
{
    string NoSearchResultsTryAgain { get; }

    string NoResults { get; }

    string Done { get; }
}
