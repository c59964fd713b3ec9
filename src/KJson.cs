/*
 * Reads JSON text into the plain collections the game casts to: objects become Hashtable with
 * string keys, arrays ArrayList, whole numbers boxed int, other numbers float, and true/false
 * bool. Text that is not JSON gives null.
 */
using System;
using System.Collections;
using System.Text.Json;

public static class KJson
{
	private static readonly JsonDocumentOptions _options = new JsonDocumentOptions
	{
		AllowTrailingCommas = true,
		CommentHandling = JsonCommentHandling.Skip
	};

	public static object Deserialize(string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return null;
		}

		try
		{
			using (JsonDocument document = JsonDocument.Parse(json.TrimStart('\uFEFF'), _options))
			{
				return ToObject(document.RootElement);
			}
		}
		catch (JsonException)
		{
			return null;
		}
	}

	private static object ToObject(JsonElement element)
	{
		switch (element.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach (JsonProperty property in element.EnumerateObject())
			{
				table[property.Name] = ToObject(property.Value);
			}
			return table;

		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach (JsonElement item in element.EnumerateArray())
			{
				list.Add(ToObject(item));
			}
			return list;

		case JsonValueKind.String:
			return element.GetString();

		case JsonValueKind.Number:
			int intValue;
			if (element.TryGetInt32(out intValue))
			{
				return intValue;
			}
			double number = element.GetDouble();
			// 2.0 or 1e3 are whole numbers too
			if (Math.Floor(number) == number && number >= int.MinValue && number <= int.MaxValue)
			{
				return (int)number;
			}
			return (float)number;

		case JsonValueKind.True:
			return true;

		case JsonValueKind.False:
			return false;

		default:
			return null;
		}
	}
}
