using System;
using System.Collections.Generic;

namespace Wellador
{
/// <summary>
/// The save-side type of TestSaveManager's TestClass: the fields a save keeps, and no variable3,
/// so that copying variable3 fails as the test expects.
/// </summary>
[Serializable]
struct TestSave {
	public uint variable1;
	public uint variable2;
	public SubClass variable4;
	public List<string> variable6;
}
}
