/*
 * Keeps a key-to-text table for the game's strings. Initialize empties it, each LoadStringTable
 * call merges one XML table from Doc/Data into it, and GetString looks texts up, giving an empty
 * string for unknown keys.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class StringManager : Singleton<StringManager>
{
	private Dictionary<string, string> _stringDic = new Dictionary<string, string>(); //key -> text

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void Initialize()
	{
		_stringDic.Clear();
	}

	// Doc/Data/<table> : <string_table><string key="..." value="..."/></string_table>
	public void LoadStringTable(string table)
	{
		TextAsset textAsset = Resources.Load<TextAsset>("Doc/Data/" + table);
		if (textAsset != null)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(textAsset.text);

			XmlNode rootNode = document.SelectSingleNode("string_table");
			foreach (XmlNode childNode in rootNode.ChildNodes)
			{
				if (childNode.Name.Equals("string"))
				{
					// A key seen again, in the same table or a later one, replaces the earlier
					// text; a string element missing its key or value attribute throws.
					_stringDic[childNode.Attributes.GetNamedItem("key").Value] = childNode.Attributes.GetNamedItem("value").Value;
				}
			}
		}
		else
		{
			if (GameManager.DEBUG)
				Debug.Log("can not open file : Doc/Data/" + table);
		}
	}

	public string GetString(string key)
	{
		string value;
		if (_stringDic.TryGetValue(key, out value))
			return value;
		return string.Empty;
	}
}
