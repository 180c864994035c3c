/// <summary>
/// Serializable data record holding a chef's id, name, title and biography text.
/// </summary>
[System.Serializable]
public class Chef
{
	public string id;
	public string name;
	public string title;
	public string biography;
}
