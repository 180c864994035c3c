using System;

namespace Wellador
{
/// <summary>
/// The save-side type of TestSaveManager's TestClassSmall.
/// </summary>
[Serializable]
struct TestSaveSmall {
	public uint variable1;
}
}
