/*
 * Holds the tag values read from a data file as named lists of rows and answers lookups by tag
 * name, row index and format attribute. Add turns one value into several rows by splitting on
 * semicolons. Get with a row index returns an empty string instead of failing when the tag or row
 * is missing. If no key matches exactly, Get falls back to a key that contains the requested text.
 */
using System.Collections.Generic;

/// <summary>
/// Keys are stored upper-cased. Each key maps to a list of row values in tagdata, and attributes
/// holds at most one format attribute per key.
/// </summary>
public class cdata
{
    Dictionary<string, List<string>> tagdata;
    Dictionary<string, string> attributes;
    public cdata()
    {
        tagdata = new Dictionary<string, List<string>>();
        attributes = new Dictionary<string, string>();
    }
    public bool TagExists(string tag)
    {
        return tagdata.ContainsKey(tag.ToUpper());
    }
	
	/// <summary>
	/// Expects an already upper-cased key and returns every stored key that contains it as a
	/// substring.
	/// </summary>
	List<string> GetContainsKeys(string key)
	{
		List<string> foundKeys = new List<string>();
		foreach (string k in tagdata.Keys)
		{
			if(k.Contains(key))
			{
				foundKeys.Add(k);
			}
		}
		return foundKeys;
	}
    public List<string> Get(string k)
    {
        string index = k.ToUpper();
        // Unlike the row overload, this indexer throws KeyNotFoundException when the tag is
        // absent.
        return tagdata[index];
    }
    public string Get(string k, int row)
    {
        // Strips the angle brackets so that a tag written as "<<NAME>>" looks up "NAME".
        if (k.Contains("<") )
        {
            k = k.Replace("<", "");
            k = k.Replace(">", "");
        }
        string index = k.ToUpper();
		if(tagdata.ContainsKey(index))
		{
        	if (tagdata[index].Count <=row) return "";
        	return tagdata[index][row];
		}
		else
		{
			// The first containing key wins, so "DATE" might resolve to "ORDER.DATE". Dictionary
			// enumeration order decides which key comes first when several contain the text.
			List<string> keys = GetContainsKeys(index);
			if(keys.Count == 0) return "";
        	if (tagdata[keys[0]].Count <=row) return "";
			return tagdata[keys[0]][row];
		}
    }
    public List<string> Keys()
    {
        List<string> key = new List<string>();
        foreach (string k in tagdata.Keys)
        {
            key.Add(k);
        }
        return key;
    }
    public void Add(string tag, string valu)
    {
        string index = tag.ToUpper();
        if (!tagdata.ContainsKey(index))
        {
            tagdata.Add(index, new List<string>());
        }

        // A null or empty value still creates the key, with zero rows. "a;;b" yields rows "a" and
        // "b", while "x;" yields only "x".
        if (valu != null && valu != "")
        {
            string[] st = valu.Split(new char[] { ';' });
            if (st.Length <= 1)
            {
                tagdata[index].Add(valu);
            }
            else
            {
                foreach (string s in st)
                {
                    if (s.Trim() == "") continue;
                    tagdata[index].Add(s);
                }
            }
        }
    }
    public void Clear()
    {
        tagdata.Clear();
        attributes.Clear();
    }

    public int RowCount(string tag)
    {
        string index = tag.ToUpper();
		if(tagdata.ContainsKey(index))
		{
			return tagdata[index].Count;
		}
        // Unknown tags report one row, so callers treat them as single-valued.
        return 1;
    }

    public string Attribute(string tag)
    {
        string index = tag.ToUpper();
        if (!attributes.ContainsKey(index))
        {
            return "";
        }
        return attributes[index];
    }
    public void AddAttribute(string tag, string Attribute)
    {
        if (Attribute == null || Attribute.Trim()=="") return;
        // Dictionary.Add throws ArgumentException if the same tag receives a second non-blank
        // attribute.
        attributes.Add(tag.ToUpper(), Attribute);
    }
}
