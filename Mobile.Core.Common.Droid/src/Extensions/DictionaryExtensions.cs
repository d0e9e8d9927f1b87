/*
 * Copies each key and its value from a string dictionary into a new Android Bundle as string
 * entries.
 */
using Android.OS;

namespace Mobile.Core.Common.Droid.Extensions;

public static class DictionaryExtensions
{
    public static Bundle ToBundle(this Dictionary<string, string> dictionary)
    {
        var bundle = new Bundle();
        foreach (var key in dictionary.Keys) bundle.PutString(key, dictionary.GetValueOrDefault(key));
        return bundle;
    }
}
