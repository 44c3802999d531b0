/// <summary>
/// Cuts str to max_length characters; null gives an empty string.
/// </summary>
public static class Common {

	public static string StringMaxLength(string str, int max_length) {
		if (string.IsNullOrEmpty(str) || str.Length <= max_length) {
			return str ?? string.Empty;
		}
		return str.Substring(0, max_length);
	}
}
