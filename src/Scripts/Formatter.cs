public static class Formatter {

	// seconds as "dd" (days), "hh:mm:ss" or "mm:ss"; the largest unit of fmt takes the whole rest
	public static string TimeToDate(int seconds, string fmt) {
		int days = seconds / 86400;
		int hours = seconds / 3600;
		int minutes = seconds / 60;
		if (fmt.Contains("dd")) hours %= 24;
		if (fmt.Contains("hh")) minutes %= 60;
		return fmt.Replace("dd", days.ToString()).Replace("hh", hours.ToString("00")).Replace("mm", minutes.ToString("00")).Replace("ss", (seconds % 60).ToString("00"));
	}
}
