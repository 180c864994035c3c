using System.Collections.Generic;
using UnityEngine;

namespace Wellador {
	public class LocalizationVariables {
		//up to 3 text variables 
		//User is there to put it in order %s1, %s2, %s3
		public string[] variables;

		/// <summary>
		/// Null arguments are dropped and later ones shift down, so (null, "b") makes "b" variable
		/// 1, which fills %s1.
		/// </summary>
		public LocalizationVariables(string variable1=null, string variable2=null, string variable3=null) {
			var vars = new List<string>();
			if (variable1 != null) {
				vars.Add(variable1);
			}
			if (variable2 != null) {
				vars.Add(variable2);
			}
			if (variable3 != null) {
				vars.Add(variable3);
			}
			variables = vars.ToArray();
		}

		public string GetVariableByNumber(int number) {
			// Numbers are 1-based, and a number above the stored count gives null.
			if (number > variables.Length) {
				return null;
			}

			return variables[number-1];
		}
	}
}
