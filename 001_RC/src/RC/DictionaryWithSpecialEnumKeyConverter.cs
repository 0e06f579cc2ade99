/*
 * Read-only Json.NET converter that turns a JSON object into a dictionary keyed by an enum or
 * nullable enum. ReadJson lets the serializer fill a Dictionary<string, TValue>, then copies each
 * entry into a new instance of the requested type, parsing each key into the enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;

namespace RC
{
	public class DictionaryWithSpecialEnumKeyConverter : JsonConverter
	{
		/// <summary>
		/// With CanWrite false, Json.NET writes values its default way and never calls WriteJson.
		/// </summary>
		public override bool CanWrite {
			get {
				return false;
			}
		}

		public override void WriteJson (JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException ();
		}

		public override object ReadJson (JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) {
				if (objectType.IsValueType && !ReflectionUtils.IsNullableType (objectType)) {
					throw new Exception (StringUtils.FormatWith ("Cannot convert null value to {0}.", CultureInfo.InvariantCulture, objectType));
				}

				return null;
			}

			// Assumes objectType has generic arguments with the key type at index 0 and the value
			// type at index 1.
			var valueType = objectType.GetGenericArguments () [1];
			var dictionaryType = typeof(Dictionary <,>).MakeGenericType (new Type [] {typeof (string), valueType});
			var specialDict = (IDictionary)Activator.CreateInstance (dictionaryType);

			var keyType = objectType.GetGenericArguments () [0];
			var enumType = ReflectionUtils.IsNullableType (keyType) ? Nullable.GetUnderlyingType (keyType) : keyType;

			// se popula el dictionario generico
			serializer.Populate (reader, specialDict);

			// se crea el diccionario acorde a los elementos
			var enumDict = (IDictionary)Activator.CreateInstance (objectType);
			foreach(DictionaryEntry item in specialDict)
			{
				// Parsing ignores case, so "red" and "Red" give the same member and two such keys
				// make Add throw; an unknown name makes Enum.Parse throw.
				enumDict.Add(Enum.Parse(enumType, item.Key.ToString(), true), item.Value);
			}

			return enumDict;
		}

		/// <summary>
		/// Returns true for every type, so the converter has to be attached only where such
		/// dictionaries are read.
		/// </summary>
		public override bool CanConvert (Type objectType)
		{
			return true;
		}
	}
}
