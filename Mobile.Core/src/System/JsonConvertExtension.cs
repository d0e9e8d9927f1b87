/*
 * Parses JSON into T without throwing: each Json.NET error is marked handled, logged through the
 * ILogger resolved from TinyIoC, and turns the returned flag false, while result keeps whatever
 * was built.
 */
using Mobile.Core.Utilities;
using Newtonsoft.Json;

namespace System;

public static class JsonConvertExtension
{
    public static bool TryParseJson<T>(this string json, out T result, MissingMemberHandling missingMemberHandling = MissingMemberHandling.Ignore)
    {
        var success = true;
        var settings = new JsonSerializerSettings
        {
            Error = (sender, args) =>
            {
                success = false;
                args.ErrorContext.Handled = true;
                TinyIoC.TinyIoCContainer.Current.Resolve<ILogger>().Error($"Error at TryParseJson: {args.ErrorContext.Error}");
            },
            MissingMemberHandling = missingMemberHandling
        };
        result = JsonConvert.DeserializeObject<T>(json, settings);

        return success;
    }
}
