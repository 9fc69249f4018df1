/*
 * Stores values per field name as ordered rows, plus single-valued attributes, matching names
 * regardless of case and surrounding spaces. Add appends a row to a field, and Get, RowCount and
 * Rows read the rows back, giving empty results for unknown fields instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NordeLio
{
    class cdata
    {
        /// <summary>
        /// All the data in different fields are stored in dictionary Key is the field name Value is a list contains data for each row.
        /// Attributes that has value (not empty) will only be stored.
        /// </summary>

        Dictionary<string, List<string>> tagdata = new Dictionary<string, List<string>>(new cdatacomparer());
        Dictionary<string, string> attributes = new Dictionary<string, string>(new cdatacomparer());

        public void Add(String tag, String data)
        {
            List<string> lst = new List<string>();

            if (tagdata.ContainsKey(tag))
                lst = tagdata[tag];

            lst.Add(data);
            // Storing back is needed only for a new tag; for an existing one the list is already
            // the stored instance.
            tagdata[tag] = lst;
        }

        public void AddAttribute(String tag, String data)
        {
            // Empty values are dropped, so Attribute returns "" for both missing and empty
            // attributes.
            if (data != "")
                attributes[tag] = data;
        }

        public bool TagExists(String tag)
        {
            return tagdata.ContainsKey(tag);
        }

        public String Get(String tag, int row)
        {
            
            if (!tagdata.ContainsKey(tag))
                return "";

            List<string> lst = tagdata[tag];

            // Rows past the end read as "". For example, with two rows stored, row 2 gives "".
            if (row >= lst.Count)
                return "";

            return lst[row];

        }

        public String Attribute(String tag)
        {
            if (!attributes.ContainsKey(tag))
                return "";

            return attributes[tag];

        }

        public int RowCount(String tag)
        {
            if (!tagdata.ContainsKey(tag))
                return 0;

            return tagdata[tag].Count;
        }

        public List<string> Keys()
        {
            List<string> keys = new List<string>();

            foreach (KeyValuePair<string, List<string>> entry in tagdata)
            {
                keys.Add(entry.Key.ToString());
            }

            return keys;
        }

        public List<string> Rows(string tag)
        {
            List<string> rows = new List<string>();

            // Returns the stored list itself, so changes to it alter the field's data.
            if (tagdata.ContainsKey(tag))
                rows = tagdata[tag];

            return rows;
        }

        public void Clear()
        {
            // Only row data is cleared; attributes are kept.
            tagdata.Clear();
        }
    }
}
