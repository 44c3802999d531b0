// What the reshuffle swaps between visible cards.
public class MainCardProperties {
	/// <summary>
	/// Only face and color are swapped; obstacles and other marks stay on their card.
	/// </summary>
	public string face;
	public int color;
}
