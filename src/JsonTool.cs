using System;
using System.IO;
using System.Text;
using LitJson;

namespace iCBM3
{
	/// <summary>
	/// Reading and writing JSON bookmark files and templates. The getters answer with a default
	/// ("" / 0 / false / null) when the key is absent, so callers can read optional members.
	/// </summary>
	public static class JsonTool
	{
		// The parsed file, or null when the file does not exist.
		public static JsonData LoadObject(string inPath)
		{
			if (!File.Exists(inPath)) return null;
			return JsonMapper.ToObject(File.ReadAllText(inPath, Encoding.UTF8));
		}

		public static void SaveJson(string inPath, JsonData inData)
		{
			File.WriteAllText(inPath, inData.ToJson(), new UTF8Encoding(false));
		}

		public static bool Exists(JsonData inData, string inKey)
		{
			return inData != null && inData.IsObject && inData.ContainsKey(inKey);
		}

		public static JsonData GetJsonData(JsonData inData, string inKey)
		{
			return Exists(inData, inKey) ? inData[inKey] : null;
		}

		public static string GetString(JsonData inData, string inKey)
		{
			JsonData d = GetJsonData(inData, inKey);
			if (d == null) return "";
			return d.IsString ? (string)d : d.ToString();
		}

		public static int GetInt32(JsonData inData, string inKey)
		{
			JsonData d = GetJsonData(inData, inKey);
			if (d == null) return 0;
			if (d.IsInt) return (int)d;
			if (d.IsLong) return (int)(long)d;
			return 0;
		}

		// FavWriter writes these flags as the strings "true"/"false".
		public static bool GetBoolean(JsonData inData, string inKey)
		{
			JsonData d = GetJsonData(inData, inKey);
			bool v;
			if (d == null) return false;
			if (d.IsBoolean) return (bool)d;
			return d.IsString && bool.TryParse((string)d, out v) && v;
		}

		// An empty array, which serialises as [].
		public static JsonData CreateArray()
		{
			JsonData d = new JsonData();
			d.SetJsonType(JsonType.Array);
			return d;
		}
	}
}
