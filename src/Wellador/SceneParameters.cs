/*
 * Wraps an object and reads a public property by name. new SceneParameters(new { level = 3 })
 * gives Some(3) for "level" as int, and None for an unknown name or a null value.
 */
using System.Reflection;

namespace Wellador {
	// Passes anonymous objects to scenes and retrieves the values via property name
	public class SceneParameters {
		private object _anonymousParameters;
		
		public SceneParameters(object anonymousParameters) {
			_anonymousParameters = anonymousParameters;
		}

		public SafetyNet.Option<T> GetParameterValue<T>(string propertyName) {
			var type = _anonymousParameters.GetType();
			if (type == null) {
				return SafetyNet.Option<T>.None();
			}

			var propertyInfo = type.GetProperty(propertyName);
			if (propertyInfo == null) {
				return SafetyNet.Option<T>.None();
			}

			var value = propertyInfo.GetValue(_anonymousParameters, null);
			if (value == null) {
				return SafetyNet.Option<T>.None();
			}

			// A value of another type, such as an int read as long, throws InvalidCastException.
			return SafetyNet.Option<T>.Some((T)value);
		}
	}
}
