using System;
using System.Collections;

/// <summary>
/// Typed reads of the Hashtables the servers answer with
/// </summary>
public static class HashtableExtensions
{
    public static string getString(this Hashtable table, string key)
    {
        object value = table[key];
        return value == null ? null : Convert.ToString(value);
    }

    public static int getInt(this Hashtable table, string key)
    {
        object value = table[key];
        return value == null ? 0 : Convert.ToInt32(value);
    }
}
