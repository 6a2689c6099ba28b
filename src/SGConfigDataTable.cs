using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of every config table. A table is tab-separated text: the first line names the record's
/// public fields, each later non-empty line is one record. Cells are read with the invariant
/// culture; a column that names no field is skipped, and an empty cell leaves a number at its
/// initial value and a string empty. Text is kept as written, so "\n" stays two characters.
/// </summary>
public abstract class SGConfigDataTable<TRecord> : ISGConfigDataTable where TRecord : class, new()
{
    #region public
    /// <summary>
    /// Records in file order, until a table's RebuildIndex reorders them. The list object stays
    /// the same across loads.
    /// </summary>
    public List<TRecord> Records = new List<TRecord>();

    public bool isLoaded { get; private set; }

    public void LoadFromAssetPath(string path)
    {
        TextAsset textAsset = Resources.Load<TextAsset>(path);
        if (textAsset == null)
        {
            Debug.LogError("Can't load config " + path);
            return;
        }
        LoadFromTextAsset(textAsset);
    }

    /// <summary>
    /// Replaces the records with the asset's rows, then RebuildIndex runs.
    /// </summary>
    public void LoadFromTextAsset(TextAsset textAsset)
    {
        Clear();
        ParseRecords(textAsset.name, textAsset.text);
        RebuildIndex();
        isLoaded = true;
    }

    public void Clear()
    {
        Records.Clear();
        indexes.Clear();
        isLoaded = false;
    }

    /// <summary>
    /// First record whose field equals the value, or null, also when no index on that field was
    /// built.
    /// </summary>
    public TRecord GetRecordByIndex<TKey>(string fieldName, TKey value)
    {
        List<TRecord> list = FindIndexed(fieldName, value);
        return list != null ? list[0] : null;
    }

    /// <summary>
    /// Every record whose field equals the value, in record order at index time; empty if none.
    /// </summary>
    public List<TRecord> GetRecordsByIndex<TKey>(string fieldName, TKey value)
    {
        List<TRecord> list = FindIndexed(fieldName, value);
        return list != null ? new List<TRecord>(list) : new List<TRecord>();
    }
    #endregion

    #region protected
    /// <summary>
    /// Called after each load; tables build their indexes here.
    /// </summary>
    protected virtual void RebuildIndex()
    {
    }

    /// <summary>
    /// Indexes the current records by the public field of that name, replacing an earlier index on
    /// the same field.
    /// </summary>
    protected void RebuildIndexByField<TKey>(string fieldName)
    {
        FieldInfo field = typeof(TRecord).GetField(fieldName, BindingFlags.Public | BindingFlags.Instance);
        if (field == null)
        {
            Debug.LogError(typeof(TRecord).Name + " has no field " + fieldName);
            return;
        }

        Dictionary<TKey, List<TRecord>> index = new Dictionary<TKey, List<TRecord>>();
        for (int i = 0; i < Records.Count; i++)
        {
            object fieldValue = field.GetValue(Records[i]);
            if (fieldValue == null)
                continue;

            TKey key = (TKey)Convert.ChangeType(fieldValue, typeof(TKey), CultureInfo.InvariantCulture);
            List<TRecord> list;
            if (!index.TryGetValue(key, out list))
            {
                list = new List<TRecord>();
                index.Add(key, list);
            }
            list.Add(Records[i]);
        }
        indexes[fieldName] = index;
    }
    #endregion

    #region private
    // Field name -> Dictionary<TKey, List<TRecord>>.
    private Dictionary<string, object> indexes = new Dictionary<string, object>();

    private List<TRecord> FindIndexed<TKey>(string fieldName, TKey value)
    {
        object index;
        if (value == null || !indexes.TryGetValue(fieldName, out index))
            return null;

        Dictionary<TKey, List<TRecord>> typedIndex = index as Dictionary<TKey, List<TRecord>>;
        List<TRecord> list;
        if (typedIndex == null || !typedIndex.TryGetValue(value, out list))
            return null;
        return list;
    }

    private void ParseRecords(string tableName, string text)
    {
        string[] lines = text.Split('\n');
        FieldInfo[] columns = null;

        for (int l = 0; l < lines.Length; l++)
        {
            string line = lines[l].TrimEnd('\r');
            if (columns == null)
            {
                // The header names the fields.
                string[] names = line.Split('\t');
                columns = new FieldInfo[names.Length];
                for (int c = 0; c < names.Length; c++)
                {
                    columns[c] = typeof(TRecord).GetField(names[c].Trim(), BindingFlags.Public | BindingFlags.Instance);
                }
                continue;
            }

            if (line.Trim().Length == 0)
                continue;

            string[] cells = line.Split('\t');
            TRecord record = new TRecord();
            for (int c = 0; c < cells.Length && c < columns.Length; c++)
            {
                FieldInfo field = columns[c];
                if (field == null)
                    continue;

                string cell = cells[c];
                if (field.FieldType == typeof(string))
                {
                    field.SetValue(record, cell);
                }
                else if (cell.Trim().Length > 0)
                {
                    try
                    {
                        field.SetValue(record, Convert.ChangeType(cell.Trim(), field.FieldType, CultureInfo.InvariantCulture));
                    }
                    catch (FormatException)
                    {
                        Debug.LogErrorFormat("{0} line {1}: {2} = \"{3}\" is not a {4}", tableName, l + 1, field.Name, cell, field.FieldType.Name);
                    }
                }
            }
            Records.Add(record);
        }
    }
    #endregion
}
