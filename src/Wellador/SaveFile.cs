using System;

namespace Wellador {
	/// <summary>
	/// What SaveManager writes to a save file: the save's data and when it was saved.
	/// </summary>
	[Serializable]
	public class SaveFile<T> {
		public string dateSaved;
		public T data;
	}
}
