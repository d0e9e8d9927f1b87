/*
 * Platform service that opens a given URL in a web browser.
 */
namespace Mobile.Core.Mvvm.Common.Services;

public interface IWebBrowser
{
    void OpenUrl(string url);
}
