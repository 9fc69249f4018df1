using System.Collections.Generic;

/// <summary>
/// Keys are stored upper-cased. Each key maps to a list of row values, and d holds at most one
/// format attribute per key.
/// </summary>
public class cdata
{
    Dictionary<string, List<string>> c;
    Dictionary<string, string> d;
    public cdata()
    {
        c = new Dictionary<string, List<string>>();
        d = new Dictionary<string, string>();
    }
    public bool TagExists(string tag)
    {
        return c.ContainsKey(tag.ToUpper());
    }
	
	List<string> GetContainsKeys(string key)
	{
		List<string> foundKeys = new List<string>();
		foreach (string k in c.Keys)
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
        return c[index];
    }
    /// <summary>
    /// Angle brackets are stripped. If no exact key exists, the first key containing the name is
    /// used. A row past the end yields an empty string.
    /// </summary>
    public string Get(string k, int row)
    {
        if (k.Contains("<") )
        {
            k = k.Replace("<", "");
            k = k.Replace(">", "");
        }
        string index = k.ToUpper();
		if(c.ContainsKey(index))
		{
        	if (c[index].Count <=row) return "";
        	return c[index][row];
		}
		else
		{
			List<string> keys = GetContainsKeys(index);
			if(keys.Count == 0) return "";
        	if (c[keys[0]].Count <=row) return "";
			return c[keys[0]][row];
		}
    }
    public List<string> Keys()
    {
        List<string> key = new List<string>();
        foreach (string k in c.Keys)
        {
            key.Add(k);
        }
        return key;
    }
    /// <summary>
    /// Values split on ';' become rows and blank pieces are dropped, so "1;;2" gives two rows. An
    /// empty value still creates the key with zero rows.
    /// </summary>
    public void Add(string tag, string valu)
    {
        string index = tag.ToUpper();
        if (!c.ContainsKey(index))
        {
            c.Add(index, new List<string>());
        }

        if (valu != null && valu != "")
        {
            string[] st = valu.Split(new char[] { ';' });
            if (st.Length <= 1)
            {
                c[index].Add(valu);
            }
            else
            {
                foreach (string s in st)
                {
                    if (s.Trim() == "") continue;
                    c[index].Add(s);
                }
            }
        }
    }
    public void Clear()
    {
        c.Clear();
        d.Clear();
    }

    public int RowCount(string tag)
    {
        string index = tag.ToUpper();
		if(c.ContainsKey(index))
		{
			return c[index].Count;
		}
        // Unknown tags count as one row.
        return 1;
    }

    public string Attribute(string tag)
    {
        string index = tag.ToUpper();
        if (!d.ContainsKey(index))
        {
            return "";
        }
        return d[index];
    }
    public void AddAttribute(string tag, string Attribute)
    {
        if (Attribute == null || Attribute.Trim()=="") return;
        // Dictionary.Add throws if the tag already has an attribute.
        d.Add(tag.ToUpper(), Attribute);
    }
}
