/*
 * Gives the current language and sets the locale.
 */
namespace Veltenex.Mobile.Core.Managers.Language;

public interface ILanguageManager
{
    string CurrentLanguage { get; }
    void SetLocale();
}
