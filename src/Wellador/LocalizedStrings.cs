/*
 * Returns the public field whose name equals the language id, so "zhCN" gives zhCN. The match is
 * case-sensitive.
 */
using System.Reflection;

namespace Wellador {
	public class LocalizedStrings {
		public string id;
		public string enUS;
		public string zhCN;
		
		public string GetStringByLanguageId(string languageId) {
			var type = typeof(LocalizedStrings);
			var fieldInfo = type.GetField( languageId );
			return fieldInfo.GetValue(this) as string;
		}
	}
}
