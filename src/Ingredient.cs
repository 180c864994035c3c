using System.Collections.Generic;
using Wellador;

/*
	- has an ingredientType that could be comma-delimited
	- could contain a paragraph of information in the description property
*/
public class Ingredient
{
	public string id;
	public string name;
	public string ingredientType; // could be comma delimited
	public string description;

	private List<string> _ingredientTypes;
	/// <summary>
	/// Lazily splits ingredientType on commas and trims each part, then caches the list. A null
	/// ingredientType throws, and later edits to the field are not picked up once the list is
	/// cached.
	/// </summary>
	public List<string> ingredientTypes
	{
		get
		{
			if (_ingredientTypes == null)
			{
				_ingredientTypes = new List<string>();

				string[] items = ingredientType.Split(',');
				string itemData = string.Empty;
				foreach (string item in items)
				{
					_ingredientTypes.Add(item.Trim());
					itemData += item.Trim() + "; ";
				}

				Debug.Log("Split trim for: " + id + ": " + itemData);
			}
			return _ingredientTypes;
		}
	}
}
