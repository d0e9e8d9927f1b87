/*
 * Stores and reads typed key-value preferences. The bool and int getters take a caller default,
 * while the string and DateTime getters do not, and the DateTime getter returns a nullable value.
 */
using System;

namespace Mobile.Core.Utilities;

public interface IPreference
{
    void SaveStringPreference(string key, string value);
    string GetStringPreference(string key);

    void SaveBoolPreference(string key, bool value);
    bool GetBoolPreference(string key, bool defValue);

    DateTime? GetDateTimePreference(string key);
    void SaveDateTimePreference(string key, DateTime value);

    void RemoveObjectFoKey(string key);

    void SaveIntPreference(string key, int value);
    int GetIntPreference(string key, int defValue);
}
