/*
 * Loads every config table the way the program does and lists them by the name of their
 * SGConfigManager field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Every config table, loaded the way the program does: SGConfigManager.LoadAllConfigLocal (client side, English).
static class ConfigTables
{
    public static void Load()
    {
        // Cleared so that LoadAllConfigLocal takes the client path.
        OverloadSFS.isServerHeadless = false;
        new GameObject("config").AddComponent<SGConfigManager>().LoadAllConfigLocal();
    }

    /// <summary>
    /// Each public static SGConfigManager field whose type implements ISGConfigDataTable, read each
    /// time this is enumerated, so Load must run first.
    /// </summary>
    public static IEnumerable<KeyValuePair<string, ISGConfigDataTable>> All =>
        typeof(SGConfigManager).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => typeof(ISGConfigDataTable).IsAssignableFrom(f.FieldType))
            .Select(f => new KeyValuePair<string, ISGConfigDataTable>(f.Name, (ISGConfigDataTable)f.GetValue(null)));
}
