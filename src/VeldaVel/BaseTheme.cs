/*
 * Theme record built from an underscore-separated store id, keeping the full id and its second
 * segment as id.
 */
using System;

namespace VeldaVel
{
	[Serializable]
	public class BaseTheme
	{
		public string fullId;
		public string id;

		public BaseTheme(string fullId)
		{
			this.fullId = fullId;

			string[] splitProps = fullId.Split('_');
			this.id = splitProps[1];
		}
	}
}
